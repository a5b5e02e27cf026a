/*
 * Controls module LEDs through native functions exported by MSIO32.DLL. It first confirms that
 * every installed module reports one fixed manufacturer string and that an SPD XML file holds
 * fixed values for each module. The constructor runs those checks, with InitializeSMB last, and
 * stores the outcome in bCanControl. The finalizer calls ShutdownSMB only when that flag is true,
 * pairing the two native calls. SetLedEffect issues a mode-specific sequence of RGBI2CMode and
 * SetRGB calls, and DarkOff reuses it with black in static mode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LedLib2.RAMLed
{

    public class PatriotRamLedObject
    {
        private const string ModuleName = "MSIO32.DLL";

        public const uint ERROR_INVALID_OPERATION = 4317;
        public const uint ERROR_NOT_SUPPORTED = 50;
        public const uint ERROR_SUCCESS = 0;
        public bool bCanControl { get; private set; }

        /// <summary>
        /// All imports use StdCall with exact entry point names. Only InitializeSMB reports a
        /// result; the others return nothing, so callers cannot see failures there.
        /// </summary>
        [DllImport("MSIO32.DLL", EntryPoint = "InitializeSMB", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool InitializeSMB(IntPtr hwnd);

        [DllImport("MSIO32.DLL", EntryPoint = "SetPattern", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern void SetPattern(byte P_Sel, byte P_Intelval);

        [DllImport("MSIO32.DLL", EntryPoint = "SetRGB", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern void SetRGB(byte Channel_Cnt, byte value_R, byte value_G, byte value_B);

        [DllImport("MSIO32.DLL", EntryPoint = "RGBI2CMode", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern void RGBI2CMode(byte Data0, byte Data1, byte Data2, byte Data3);

        [DllImport("MSIO32.DLL", EntryPoint = "ShutdownSMB", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShutdownSMB();

        private string CurrentPath4 = "";
        private string spdXml = "";

        public PatriotRamLedObject(string _cur_path, string _spdxml, List<RamModuleInfo> lstRamInfos)
        {
            bCanControl = false;
            CurrentPath4 = _cur_path;
            spdXml = _spdxml;   //ex:r'RGB_Control/SPD.xml'


            bCanControl = CheckRamModule(lstRamInfos);
        }

        /* DTor */
        ~PatriotRamLedObject()
        {
            // Runs on the finalizer thread at a time chosen by the garbage collector, so the
            // native shutdown is not tied to any caller action.
            LogFile.wrLog("[msg_528]: PatriotRamLedObject DTor is called.", false);
            if (bCanControl)
            {
                ShutdownSMB();
            }
        }

        /// <summary>
        /// Always sends the all-0xFF clear first, then a fixed per-mode sequence; a mode outside
        /// the four cases gets only the clear. The return is always ERROR_SUCCESS because the
        /// native calls report nothing.
        /// </summary>
        public uint SetLedEffect(byte R, byte G, byte B, PatriotLedMode mode, byte speed)
        {
            uint ret = ERROR_SUCCESS;
            byte new_speed = 0;
            RGBI2CMode(0xFF, 0xFF, 0xFF, 0xFF);//clear MCU SPD.
            switch (mode)
            {
                case PatriotLedMode.Breath:
                    // Breath inverts the speed against 0x0A: speed 3 gives 7. Values above 10 wrap
                    // in the byte cast under default unchecked arithmetic, so 11 gives 255.
                    new_speed = (byte)(0x0A - speed);
                    RGBI2CMode(0x03, 0xFA, 0x00, 0x00);
                    SetRGB(0x05, R, G, B);
                    RGBI2CMode(0x03, 0xAA, new_speed, 0x00);
                    RGBI2CMode(0x03, (byte)mode, new_speed, 0x00);
                    RGBI2CMode(0x03, 0xFA, new_speed, 0x00);
                    break;

                case PatriotLedMode.ColorCycle:
                    // ColorCycle maps speed linearly: 0 gives 0xB4 (180), 4 gives 180 - 80 = 100,
                    // and 9 gives 0. At 10 the result goes negative and wraps to 236.
                    new_speed = (byte)(0xB4 - 0x14 * speed);
                    RGBI2CMode(0x03, 0x00, 0x00, 0x00);
                    RGBI2CMode(0x03, 0xFA, 0x00, 0x00);
                    RGBI2CMode(0x03, (byte)mode, new_speed, 0x00);
                    break;

                case PatriotLedMode.Viper:
                    new_speed = 0x3C;   //fix 0x3C;
                    RGBI2CMode(0x03, 0x00, 0x00, 0x00);
                    RGBI2CMode(0x03, 0xFA, 0x00, 0x00);
                    RGBI2CMode(0x03, (byte)mode, new_speed, 0x00);
                    break;

                // Static writes the color between a preparation call and the final mode call; the
                // mode byte sent last is the enum value itself.
                case PatriotLedMode.Static:
                    new_speed = 0x00;   //fix 0x00;
                    RGBI2CMode(0x03, 0xFA, 0x00, 0x00);
                    RGBI2CMode(0x03, 0x07, new_speed, 0x00);
                    SetRGB(0x05, R, G, B);
                    RGBI2CMode(0x03, (byte)mode, new_speed, 0x00);
                    break;
            }

            return ret;
        }

        public uint DarkOff()
        {
            uint ret = ERROR_SUCCESS;
            // Static mode with black darkens the LEDs; the speed argument of 0 is ignored in that
            // case.
            ret = SetLedEffect(0, 0, 0, PatriotLedMode.Static, 0);
            return ret;
        }

        /* check ram module whether supported */
        private bool CheckRamModule(List<RamModuleInfo> lstRam)
        {
            bool bIsPatriot = true;

            // An empty module list is rejected before any native call.
            if (1 > lstRam.Count)
            {
                return false;
            }

            try
            {
                foreach (RamModuleInfo r in lstRam)
                {
                    string msgVendor = r.mManufacture.ToLower().Trim();
                    if (msgVendor != "patriot memory (pdp systems)") {
                        return false;
                    }
                }

                // The vendor, the SPD file and native initialization are checked in that order,
                // and each step runs only if the earlier ones passed, so InitializeSMB is called
                // only for a matching set.
                bIsPatriot = ChkCondition2();
                if (true == bIsPatriot)
                {
                    bIsPatriot = InitializeSMB(IntPtr.Zero);
                }
            }
            catch(Exception ex)
            {
                LogFile.wrLog("[ex731]: PatriotRamLedObject.CheckRamModule(), " + ex.Message, true);
                bIsPatriot = false;
            }

            return bIsPatriot;
       }

        /// <summary>
        /// Returns false when the file is missing, when any entry's five values differ from the
        /// expected strings, or on any exception. The loop count comes from the children of the
        /// root MemorySPDInfos, and the i-th X140, X141, X161, X162 and X168 anywhere in the
        /// document are paired with that index. A missing root, or fewer value nodes than children,
        /// yields a null and a caught exception. A root with no children passes.
        /// </summary>
        private bool ChkCondition2()
        {
            bool bRet = true;
            System.Xml.XmlDocument xdc = new System.Xml.XmlDocument();
            // A null resolver keeps Load from fetching external DTDs or entities.
            xdc.XmlResolver = null;

            try
            {
                if (false == System.IO.File.Exists(spdXml)) { /* xml not exist */
                    return false;
                }

                xdc.Load(spdXml);
                int i;
                for (i = 0; i < xdc.SelectSingleNode("MemorySPDInfos").ChildNodes.Count; i++) {
                    string X140 = xdc.SelectNodes("//X140")[i].InnerText;
                    string X141 = xdc.SelectNodes("//X141")[i].InnerText;
                    string X161 = xdc.SelectNodes("//X161")[i].InnerText;
                    string X162 = xdc.SelectNodes("//X162")[i].InnerText;
                    string X168 = xdc.SelectNodes("//X168")[i].InnerText;

                    LogFile.wrLog(string.Format("[msg_738]: DDR_{0}, X140 = {1}, X141 = {2}, X161 = {3}, X162 = {4}, X168 = {5}", i, X140, X141, X161, X162, X168), false);
                    if ((X140 != "133") || (X141 != "2") || (X161 != "77") || (X162 != "73") || (X168 != "68"))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex732]: PatriotRamLedObject.ChkCondition2(), " + ex.Message, true);
                bRet = false;
            }

            return bRet;
        }

        private bool GetSpdXmlPath()
        {
            bool bRet = true;
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine;
            string key = @"SOFTWARE\NORRANO\AppCenter\ApInfo\EasyTuneEngineService";
            object val = new object();

            try {
                rk = rk.OpenSubKey(key, true);
                if (null != rk)
                {
                    val = rk.GetValue("Path", "");

                    string path = val.ToString();
                    int pos = path.LastIndexOf('\\');
                    if (-1 != pos) {
                        string dir = path.Substring(0, pos + 1);
                        this.spdXml = this.spdXml.Insert(0, dir);
                    }
                    else {
                        bRet = false;
                    }
                }
                else
                {
                    bRet = false;
                }
            } catch (Exception ex)
            {
                val = 0;
                bRet = false;
                LogFile.wrLog("[ex336]: GetRegVal(), " + ex.Message, true);
            } finally
            {
                // Closes whichever key rk holds: the opened subkey or, if opening threw, the base
                // key.
                if (null != rk)
                {
                    rk.Close();
                }
            }
            return bRet;
        }
    }
}
