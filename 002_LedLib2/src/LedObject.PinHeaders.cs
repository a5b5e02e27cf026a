/*
 * Translates the external LED device kind into identifiers for two peripheral LED APIs, keeps
 * pin-header and RGB-strip pin layouts in registry values, and pushes colour, mode, brightness or
 * speed changes to VGA, RAM and external peripheral LED controllers. Pin headers are stored in two
 * forms. Default layouts are packed as three 4-bit pins into an integer (defPH1, defPH2).
 * Calibration records are underscore-separated strings (PH_1, PH_2); FillPHData parses them and
 * GetCalData routes each into the header field that matches its MCU address and division. The
 * registry helpers share one pattern: open the subkey, act, return ERROR_INVALID_OPERATION or log
 * on a missing key or exception, and close the key in finally. The sync methods are gated by
 * per-target flags and null checks, and SyncGBLDev updates its peripherals while holding Lock2.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Drawing;
using System.IO;

using Microsoft.Win32;

using System.Management;

using Norrano.Engine.EasyTune;
using Norrano.EasyTune.Common;
using Norrano.Engine.EnvironmentControl;
using Norrano.EnvironmentControl.Common;
using Norrano.ULightingEffects;
using Norrano.ULightingEffects.Devices;

using LedLib2.LED_V4;

namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Maps an external device kind to its identifier in the TalmeLin API. Any kind not
        /// listed here, including the graphics cards, comes back as Unknown_Device, so callers must
        /// check for that value.
        /// </summary>
        private TalmeLin.GB_LED_Device TransfToGbLDev(ExtLedDev lDev)
        {
            // With no default branch, any kind without a case, such as GB_VGACard or
            // Mouse_SELTEVIA_M4, keeps this initial value.
            TalmeLin.GB_LED_Device gb_dev = TalmeLin.GB_LED_Device.Unknown_Device;
            switch (lDev)
            {
                case ExtLedDev.CpuCooler_XTC700:
                    gb_dev = TalmeLin.GB_LED_Device.XTC700_CpuCooler;
                    break;
                case ExtLedDev.CpuCooler_ATC700:
                    gb_dev = TalmeLin.GB_LED_Device.ATC700_CpuCooler;
                    break;
                case ExtLedDev.Case_AC300W:
                    gb_dev = TalmeLin.GB_LED_Device.AC300W_Case;
                    break;
                case ExtLedDev.Case_XC300W:
                    gb_dev = TalmeLin.GB_LED_Device.XC300W_Case;
                    break;
                case ExtLedDev.Case_XC700W:
                    gb_dev = TalmeLin.GB_LED_Device.XC700W_Case;
                    break;
                case ExtLedDev.Keyboard_XK700:
                    gb_dev = TalmeLin.GB_LED_Device.XK700_Keyboard;
                    break;
                case ExtLedDev.Keyboard_SELTEVIA_K7:
                    gb_dev = TalmeLin.GB_LED_Device.SELTEVIA_K7_Keyboard;
                    break;
                case ExtLedDev.Keyboard_SELTEVIA_K9:
                    gb_dev = TalmeLin.GB_LED_Device.SELTEVIA_K9_Keyboard;
                    break;
                case ExtLedDev.Mouse_XM300:
                    gb_dev = TalmeLin.GB_LED_Device.XM300_Mouse;
                    break;
                case ExtLedDev.Headphone_XH300:
                    gb_dev = TalmeLin.GB_LED_Device.XH300_Headphone;
                    break;
                case ExtLedDev.Headphone_SELTEVIA_H5:
                    gb_dev = TalmeLin.GB_LED_Device.SELTEVIA_H5_Headphone;
                    break;
                case ExtLedDev.Mouse_SELTEVIA_M2:
                    gb_dev = TalmeLin.GB_LED_Device.SELTEVIA_M2_Mouse;
                    break;
                case ExtLedDev.Mouse_SELTEVIA_M3:
                    gb_dev = TalmeLin.GB_LED_Device.SELTEVIA_M3_Mouse;
                    break;
                case ExtLedDev.Mouse_SELTEVIA_M5:
                    gb_dev = TalmeLin.GB_LED_Device.SELTEVIA_M5_Mouse;
                    break;
                case ExtLedDev.LedPad_P7:
                    gb_dev = TalmeLin.GB_LED_Device.LED_PAD_P7;
                    break;
            }

            return gb_dev;
        }

        /// <summary>
        /// Maps an external device kind to its GBPeripheralsLedAPI identifier, falling back to
        /// DEVICE_UNKNOWN for kinds without a case. It covers more kinds than TransfToGbLDev,
        /// including Mouse_SELTEVIA_M4, Case_AC300LITE, CpuCooler_ATC800, VGA_NVLINK and the
        /// graphics cards. Both graphics-card kinds return whatever gb_led_periphs.GraphicsType
        /// holds at call time rather than a fixed constant, so that object must already exist when
        /// they are mapped.
        /// </summary>
        private GBPeripheralsLedAPI.GB_LED_PERIPHERALS TransfToGbPphDev(ExtLedDev lDev)
        {
            GBPeripheralsLedAPI.GB_LED_PERIPHERALS gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_UNKNOWN;
            switch (lDev)
            {
                case ExtLedDev.GB_VGACard:
                case ExtLedDev.GB_VGACard2Fan:
                    gb_dev = gb_led_periphs.GraphicsType;
                    break;
                case ExtLedDev.CpuCooler_XTC700:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XTC700;
                    break;
                case ExtLedDev.CpuCooler_ATC700:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_ATC700;
                    break;
                case ExtLedDev.Case_AC300W:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_AC300W;
                    break;
                case ExtLedDev.Case_XC300W:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XC300W;
                    break;
                case ExtLedDev.Case_XC700W:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XC700W;
                    break;
                case ExtLedDev.Keyboard_XK700:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_XK700_104K;
                    break;
                case ExtLedDev.Keyboard_SELTEVIA_K7:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_104K;
                    break;
                case ExtLedDev.Keyboard_SELTEVIA_K9:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K9_104K;
                    break;
                case ExtLedDev.Mouse_XM300:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_XM300;
                    break;
                case ExtLedDev.Mouse_SELTEVIA_M2:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M2;
                    break;
                case ExtLedDev.Mouse_SELTEVIA_M3:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M3;
                    break;
                case ExtLedDev.Headphone_XH300:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XH300;
                    break;
                case ExtLedDev.Headphone_SELTEVIA_H5:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_H5;
                    break;
                case ExtLedDev.GB_1070IXEB:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_1070IXEB;
                    break;
                case ExtLedDev.GB_1080IXEB:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_1080IXEB;
                    break;
                case ExtLedDev.GB_GamingBox:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX;
                    break;
                case ExtLedDev.LedPad_P7:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_P7;
                    break;
                case ExtLedDev.Mouse_SELTEVIA_M5:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M5;
                    break;
                case ExtLedDev.Mouse_SELTEVIA_M4:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M4;
                    break;
                case ExtLedDev.Case_AC300LITE:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE;
                    break;
                case ExtLedDev.CpuCooler_ATC800:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_ATC800;
                    break;
                case ExtLedDev.VGA_NVLINK:
                    gb_dev = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK;
                    break;
            }

            return gb_dev;
        }

        /// <summary>
        /// Returns the directory part of the Path value under the EasyTuneEngineService key in
        /// HKLM, keeping the trailing backslash: a Path of A\B\svc.exe yields A\B\. It returns an
        /// empty string when the key is absent, when Path is missing or empty (the default is ""),
        /// when the path holds no backslash, or when anything throws; only the absent key and the
        /// exception are logged.
        /// </summary>
        private string GetETServiceInatallPath()
        {
            RegistryKey rKey = Registry.LocalMachine;
            string _instDir = "";
            string sSubKeyName = @"SOFTWARE\NORRANO\AppCenter\ApInfo\EasyTuneEngineService";

            object val = new Object();

            try
            {
                // Passing true requests write access; where the process lacks it, OpenSubKey
                // throws and the catch below leaves the path empty.
                rKey = rKey.OpenSubKey(sSubKeyName, true);
                if (rKey != null)
                {
                    val = rKey.GetValue("Path", "");
                    string _str = val.ToString();
                    int i = _str.LastIndexOf('\\');
                    if (i != -1)
                    {
                        _instDir = _str.Substring(0, i + 1);
                    }
                }
                else
                {
                    LogFile.wrLog("[msg_334]: EasyTuneEngineService is not install", false);
                }
            }
            catch (Exception _ex)
            {
                val = 0;
                LogFile.wrLog("[ex336]: GetRegVal(), " + _ex.Message, true);
            }
            finally
            {
                // rKey now refers to the opened subkey, so this closes it; when OpenSubKey
                // returned null there is nothing to close.
                if (rKey != null)
                {
                    rKey.Close();
                }
            }

            return _instDir;
        }

        /// <summary>
        /// Reads one register byte from the MCU at position mcu_idx in lstMcu. The index must lie
        /// within the list or the indexer throws, and the result is whatever GetMcuRegValue left in
        /// the ref byte, which starts at 0.
        /// </summary>
        private byte ReadPinDefineReg(int mcu_idx, byte regOffs)
        {
            byte btRegVal = (byte)0;
            MCU mcu = lstMcu[mcu_idx];

            mcu.GetMcuRegValue(regOffs, ref btRegVal);

            return btRegVal;
        }

        /// <summary>
        /// Writes the factory pin-header layout for the board's header count to the registry and
        /// builds the matching default PinHeader objects. Each layout packs three pins into one
        /// integer, one hex digit per pin: pins 1, 7, 5 give 1*256 + 7*16 + 5 = 373 (0x175), and 4,
        /// 2, 3 give 0x423. LoadDefPinHeader unpacks the same layout, so each pin must stay below
        /// 16. Any NumOfPH other than 1 or 2 returns ERROR_INVALID_OPERATION without writing
        /// anything.
        /// </summary>
        private UInt32 GetDefPinHeader()
        {
            UInt32 iRet = 0;
            byte _1stPin, _2ndPin, _3rdPin;

            switch (NumOfPH)
            {
                // One header: the 1-7-5 layout is stored under defPH2 and used for the header at
                // MCU address 80 (0x50), division 1.
                case 1:
                    _1stPin = 1;
                    _2ndPin = 7;
                    _3rdPin = 5;

                    iDefPH1 = (_1stPin * 256) + (_2ndPin * 16) + _3rdPin;
                    iRet = SetRegVal("defPH2", iDefPH1);
                    defPH_50_D1 = new PinHeader(80, 1, _1stPin, _2ndPin, _3rdPin, 0);
                    break;
                // Two headers: 4-2-3 goes to defPH1 and address 88 (0x58) division 0, and 1-7-5
                // goes to defPH2 and address 88 division 1.
                case 2:
                    _1stPin = 4;
                    _2ndPin = 2;
                    _3rdPin = 3;
                    iDefPH1 = (_1stPin * 256) + (_2ndPin * 16) + _3rdPin;
                    iRet = SetRegVal("defPH1", iDefPH1);
                    defPH_58_D0 = new PinHeader(88, 0, 4, 2, 3, 0);

                    _1stPin = 1;
                    _2ndPin = 7;
                    _3rdPin = 5;

                    iDefPH2 = (_1stPin * 256) + (_2ndPin * 16) + _3rdPin;
                    // iRet is overwritten here, so in the two-header case the method reports only
                    // the status of this second write.
                    iRet = SetRegVal("defPH2", iDefPH2);
                    defPH_58_D1 = new PinHeader(88, 1, 1, 7, 5, 0);
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            return iRet;
        }

        /// <summary>
        /// Rebuilds the default PinHeader objects from the packed defPH1 and defPH2 values that
        /// GetDefPinHeader writes. A value that cannot be read leaves its headers as they were.
        /// GetRegVal returns 0 for a value that is missing under an existing key, so such a read
        /// still succeeds and yields pins 0, 0, 0. The method returns only the status of the defPH2
        /// read.
        /// </summary>
        private UInt32 LoadDefPinHeader()
        {
            UInt32 iRet = 0;
            Object _obj = new Object();
            int _pin1, _pin2, _pin3;

            iRet = GetRegVal("defPH1", ref _obj);
            if (iRet == 0)
            {
                // The stored value must be a DWORD; the unboxing cast throws for any other kind,
                // and nothing in this method catches it.
                iDefPH1 = (int)_obj;
                // Unpacks one hex digit per pin: 0x175 (373) gives _pin1 = 1, _pin2 = 7, _pin3 =
                // 5.
                _pin1 = (iDefPH1 >> 8) & (0xF);
                _pin2 = (iDefPH1 >> 4) & (0xF);
                _pin3 = iDefPH1 & (0xF);
                defPH_58_D0 = new PinHeader(88, 0, _pin1, _pin2, _pin3, 0);
            }

            iRet = GetRegVal("defPH2", ref _obj);
            if (iRet == 0)
            {
                iDefPH2 = (int)_obj;
                _pin1 = (iDefPH2 >> 8) & (0xF);
                _pin2 = (iDefPH2 >> 4) & (0xF);
                _pin3 = iDefPH2 & (0xF);
                // defPH2 feeds both the address-80 and the address-88 division-1 defaults,
                // whichever of them the board uses.
                defPH_50_D1 = new PinHeader(80, 1, _pin1, _pin2, _pin3, 0);
                defPH_58_D1 = new PinHeader(88, 1, _pin1, _pin2, _pin3, 0);
            }

            return iRet;
        }

        /// <summary>
        /// Parses a calibration record of six underscore-separated fields into _ph: the MCU address
        /// in hex, then division, R, G, B and W in decimal. For example, "58_1_1_7_5_0" gives
        /// address 0x58 = 88, division 1, R = 1, G = 7, B = 5 and W = 0. Fields are written to _ph
        /// as they are parsed, so a record that fails partway leaves the earlier fields already
        /// updated.
        /// </summary>
        private UInt32 FillPHData(string _strdata, ref PinHeader _ph)
        {
            UInt32 iRet = 0;
            int idx0 = 0, idx1 = -1;
            string _str = "";

            try
            {
                idx1 = _strdata.IndexOf('_', idx0);
                if (idx1 == -1)
                {
                    return ERROR_INVALID_OPERATION;
                }
                _str = _strdata.Substring(idx0, idx1 - idx0);
                // The first field is read as hex, so "58" becomes 88 and "50" becomes 80, the
                // addresses GetCalData matches.
                _ph.phMcuAddr = Convert.ToInt32(_str, 16);

                // 2nd:
                idx0 = idx1 + 1;
                idx1 = _strdata.IndexOf('_', idx0);
                if (idx1 == -1)
                {
                    return ERROR_INVALID_OPERATION;
                }
                _str = _strdata.Substring(idx0, idx1 - idx0);
                _ph.phDivision = Convert.ToInt32(_str, 10);

                // 3rd:
                idx0 = idx1 + 1;
                idx1 = _strdata.IndexOf('_', idx0);
                if (idx1 == -1)
                {
                    return ERROR_INVALID_OPERATION;
                }
                _str = _strdata.Substring(idx0, idx1 - idx0);
                _ph.ph_R = Convert.ToInt32(_str, 10);

                // 4th
                idx0 = idx1 + 1;
                idx1 = _strdata.IndexOf('_', idx0);
                if (idx1 == -1)
                {
                    return ERROR_INVALID_OPERATION;
                }
                _str = _strdata.Substring(idx0, idx1 - idx0);
                _ph.ph_G = Convert.ToInt32(_str, 10);

                // 5th
                idx0 = idx1 + 1;
                idx1 = _strdata.IndexOf('_', idx0);
                // When no fifth underscore exists, idx1 is -1, the length idx1 - idx0 is negative
                // and Substring throws; the catch turns that into ERROR_INVALID_OPERATION.
                _str = _strdata.Substring(idx0, idx1 - idx0);
                _ph.ph_B = Convert.ToInt32(_str, 10);

                // 6th
                idx0 = idx1 + 1;
                // Everything after the fifth underscore is the last field, so a record with an
                // extra field such as "58_1_1_7_5_0_9" leaves "0_9" here, and Convert.ToInt32
                // throws.
                _str = _strdata.Substring(idx0);
                _ph.ph_W = Convert.ToInt32(_str, 10);
            }
            catch(Exception ex)
            {
                iRet = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex254]: FillPHData() , " + ex.Message, true);
            }

            return iRet;
        }

        /// <summary>
        /// Parses one calibration record and copies it into the live pin header it names, with the
        /// choice driven by LedFuncType. TYPE_FOUR_PHD1 accepts address 88 with division 0 or 1.
        /// Types from TYPE_HEADER2_ONLY up to, but not including, TYPE_FOUR_PHD1 accept only
        /// address 80, division 1. Any other type is rejected. A record that matches no header
        /// changes nothing, and every accepted type returns 0 whatever the record held.
        /// </summary>
        private UInt32 GetCalData(string _cdata)
        {
            UInt32 iRet = 0;
            PinHeader phTmp = new PinHeader();
            
            // "None" is the default ReadCalData supplies for an absent value, so it is handled
            // like an empty record.
            if (_cdata == "None" || _cdata == "")
            {
                return ERROR_INVALID_OPERATION;
            }

            if ((LED_FUNC_TYPE)LedFuncType == LED_FUNC_TYPE.TYPE_FOUR_PHD1)
            {
                FillPHData(_cdata, ref phTmp);
                if (phTmp.phMcuAddr == 88 && phTmp.phDivision == 0)
                {
                    pinHeader_58_D0.CopyFrom(phTmp);
                }
                if (phTmp.phMcuAddr == 88 && phTmp.phDivision == 1)
                {
                    pinHeader_58_D1.CopyFrom(phTmp);
                }
            }
            else if (LedFuncType >= (uint)LED_FUNC_TYPE.TYPE_HEADER2_ONLY &&
                     LedFuncType < (uint)LED_FUNC_TYPE.TYPE_FOUR_PHD1)
            {
                FillPHData(_cdata, ref phTmp);
                if (phTmp.phMcuAddr == 80 && phTmp.phDivision == 1)
                {
                    pinHeader_50_D1.CopyFrom(phTmp);
                }
            }
            else
            {
                iRet = ERROR_INVALID_OPERATION;
            }

            return iRet;
        }

        /// <summary>
        /// Reads a value from the RGBFusion key under HKLM into obj and returns 0 on success. A
        /// value that is missing under an existing key comes back as boxed int 0 with success, so
        /// callers cannot tell it from a stored 0. A missing key or any exception sets obj to 0 and
        /// returns ERROR_INVALID_OPERATION.
        /// </summary>
        private UInt32 GetRegVal(string ValName, ref object obj)
        {
            UInt32 _ret = 0;
            RegistryKey rKey = Registry.LocalMachine;
            string sSubKeyName = @"SOFTWARE\NORRANO\AppCenter\ApInfo\RGBFusion";

            try
            {
                rKey = rKey.OpenSubKey(sSubKeyName, true);
                if (rKey != null)
                {
                    obj = rKey.GetValue(ValName, 0);

                    // IsFirstRun is a one-shot flag: a read that sees 1 resets it to 0, so only
                    // the first reader gets 1 back, and this write is why the key is opened
                    // writable. A non-integer IsFirstRun makes the cast throw, and the catch
                    // reports that as a failed read.
                    if (ValName == "IsFirstRun")
                    {
                        if ((int)obj == 1)
                        {
                            rKey.SetValue("IsFirstRun", 0);
                        }
                    }
                }
                else
                {
                    obj = 0;
                    _ret = LedObject.ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception _ex)
            {
                obj = 0;
                _ret = LedObject.ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex337]: GetRegVal(), " + _ex.Message, true);
            }
            finally
            {
                if (rKey != null)
                {
                    rKey.Close();
                }
            }

            return _ret;
        }

        /// <summary>
        /// Stores regVal under ValName in the RGBFusion key; SetValue with an int writes a DWORD,
        /// which is the kind LoadDefPinHeader's cast expects. The key must already exist, because
        /// this opens it but never creates it, so a missing key returns ERROR_INVALID_OPERATION.
        /// </summary>
        private UInt32 SetRegVal(string ValName, int regVal)
        {
            UInt32 _ret = 0;
            RegistryKey rKey = Registry.LocalMachine;
            string sSubKeyName = @"SOFTWARE\NORRANO\AppCenter\ApInfo\RGBFusion";

            try
            {
                rKey = rKey.OpenSubKey(sSubKeyName, true);
                if (rKey != null)
                {
                    rKey.SetValue(ValName, regVal);
                }
                else
                {
                    _ret = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception _ex)
            {
                _ret = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex438]: SetRegVal(), " + _ex.Message, true);
            }
            finally
            {
                if (rKey != null)
                {
                    rKey.Close();
                }
            }

            return _ret;
        }

        /// <summary>
        /// Same flow as SetRegVal, but the value is always stored as REG_SZ text.
        /// </summary>
        private UInt32 SetRegStrValue(string ValName, string strVal)
        {
            UInt32 _ret = 0;
            RegistryKey rKey = Registry.LocalMachine;
            string sSubKeyName = @"SOFTWARE\NORRANO\AppCenter\ApInfo\RGBFusion";

            try
            {
                rKey = rKey.OpenSubKey(sSubKeyName, true);
                if (rKey != null)
                {
                    rKey.SetValue(ValName, strVal, RegistryValueKind.String);
                }
                else
                {
                    _ret = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception _ex)
            {
                _ret = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex234]: SetRegStrValue(), " + _ex.Message, true);
            }
            finally
            {
                if (rKey != null)
                {
                    rKey.Close();
                }
            }

            return _ret;
        }

        /// <summary>
        /// Applies the PH_1 and then the PH_2 calibration records through GetCalData. Here the key
        /// is opened read-only, unlike in the other RGBFusion helpers. The returned status comes
        /// from the last record applied, so a PH_2 result replaces PH_1's, and with neither record
        /// present the result is 0.
        /// </summary>
        private UInt32 ReadCalData()
        {
            RegistryKey rKey = Registry.LocalMachine;
            string sSubKeyName = @"SOFTWARE\NORRANO\AppCenter\ApInfo\RGBFusion";
            UInt32 _ret = 0;

            try
            {
                rKey = rKey.OpenSubKey(@sSubKeyName);
                if (rKey != null)
                {
                    // The cast needs a string value; a value of another registry kind makes it
                    // throw into the catch. PH_1 is also the value name that LoadRgbStripPDef and
                    // SaveRgbStripPDef use for their three-field pin order.
                    string _strTmp = (string)rKey.GetValue("PH_1", "None");
                    if (_strTmp != "None" && _strTmp != "")
                    {
                        _ret = GetCalData(_strTmp);
                    }

                    _strTmp = (string)rKey.GetValue("PH_2", "None");
                    if (_strTmp != "None" && _strTmp != "")
                    {
                        _ret = GetCalData(_strTmp);
                    }
                }
                else
                {
                    _ret = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception _ex)
            {
                _ret = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex185]: GetCalData(), " + _ex.Message, true);
            }
            finally
            {
                if (rKey != null)
                {
                    rKey.Close();
                }
            }

            return _ret;
        }

        /// <summary>
        /// Loads the RGB strip's three-pin order from the PH_1 string in the decimal form a_b_c:
        /// "0_1_2" gives rgbStripPinDefine = {0, 1, 2}. When PH_1 is absent, it writes "0_1_2" as
        /// the default but leaves rgbStripPinDefine unchanged for this call. Parse errors are
        /// logged and the method still returns 0. Only a string with fewer than two underscores
        /// returns ERROR_INVALID_OPERATION, and the finally block still closes the key on that
        /// early return.
        /// </summary>
        private UInt32 LoadRgbStripPDef()
        {
            RegistryKey rKey = Registry.LocalMachine;
            string sSubKeyName = @"SOFTWARE\NORRANO\AppCenter\ApInfo\RGBFusion";
            int idx0 = 0, idx1 = -1;
            string _str = "";

            try
            {
                rKey = rKey.OpenSubKey(sSubKeyName, true);
                if (rKey != null)
                {
                    string _strTmp = (string)rKey.GetValue("PH_1", "None");
                    if (_strTmp == "None")
                    {
                        rKey.SetValue("PH_1", "0_1_2");
                    }
                    else
                    {
                        idx1 = _strTmp.IndexOf('_', idx0);
                        if (idx1 == -1)
                        {
                            return ERROR_INVALID_OPERATION;
                        }
                        _str = _strTmp.Substring(idx0, idx1 - idx0);
                        rgbStripPinDefine[0] = Convert.ToInt32(_str, 10);

                        idx0 = idx1 + 1;
                        idx1 = _strTmp.IndexOf('_', idx0);
                        if (idx1 == -1)
                        {
                            return ERROR_INVALID_OPERATION;
                        }
                        _str = _strTmp.Substring(idx0, idx1 - idx0);
                        rgbStripPinDefine[1] = Convert.ToInt32(_str, 10);

                        // 3th
                        idx0 = idx1 + 1;
                        // The rest of the string is the third pin, so "0_1_2_3" fails to convert
                        // here after elements 0 and 1 have already been updated.
                        _str = _strTmp.Substring(idx0);
                        rgbStripPinDefine[2] = Convert.ToInt32(_str, 10);
                    }
                }
            }
            catch (Exception _ex)
            {
                LogFile.wrLog("[ex785]: LoadRgbStripPDef(), " + _ex.Message, true);
            }
            finally
            {
                if (rKey != null)
                {
                    rKey.Close();
                }
            }

            return 0;
        }

        /// <summary>
        /// Writes elements 0 to 2 of rgbStripPinDefine back to PH_1 in the same a_b_c form
        /// LoadRgbStripPDef reads; for example, {2, 0, 1} becomes "2_0_1". A missing key or an
        /// exception writes nothing, and the method returns 0 in every case.
        /// </summary>
        private UInt32 SaveRgbStripPDef()
        {
            RegistryKey rKey = Registry.LocalMachine;
            string sSubKeyName = @"SOFTWARE\NORRANO\AppCenter\ApInfo\RGBFusion";
            string _strTmp = "";

            try
            {
                rKey = rKey.OpenSubKey(sSubKeyName, true);
                if (rKey != null)
                {
                    _strTmp = String.Format("{0}_{1}_{2}", rgbStripPinDefine[0], rgbStripPinDefine[1], rgbStripPinDefine[2]);
                    rKey.SetValue("PH_1", _strTmp);
                }
            }
            catch (Exception _ex)
            {
                LogFile.wrLog("[ex786]: SaveRgbStripPDef(), " + _ex.Message, true);
            }
            finally
            {
                if (rKey != null)
                {
                    rKey.Close();
                }
            }

            return 0;
        }

        /// <summary>
        /// When VGA sync is on, sends _clr to vgaObj as a still colour: the colour, then Still
        /// mode, then ApplySetting, in that order on a thread-pool task. The caller returns at once
        /// without waiting, and because the task is not awaited, any exception thrown inside it is
        /// not seen here. Two quick calls start two independent tasks, and nothing here orders
        /// their updates.
        /// </summary>
        private void SyncVGA(Color _clr)
        {
            if (bSyncVGA)
            {
                uint uRes = 0;

                Task.Factory.StartNew(() =>
                {
                    vgaObj.SetVLedColor(-1, _clr, false);
                    uRes = vgaObj.SetVLedMode(-1, VLED_STYLE.Still, -1, false);
                    vgaObj.ApplySetting();
                });
            }
        }

        /// <summary>
        /// Forwards the colour's R, G and B bytes to the RAM LED object on the calling thread; it
        /// does nothing when RAM sync is off or no RAM object exists.
        /// </summary>
        private void SyncRam(Color _c)
        {
            if (bSyncRAM && ram_led_obj != null)
            {
                ram_led_obj.SetLEDEffect(_c.R, _c.G, _c.B, -1, -1, false);
            }
        }

        /// <summary>
        /// Pushes one change to every external peripheral that reports it can be controlled. Each
        /// of _mode, _bright and _sp is -1 when not given. Each device applies just one change,
        /// checked in the order mode, brightness, speed, and the colour is sent only when all three
        /// are -1. Brightness and speed are first turned into one controller level, i_bri, based on
        /// which controller flag is set; with neither flag set, i_bri stays -1.
        /// </summary>
        private void SyncGBLDev(int _mode, int _bright, int _sp, UInt32 _color)
        {
            if (gb_ldev_obj == null)
            {
                LogFile.wrLog("[msg_202]: SyncGBLDev(), gb_ldev_obj is null.", true);
                return;
            }

            if (!bSyncGBLedDevs)
            {
                LogFile.wrLog("[msg_207]: SyncGBLDev(), bSyncGBLedDevs == false, skip GB LED Devices control.", true);
                return;
            }

            try
            {
                int i_bri = -1, i_cmd = 0;
                if (bUseIT7236)
                {	/* Brightness: 0,1,2,3 */
                    // IT7236: brightness 0, 1, 2, 3 becomes level 3, 5, 8, 10, and speed 0, 1, 2
                    // becomes 1, 5, 10; any other value leaves i_bri at -1. Speed is mapped after
                    // brightness and reuses i_bri, so when both are given the speed level is the
                    // one kept.
                    if (_bright != -1)
                    {
                        switch (_bright)
                        {
                            case 0:
                                i_bri = 3;
                                break;
                            case 1:
                                i_bri = 5;
                                break;
                            case 2:
                                i_bri = 8;
                                break;
                            case 3:
                                i_bri = 10;
                                break;
                        }
                    }
                    /* Speed : 0 : high ; 1 : Normal ; 2 : Low */
                    if (_sp != -1)
                    {
                        switch (_sp)
                        {
                            case 0:
                                i_bri = 1;
                                break;
                            case 1:
                                i_bri = 5;
                                break;
                            case 2:
                                i_bri = 10;
                                break;
                        }
                    }
                }
                else if (bUseIT8295)
                {   /* Brightness: 0~9 ; 0: turn off , 9:the brightest */
                    // IT8295: brightness b from 0 to 9 becomes b + 1, giving 1 to 10. A speed s
                    // below 10 becomes 10 - s, so s = 0 gives 10 and s = 9 gives 1. A speed of 10
                    // or more leaves i_bri as brightness set it, or -1.
                    if (_bright != -1)
                    {
                        i_bri = _bright + 1;
                    }
                    /* Speed : 0 to 9 (0 : Normal; 9 : The fastest */
                    if (_sp != -1)
                    {
                        if (_sp < 10)
                        {
                            i_bri = 10 - _sp;
                        }
                    }
                }


                // Lock2 is held while all devices are updated, so other code that takes Lock2
                // cannot interleave with this sequence. An exception from any device stops the
                // sequence there, leaving the devices after it unchanged, and is only logged.
                lock (Lock2)
                {
                    /* XC300W: XC300W_Case */
                    if (gb_ldev_obj.XC300W_CanControl)
                    {
                        // Every device block follows this same order of mode, brightness, speed
                        // and colour; SetLDevSpeed receives i_bri because speed was mapped into
                        // that same variable.
                        if (_mode != -1)
                        {
                            gb_ldev_obj.SetLDevMode(TalmeLin.GB_LED_Device.XC300W_Case, _mode);
                        }
                        else if (_bright != -1)
                        {
                            gb_ldev_obj.SetLDevBright(TalmeLin.GB_LED_Device.XC300W_Case, i_bri);
                        }
                        else if (_sp != -1)
                        {
                            gb_ldev_obj.SetLDevSpeed(TalmeLin.GB_LED_Device.XC300W_Case, i_bri);
                        }
                        else
                        {
                            gb_ldev_obj.SetLDevColor(TalmeLin.GB_LED_Device.XC300W_Case, _color, true);
                        }
                    }

                    /* XC700W: XC700W_Case */
                    if (gb_ldev_obj.XC700W_CanControl)
                    {
                        if (_mode != -1)
                        {
                            gb_ldev_obj.SetLDevMode(TalmeLin.GB_LED_Device.XC700W_Case, _mode);
                        }
                        else if (_bright != -1)
                        {
                            gb_ldev_obj.SetLDevBright(TalmeLin.GB_LED_Device.XC700W_Case, i_bri);
                        }
                        else if (_sp != -1)
                        {
                            gb_ldev_obj.SetLDevSpeed(TalmeLin.GB_LED_Device.XC700W_Case, i_bri);
                        }
                        else
                        {
                            gb_ldev_obj.SetLDevColor(TalmeLin.GB_LED_Device.XC700W_Case, _color, true);
                        }
                    }

                    /* XH300: XH300_Headphone */
                    if (gb_ldev_obj.XH300_CanControl)
                    {
                        if (_mode != -1)
                        {
                            gb_ldev_obj.SetLDevMode(TalmeLin.GB_LED_Device.XH300_Headphone, _mode);
                        }
                        else if (_bright != -1)
                        {
                            gb_ldev_obj.SetLDevBright(TalmeLin.GB_LED_Device.XH300_Headphone, i_bri);
                        }
                        else if (_sp != -1)
                        {
                            gb_ldev_obj.SetLDevSpeed(TalmeLin.GB_LED_Device.XH300_Headphone, i_bri);
                        }
                        else
                        {
                            gb_ldev_obj.SetLDevColor(TalmeLin.GB_LED_Device.XH300_Headphone, _color, true);
                        }
                    }

                    /* SELTEVIA H5: SELTEVIA_H5_Headphone */
                    if (gb_ldev_obj.AOR_H5_CanControl)
                    {
                        if (_mode != -1)
                        {
                            gb_ldev_obj.SetLDevMode(TalmeLin.GB_LED_Device.SELTEVIA_H5_Headphone, _mode);
                        }
                        else if (_bright != -1)
                        {
                            gb_ldev_obj.SetLDevBright(TalmeLin.GB_LED_Device.SELTEVIA_H5_Headphone, i_bri);
                        }
                        else if (_sp != -1)
                        {
                            gb_ldev_obj.SetLDevSpeed(TalmeLin.GB_LED_Device.SELTEVIA_H5_Headphone, i_bri);
                        }
                        else
                        {
                            gb_ldev_obj.SetLDevColor(TalmeLin.GB_LED_Device.SELTEVIA_H5_Headphone, _color, true);
                        }
                    }

                    /* XTC700: XTC700_CpuCooler */
                    if (gb_ldev_obj.XTC700_CanControl)
                    {
                        if (_mode != -1)
                        {
                            gb_ldev_obj.SetLDevMode(TalmeLin.GB_LED_Device.XTC700_CpuCooler, _mode);
                        }
                        else if (_bright != -1)
                        {
                            gb_ldev_obj.SetLDevBright(TalmeLin.GB_LED_Device.XTC700_CpuCooler, i_bri);
                        }
                        else if (_sp != -1)
                        {
                            gb_ldev_obj.SetLDevSpeed(TalmeLin.GB_LED_Device.XTC700_CpuCooler, i_bri);
                        }
                        else
                        {
                            gb_ldev_obj.SetLDevColor(TalmeLin.GB_LED_Device.XTC700_CpuCooler, _color, true);
                        }
                    }

                    /* ATC700: ATC700_CpuCooler */
                    if (gb_ldev_obj.ATC700_CanControl)
                    {
                        if (_mode != -1)
                        {
                            gb_ldev_obj.SetLDevMode(TalmeLin.GB_LED_Device.ATC700_CpuCooler, _mode);
                        }
                        else if (_bright != -1)
                        {
                            gb_ldev_obj.SetLDevBright(TalmeLin.GB_LED_Device.ATC700_CpuCooler, i_bri);
                        }
                        else if (_sp != -1)
                        {
                            gb_ldev_obj.SetLDevSpeed(TalmeLin.GB_LED_Device.ATC700_CpuCooler, i_bri);
                        }
                        else
                        {
                            gb_ldev_obj.SetLDevColor(TalmeLin.GB_LED_Device.ATC700_CpuCooler, _color, true);
                        }
                    }

                    /* XM300: XM300_Mouse */
                    if (gb_ldev_obj.XM300_CanControl)
                    {
                        if (_mode != -1)
                        {
                            gb_ldev_obj.SetLDevMode(TalmeLin.GB_LED_Device.XM300_Mouse, _mode);
                        }
                        else if (_bright != -1)
                        {
                            gb_ldev_obj.SetLDevBright(TalmeLin.GB_LED_Device.XM300_Mouse, i_bri);
                        }
                        else if (_sp != -1)
                        {
                            gb_ldev_obj.SetLDevSpeed(TalmeLin.GB_LED_Device.XM300_Mouse, i_bri);
                        }
                        else
                        {
                            gb_ldev_obj.SetLDevColor(TalmeLin.GB_LED_Device.XM300_Mouse, _color, true);
                        }
                    }

                    /* XK700: XK700_Keyboard */
                    if (gb_ldev_obj.XK700_CanControl)
                    {
                        if (_mode != -1)
                        {
                            // Mode 3 is sent to this keyboard as command 5, while every other mode
                            // passes through unchanged.
                            i_cmd = _mode;
                            if (_mode == 3)
                            {   // 3 : Reactive(Ripple), 5 : Ripple Line
                                i_cmd = 5;
                            }

                            gb_ldev_obj.SetLDevMode(TalmeLin.GB_LED_Device.XK700_Keyboard, i_cmd);
                        }
                        else if (_bright != -1)
                        {
                            gb_ldev_obj.SetLDevBright(TalmeLin.GB_LED_Device.XK700_Keyboard, i_bri);
                        }
                        else if (_sp != -1)
                        {
                            gb_ldev_obj.SetLDevSpeed(TalmeLin.GB_LED_Device.XK700_Keyboard, i_bri);
                        }
                        else
                        {
                            gb_ldev_obj.SetLDevColor(TalmeLin.GB_LED_Device.XK700_Keyboard, _color, true);
                        }
                    }

                    /* AC300W: AC300W_Case */
                    if (gb_ldev_obj.AC300W_CanControl)
                    {
                        if (_mode != -1)
                        {
                            gb_ldev_obj.SetLDevMode(TalmeLin.GB_LED_Device.AC300W_Case, _mode);
                        }
                        else if (_bright != -1)
                        {
                            gb_ldev_obj.SetLDevBright(TalmeLin.GB_LED_Device.AC300W_Case, i_bri);
                        }
                        else if (_sp != -1)
                        {
                            gb_ldev_obj.SetLDevSpeed(TalmeLin.GB_LED_Device.AC300W_Case, i_bri);
                        }
                        else
                        {
                            gb_ldev_obj.SetLDevColor(TalmeLin.GB_LED_Device.AC300W_Case, _color, true);
                        }
                    }

                    /* LEDPAD: LED_PAD_P7 */
                    if (gb_ldev_obj.LEDPAD_CanControl)
                    {
                        if (_mode != -1)
                        {
                            gb_ldev_obj.SetLDevMode(TalmeLin.GB_LED_Device.LED_PAD_P7, _mode);
                        }
                        else if (_bright != -1)
                        {
                            gb_ldev_obj.SetLDevBright(TalmeLin.GB_LED_Device.LED_PAD_P7, i_bri);
                        }
                        else if (_sp != -1)
                        {
                            gb_ldev_obj.SetLDevSpeed(TalmeLin.GB_LED_Device.LED_PAD_P7, i_bri);
                        }
                        else
                        {
                            gb_ldev_obj.SetLDevColor(TalmeLin.GB_LED_Device.LED_PAD_P7, _color, true);
                        }
                    }
                }
            }
            catch (Exception _ex)
            {
                LogFile.wrLog("[ex648]: SyncGBLDev() Exception, " + _ex.Message, true);
            }
        }
    }
}
