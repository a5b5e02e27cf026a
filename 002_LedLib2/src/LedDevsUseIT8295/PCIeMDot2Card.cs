/*
 * Wraps a single IT8295 LED peripheral object created for a PCIe SSD card with a fixed
 * manufacturer, the number 5, false, and the caller's path. Whether the card can be controlled is
 * decided once, in the constructor, from that object's bIT8295Exist flag. Each public call first
 * checks that flag and returns ERROR_INVALID_OPERATION when it is false. Otherwise the call is
 * forwarded to the peripheral object and its UInt32 status is returned unchanged.
 */
using System;
using System.Management;
using Norrano.Engine.EasyTune;
using Norrano.ULightingEffects.Devices;

namespace LedLib2.LedDevsUseIT8295
{
    public class PCIeMDot2Card
    {
        public const UInt32 ERROR_SUCCESS = ((UInt32)(0x00000000));
        public const UInt32 ERROR_NOT_SUPPORTED = ((UInt32)0x00000032);
        public const UInt32 ERROR_INVALID_OPERATION = ((UInt32)(0x000010dd));

        /// <summary>
        /// Holds the same path that is handed to the peripheral object.
        /// </summary>
        private String CurrenPath4 = "";
        public UInt32 uMcuFwVer { get; private set; }

        public bool bCanControl { get; private set; }
        public string sManafacturer { get; private set; }
        private UInt32 MBMcuFWVer;

        private Peripherals_UseIT8295 pphIteObj2;

        public PCIeMDot2Card(
                    String _cur_path,
                    String _manufacturer,
                    UInt32 _uMcuOnMBFwVer)
        {
            uMcuFwVer = 0;
            bCanControl = false;

            CurrenPath4 = _cur_path;
            sManafacturer = _manufacturer;
            MBMcuFWVer = _uMcuOnMBFwVer;
            pphIteObj2 = new Peripherals_UseIT8295(
                (Norrano.ULightingEffects.Devices.Peripheral_Device)Peripheral_Device.PCIe_SSD_Card,
                (Norrano.ULightingEffects.Devices.Peripheral_Manufacturer)Peripheral_Manufacturer.LiteOn,
                5,
                false,
                _cur_path);
            // This is read only here, so bCanControl never changes after construction.
            bCanControl = pphIteObj2.bIT8295Exist;

        }

        public UInt32 TurnOff()
        {
            UInt32 uiRet = 0;
            if (!bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }

            uiRet = pphIteObj2.TurnOffLed();
            return uiRet;
        }

        /// <summary>
        /// Brig and Speed default to -1, and these are passed on unchanged along with _bApply.
        /// </summary>
        public UInt32 SetLedEffect(Peripheral_LedMode LMode,
                                int R, int G, int B,
                                int Brig = -1, int Speed = -1,
                                bool _bApply = false)
        {
            UInt32 uiRet = 0;
            if (!bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }
            uiRet = pphIteObj2.SetLedEffect((Norrano.ULightingEffects.Devices.Peripheral_LedMode)LMode, R, G, B, Brig, Speed, _bApply);
            return uiRet;
        }

        public UInt32 Apply()
        {
            UInt32 uiRet = 0;
            if (!bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }
            // If the peripheral object is null, Apply returns uiRet's starting value of 0, which
            // equals ERROR_SUCCESS.
            if (pphIteObj2 != null)
            {
                uiRet = pphIteObj2.Apply();
            }
            return uiRet;
        }
    }
}
