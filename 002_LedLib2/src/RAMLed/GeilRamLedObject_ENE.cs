/*
 * Controls RAM module lighting through a native DRAM library that hands out one handle per module.
 * The constructor accepts the modules only if every manufacturer string matches and every SPD
 * entry in the XML file carries fixed values. It then enumerates the handles, reads the LED count
 * of the first module, allocates one shared color buffer and puts each module into mode 1.
 * SetColor and TurnOff work only after that setup succeeded: they fill the buffer with one color
 * and write it to every handle.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Win32;

namespace LedLib2.RAMLed
{
    class GeilRamLedObject_ENE
    {
        private const string ModuleName = "DramTest_geil.dll";
        public const uint ERROR_INVALID_OPERATION = 4317;
        public const uint ERROR_SUCCESS = 0;

        private byte pNull = 0;
        public bool bCanControl { get; private set; }
        private bool bSkxCpu1;
        private bool bPlugFullDimm = true;    //for BZ 811

        /// <summary>
        /// Filled by IsGeilLedRamModule: the module handles and their number, the LED count read
        /// from the first module, and a buffer of three bytes per LED shared by all writes.
        /// </summary>
        uint DimmCount;
        uint[] DimmLightControl;
        uint LedCount;
        byte[] color;

        #region PInvoke
        [DllImport("DramTest_geil.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint EnumerateDram(uint[] handles, uint size);
        [DllImport("DramTest_geil.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SetDramMode(uint handle, uint mode);
        [DllImport("DramTest_geil.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SetDramColor(uint handle, byte[] color, uint size);
        [DllImport("DramTest_geil.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint GetDramColor(uint handle, byte[] color, uint size);
        [DllImport("DramTest_geil.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint GetDramLedCount(uint handle);

        #endregion

        string spdXml2 = "";

        
        public GeilRamLedObject_ENE(string _spdxml, List<RamModuleInfo> lstRamInfos, bool bIsSkx = false)
        {
            bCanControl = false;
            bSkxCpu1 = bIsSkx;
            // Stored before the module check because ChkCondition2 loads this path.
            spdXml2 = _spdxml;

            // The expected module count is 8 when bIsSkx is set and 4 otherwise; fewer listed
            // modules clear bPlugFullDimm.
            if (bIsSkx)
            {
                if(lstRamInfos.Count < 8)
                {
                    bPlugFullDimm = false;
                }
            }
            else
            {
                if(lstRamInfos.Count < 4)
                {
                    bPlugFullDimm = false;
                }
            }

            /* Geil function. */
            bCanControl = IsGeilLedRamModule(lstRamInfos);

            if (bCanControl)
            {
                LogFile.wrLog("[dbg_846]: IsGeilLedRamModule.bCanControl is true.", false);                
            }
            else
            {
                LogFile.wrLog("[dbg_847]: IsGeilLedRamModule.bCanControl is false.", false);
            }
        }             

        public uint TurnOff()
        {
            uint ret = ERROR_SUCCESS;
            // Returns an error code before touching the buffer, which only exists after a
            // successful check.
            if (!bCanControl)
            {
                LogFile.wrLog("[warr_417]: IsGeilLedRamModule.TurnOff() - bCanControl is false.", true);
                return ERROR_INVALID_OPERATION;
            }

            // Off is sent as black to every module. SetColor's result is not passed on, so TurnOff
            // returns success whenever control is possible.
            SetColor(0,0,0);
            return ret;
        }

        public uint SetColor(int R, int G, int B)
        {
            uint ret = ERROR_SUCCESS;

            if (!bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }

            //set color to array
            for (uint i = 0; i < (LedCount * 3); i = i + 3)
            {
                // Each LED takes three bytes in R, B, G order; for example, SetColor(255, 0, 10)
                // writes 255, 10, 0 per LED. Convert.ToByte throws OverflowException for values
                // outside 0 to 255.
                color[i] = Convert.ToByte(R);
                color[i + 1] = Convert.ToByte(B);
                color[i + 2] = Convert.ToByte(G);
            }

            //set color to all ram strips
            for (uint i = 0; i < DimmCount; i++)
            {
                // Every module gets the same buffer and length, sized from the first module's LED
                // count. The native return codes are not checked.
                SetDramColor(DimmLightControl[i], color, LedCount * 3);
            }

            return ret;
        }

        public uint SetPattern(int iPattn)
        {
            // Accepts any pattern and changes nothing.
            return ERROR_SUCCESS;
        }


        private bool IsGeilLedRamModule(List<RamModuleInfo> lstRam)
        {
            bool bResult = true;
            if (lstRam.Count < 1)
                return false;

            try
            {
                foreach (RamModuleInfo ram in lstRam)
                {
                    #region Requirements:
                    //  1. Must Brand 'Golden Empire'
                    //  2. Check another condition and rule

                    #endregion

                    string brand = ram.mManufacture.ToLower().Trim();
                    // Compared lower-cased and trimmed. One non-matching manufacturer logs a
                    // message and rejects all modules.
                    if (brand != "golden empire")
                    {
                        LogFile.wrLog("[msg_116]: Identify Geil manufacture fail.", true);
                        return false;
                    }
                }

                #region Check condition 2.
                bResult = ChkCondition2();
                if (!bResult)
                {
                    LogFile.wrLog("[msg_117]: Identify Geil ram module ChkCondition2 reutrn false.", true);
                    return false;
                }
                #endregion

                // The return of a call with a null array is used as the module count; the second
                // call fills an array of that size.
                DimmCount = EnumerateDram(null, 0);
                LogFile.wrLog(string.Format("[dbg_232]: GeilRamLedObject_ENE, DimmCount = {0}", DimmCount), false);
                // DimmCount is unsigned, so this check rejects only zero.
                if (DimmCount <= 0)
                    return false;


                DimmLightControl = new uint[DimmCount];
                EnumerateDram(DimmLightControl, DimmCount);
                // Only the first module's LED count is read, and all modules are later written
                // with that length.
                LedCount = GetDramLedCount(DimmLightControl[0]);
                LogFile.wrLog(string.Format("[dbg_452]: GeilRamLedObject_ENE, LedCount = {0}", LedCount), false);
                if (LedCount <= 0)
                    return false;

                color = new byte[LedCount * 3];
                for (uint i = 0; i < DimmCount; i++)
                {
                    // Mode 1 is set on each module before any color is written.
                    SetDramMode(DimmLightControl[i], 1);
                }

            } 
            catch (Exception)
            {
                // Exceptions, for example from loading the native library, are caught here, so
                // bCanControl stays false.
                bResult = false;
            }

            return bResult;
        }

        private bool ChkCondition2()
        {
            bool bResult = true;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;

            try
            {
                xmldoc.Load(spdXml2);

                // For the i-th child of MemorySPDInfos, this compares the i-th match of each tag
                // anywhere in the document. A missing file, root or tag ends in an exception,
                // which is logged and returns false.
                for (int i = 0; i < xmldoc.SelectSingleNode("MemorySPDInfos").ChildNodes.Count; i++)
                {
                    string major_code = xmldoc.SelectNodes("//X1F0")[i].InnerText;
                    string minor_code = xmldoc.SelectNodes("//X1F1")[i].InnerText;
                    string register_revision = xmldoc.SelectNodes("//X1F2")[i].InnerText;

                    // Every entry must hold exactly these texts; one mismatch rejects the whole
                    // set.
                    if ((major_code != "3") || (minor_code != "1") || (register_revision != "1"))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex202]: ChkCondition2(), " + ex.Message, true);
                bResult = false;
            }

            return bResult;
        }

        private bool GetSpdXmlPath()
        {
            bool retVal = true;
            RegistryKey key;
            key = Registry.LocalMachine;
            string fullpath_v2 = @"SOFTWARE\NORRANO\AppCenter\ApInfo\EasyTuneEngineService";
            object path = new object();
            try
            {
                key = key.OpenSubKey(fullpath_v2, true);
                if (key != null)
                {
                    path = key.GetValue("Path", "");

                    string tmp1 = path.ToString();
                    int pos = tmp1.LastIndexOf('\\');
                    if (pos != -1)
                    {
                        string tgt = tmp1.Substring(0, (pos + 1));
                        spdXml2 = spdXml2.Insert(0, tgt);
                    }
                    else
                    {
                        retVal = false;
                    }
                }
                else
                {
                    retVal = false;
                }


            }
            catch (Exception ex)
            {
                path = 0;
                LogFile.wrLog("[ex736]: GetSpdXmlPath(), " + ex.Message, true);
                retVal = false;
            }
            finally
            {
                if (key != null)
                    key.Close();
            }

            return retVal;
        }
    }
}
