/*
 * Loads the WPF resource dictionary for the UI language and serves its strings by key. The
 * constructor picks a file name from the current culture, loads Lang/<name>.xaml, and falls back
 * to Lang/eng.xaml if that fails; it also sets Right_To_Left for Arabic. Get_Lang_Resource then
 * reads from the loaded dictionary, reloading it if it is missing.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using System.Windows;

namespace QUALAFEN.Helper
{
    public class Lang
    {
        ResourceDictionary Lang_Resource;
        public bool Right_To_Left = false;

        public Lang()
        {
            Get_Lang_Resource_File();
        }


        public void Get_Lang_Resource_File()
        {
            Uri LangUri;
            string strlang = "Lang/";
            
            
            strlang += Get_lang_File_name();

            LangUri = new Uri(strlang + ".xaml", UriKind.Relative);
            try
            {
                // Right-to-left layout is tied to the "ara" name returned by Get_lang_File_name.
                if (strlang.IndexOf("ara") != -1)
                {
                    Right_To_Left = true;
                }
                else
                {
                    Right_To_Left = false;
                }
                Lang_Resource = Application.LoadComponent(LangUri) as ResourceDictionary;
            }
            catch (Exception e)
            {
                App.log.wrLog("[Lang->Get_Lang_Resource_File] : " + e.Message, EventLogLevel.Error);
                // English is the fallback; if it also fails to load, this second call throws to
                // the caller.
                LangUri = new Uri("Lang/eng.xaml", UriKind.Relative);
                Lang_Resource = Application.LoadComponent(LangUri) as ResourceDictionary;
            }
        }
        /// <summary>
        /// Returns an empty string for a missing key: the lookup yields null, ToString throws, and
        /// the catch logs it.
        /// </summary>
        public string Get_Lang_Resource(string Key_name)
        {
            string str = "";
            try
            {
                if (Lang_Resource == null)
                {
                    Get_Lang_Resource_File();
                }
                str = Lang_Resource[Key_name].ToString();
                // Resource strings hold the two-character sequences \r and \n; these calls turn
                // them into real line breaks.
                str = str.Replace("\\r", "\r");
                str = str.Replace("\\n", "\n");
            }
            catch (Exception e)
            {
                App.log.wrLog("[Lang->Get_Lang_Resource] : " + e.Message, EventLogLevel.Error);
                str = "";
            }
            return str;
        }


        /// <summary>
        /// 抓取日期語系
        /// </summary>
        /// <returns></returns>
        private string Get_lang_File_name_by_reg()
        {
            try
            {
                RegistryKey registryKey;
                // Uses the 32-bit registry view, so on 64-bit Windows the value is read from the
                // 32-bit side of HKLM.
                registryKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32);
                registryKey = registryKey.OpenSubKey(@"SOFTWARE\NORRANO\AppCenter");
                // A missing key or an error falls back to the culture-based choice; a present key
                // without a Lang value gives "eng".
                if (registryKey == null)
                {
                    return Get_lang_File_name();
                }

                return (string)registryKey.GetValue("Lang", "eng");
            }
            catch (Exception e)
            {
                App.log.wrLog("[Lang->Get_lang_File_name_by_reg] : " + e.Message, EventLogLevel.Error);
                return Get_lang_File_name();
            }
        }
        /// <summary>
        /// 抓取日期語系
        /// </summary>
        /// <returns></returns>
        private string Get_lang_File_name()
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            int langID;
            // The language family comes from CurrentCulture, while the Chinese variant is chosen
            // by the UI culture's LCID.
            langID = CultureInfo.CurrentUICulture.LCID;
            switch (ci.ThreeLetterISOLanguageName)
            {
                case "zho":
                    switch (langID)
                    {
                        case (0x0804): //"China":
                            return "chs";
                        case (0x0404): //"Taiwan":
                        case (0x0C04): //"Hong Kong S.A.R.":
                        case (0x1004): //"Singapore":
                        case (0x1404): //"Macao S.A.R.":
                            return "cht";
                        default:
                            // Any other Chinese LCID maps to chs.
                            return "chs";
                    }
                case "ara":
                    return "ara";
                case "deu":
                    return "ger";
                case "kor":
                    return "kor";
                case "jpn":
                    return "jpn";
                // Every unlisted language uses the English file.
                default:
                    return "eng";
            }
        }

    }
}
