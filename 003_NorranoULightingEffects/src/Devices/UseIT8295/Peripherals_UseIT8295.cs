/*
 * Drives an IT8295 LED controller over SMBus through InvkSMBCtrl. The constructor checks that the
 * controller is there by reading its firmware version; if that read fails, every later call
 * returns ERROR_INVALID_OPERATION or does nothing. SetLedEffect edits a cached effect block in the
 * setting field, converts the whole struct to bytes and sends it in one block write. Unless bApply
 * is false, it then writes the apply register so the controller takes the new block; TurnOffLed
 * writes and applies in the same order. Because the block is cached, a -1 argument keeps the value
 * from the last call in this object, not whatever the controller holds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LedLib2;
using LedLib2.LED_V4;

namespace Norrano.ULightingEffects.Devices
{
    /// <summary>
    /// The IT8295 LED controller on a peripheral (memory module or PCIe SSD), reached over SMBus at
    /// the device's type code (DDR 0xCE, PCIe SSD 0xCC). Its registers follow the board's IT8295:
    /// 0x30 firmware version (4 bytes, MSB first), 0x20 the effect block, 0x17 apply, 0x1D reset.
    /// </summary>
    public class Peripherals_UseIT8295
    {
        private const UInt32 ERROR_SUCCESS = 0;
        private const UInt32 ERROR_INVALID_OPERATION = 4317;
        private const byte REG_EFFECT = 0x20;
        private const byte REG_APPLY = 0x17;
        private const byte REG_RESET = 0x1D;
        private const byte REG_ONE_DIMM = 0x1A;
        private const byte REG_DIMM_ORDER = 0x1B;
        private const byte REG_FW_VER = 0x30;

        private readonly byte slaveAddr;
        private readonly Peripheral_Manufacturer manufacturer;
        /// <summary>
        /// A scratch byte for the ref parameter of MCU_Rw; no code here reads its value afterwards.
        /// </summary>
        private byte pNull = 0;
        /// <summary>
        /// The starting effect block. Every write sends the whole struct, so these values go out
        /// until a call overwrites them.
        /// </summary>
        private PeripheralsUseIT8295_DataFormat setting = new PeripheralsUseIT8295_DataFormat(0x3FF, 0, (byte)Peripheral_LedMode.Static, 100, 0, 0xFF0000, 0, 0, 0, 0, 0, 0, 0, 0, 0);

        public bool bIT8295Exist { get; private set; }
        public UInt32 uFwVer { get; private set; }
        public UInt32 uFwVerOnSPD { get; set; }
        public UInt32 uMcuOnMBFwVer { get; private set; }

        public bool bIsWrongVColorModule
        {
            // True for a module reported as VColor whose controller did not answer the firmware
            // read.
            get { return manufacturer == Peripheral_Manufacturer.VColor && !bIT8295Exist; }
        }

        public Peripherals_UseIT8295(Peripheral_Device _dev, Peripheral_Manufacturer _manufacturer, int _model, bool _bIsSkx, string _cur_path)
        {
            slaveAddr = (byte)_dev;
            manufacturer = _manufacturer;

            byte dataSize = 4;
            byte[] getData = new byte[4];
            // Only whether this read succeeds decides bIT8295Exist; when it fails, uFwVer stays 0.
            bIT8295Exist = InvkSMBCtrl.IT8295_Block_RW(slaveAddr, REG_FW_VER, ref dataSize, getData, 1) == ERROR_SUCCESS;
            if (bIT8295Exist)
            {
                uFwVer = (uint)(getData[0] << 24 | getData[1] << 16 | getData[2] << 8 | getData[3]);
            }
            LogFile.wrLog(String.Format("Peripherals_UseIT8295 0x{0:X2}: exist = {1}, fw = 0x{2:X8}", slaveAddr, bIT8295Exist, uFwVer), false);
        }

        public void GetMcuOnMBFwVer(UInt32 _fwVer)
        {
            uMcuOnMBFwVer = _fwVer;
        }

        /// <summary>
        /// -1 (or KeepCurrentMode) leaves a value as it is; brightness and speed are levels 0..9.
        /// </summary>
        public UInt32 SetLedEffect(Peripheral_LedMode mode, int R, int G, int B, int bri, int speed, bool bSync, bool bApply = true)
        {
            if (!bIT8295Exist)
            {
                return ERROR_INVALID_OPERATION;
            }

            if (mode != Peripheral_LedMode.KeepCurrentMode)
            {
                setting.Mode_Sel = (byte)mode;
                setting.CtrlVal0 = (byte)(mode == Peripheral_LedMode.DFlash ? 2 : (mode == Peripheral_LedMode.Flash ? 1 : 0));
            }

            uint c = setting.dwColor0;
            // Each channel replaces only its own byte. For example, 0xFF0000 with G = 0x80 becomes
            // 0xFF8000, and the & 0xFF turns R = 0x1FF into 0xFF.
            if (R != -1) c = (c & 0x00FFFF) | ((uint)(R & 0xFF) << 16);
            if (G != -1) c = (c & 0xFF00FF) | ((uint)(G & 0xFF) << 8);
            if (B != -1) c = (c & 0xFFFF00) | (uint)(B & 0xFF);
            setting.dwColor0 = c;

            if (bri >= 0 && bri <= 9)
            {
                // Levels map to percentages: 0 gives 10 and 9 gives 100. A value out of range,
                // such as -1, keeps the cached brightness.
                setting.MaxBrightness = (byte)((bri + 1) * 10);
            }

            if (speed >= 0 && speed <= 9)
            {
                // The switch checks the mode already stored in setting, so with KeepCurrentMode
                // the cached mode picks the timing table and speed picks its row. The default case
                // writes only wTime_base0 and leaves the other two timing fields as they were.
                switch ((Peripheral_LedMode)setting.Mode_Sel)
                {
                    case Peripheral_LedMode.Pulse:
                        setting.wTime_base0 = (UInt16)LEDTiming.DDR_PluseTiming[speed, 0];
                        setting.wTime_base1 = (UInt16)LEDTiming.DDR_PluseTiming[speed, 1];
                        break;
                    case Peripheral_LedMode.Flash:
                        setting.wTime_base0 = (UInt16)LEDTiming.DDR_FlashTiming[speed, 0];
                        setting.wTime_base1 = (UInt16)LEDTiming.DDR_FlashTiming[speed, 1];
                        setting.wTime_base2 = (UInt16)LEDTiming.DDR_FlashTiming[speed, 2];
                        break;
                    case Peripheral_LedMode.DFlash:
                        setting.wTime_base0 = (UInt16)LEDTiming.DDR_DFlashTiming[speed, 0];
                        setting.wTime_base1 = (UInt16)LEDTiming.DDR_DFlashTiming[speed, 1];
                        setting.wTime_base2 = (UInt16)LEDTiming.DDR_DFlashTiming[speed, 2];
                        break;
                    default:
                        setting.wTime_base0 = (UInt16)LEDTiming.CycleTiming[speed];
                        break;
                }
            }
            // Unlike the other arguments, bSync has no keep value; every call writes it.
            setting.CtrlVal1 = (byte)(bSync ? 1 : 0);

            UInt32 uRet = WriteSetting();
            // If the write fails, Apply is skipped. With bApply false, the block is written but
            // not applied until a later Apply call.
            if (uRet == ERROR_SUCCESS && bApply)
            {
                uRet = Apply();
            }
            return uRet;
        }

        public UInt32 TurnOffLed()
        {
            if (!bIT8295Exist)
            {
                return ERROR_INVALID_OPERATION;
            }
            // Only the mode changes; colour, brightness and timing stay cached for the next
            // SetLedEffect.
            setting.Mode_Sel = (byte)Peripheral_LedMode.Null;
            UInt32 uRet = WriteSetting();
            if (uRet == ERROR_SUCCESS)
            {
                uRet = Apply();
            }
            return uRet;
        }

        public UInt32 Apply()
        {
            if (!bIT8295Exist)
            {
                return ERROR_INVALID_OPERATION;
            }
            return InvkSMBCtrl.MCU_Rw(slaveAddr, REG_APPLY, 0xFF, ref pNull);
        }

        public UInt32 SetOneDimmLight4Seltevia2(int dimm)
        {
            if (!bIT8295Exist)
            {
                return ERROR_INVALID_OPERATION;
            }
            return InvkSMBCtrl.MCU_Rw(slaveAddr, REG_ONE_DIMM, (byte)dimm, ref pNull);
        }

        /// <summary>
        /// Returns nothing; the result of the reset write is dropped.
        /// </summary>
        public void ResetOneDimeController()
        {
            if (bIT8295Exist)
            {
                InvkSMBCtrl.MCU_Rw(slaveAddr, REG_RESET, 0, ref pNull);
            }
        }

        public UInt32 SetDimmOrder4Seltevia2(List<uint> order)
        {
            if (!bIT8295Exist || order == null)
            {
                return ERROR_INVALID_OPERATION;
            }
            // Each uint is cut to its low byte, so 258 is sent as 2.
            byte[] data = new byte[order.Count];
            for (int i = 0; i < order.Count; i++)
            {
                data[i] = (byte)order[i];
            }
            byte dataSize = (byte)data.Length;
            return InvkSMBCtrl.IT8295_Block_RW(slaveAddr, REG_DIMM_ORDER, ref dataSize, data, 0);
        }

        private UInt32 WriteSetting()
        {
            // The struct is converted to its marshalled layout through an unmanaged buffer, which
            // the finally block frees even if StructureToPtr throws. The block size goes into a
            // byte, so it must not exceed 255.
            int len = Marshal.SizeOf(typeof(PeripheralsUseIT8295_DataFormat));
            byte[] arr = new byte[len];
            IntPtr ptr = Marshal.AllocHGlobal(len);
            try
            {
                Marshal.StructureToPtr(setting, ptr, false);
                Marshal.Copy(ptr, arr, 0, len);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            byte dataSize = (byte)len;
            return InvkSMBCtrl.IT8295_Block_RW(slaveAddr, REG_EFFECT, ref dataSize, arr, 0);
        }
    }
}
