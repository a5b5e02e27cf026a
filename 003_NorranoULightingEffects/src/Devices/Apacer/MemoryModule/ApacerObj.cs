/*
 * Drives memory-module LEDs through the native ApacerramDLL.dll export Apacer_DLL_function, whose
 * first argument picks the operation. A value of 1 sends a mode, a speed and an RGB colour. A
 * value of 0 is used with all-zero arguments to query the DLL. ApacerMemoryDevice keeps the last
 * mode, speed and colour in private properties. SetPattern, SetColor and SetSpeed each update one
 * of these and then resend all three together, so changing one value keeps the other two. Each of
 * them first checks IsSupported and returns ERROR_INVALID_OPERATION without calling the DLL when
 * it is false.
 */
using LedLib2;
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.InteropServices;
using Microsoft.Win32;


namespace Norrano.ULightingEffects.Devices.Apacer.MemoryModule
{
    /// <summary>
    /// Byte codes passed as ledcmd to the native call; SetPattern casts the chosen member to byte.
    /// Twinking is hex 0x10, that is 16, not the number after Domino.
    /// </summary>
    internal enum ApacerLedMode
    {
        Unknow = -1,
        Default = 1,
        Back_Forth = 2,
        Cycle = 3,
        Meteor = 4,
        Breah = 5,
        Flash = 6,
        Spectrum = 7,
        Static = 8,
        Domino = 9,
        Twinking = 0x10,
        Close = 0xff
    }

    [SuppressUnmanagedCodeSecurity()]
    public static class ApacerNativeMethods
    {
        [NonSerialized]
        public const string ModuleName = "ApacerramDLL.dll";

        /// <summary>
        /// StdCall import. Only Check_Apacer_DDR reads the return value; the setters discard it.
        /// </summary>
        [DllImport("ApacerramDLL.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 Apacer_DLL_function(int Fun_SEL, byte ledcmd, byte speed, byte color_R, byte color_G, byte color_B);
    }

    class ApacerMemoryDevice : IUleDevice
    {
        public bool IsSupported { get; set; }
        public UleDeviceVendor Vendor { get; set; }
        public UleDeviceTypes Type { get; set; }
        public string Manufacturer { get; set; }
        private byte Color_R { get; set; }
        private byte Color_G { get; set; }
        private byte Color_B { get; set; }
        private byte Speed_Value { get; set; }
        private bool bIsSkxCpu { get; set; }
        private ApacerLedMode CurrentLedMode { get; set; }

        /// <summary>
        /// Starts unsupported with colour 0,0,0. IsSupported must be set to true before any setter
        /// reaches the native DLL.
        /// </summary>
        public ApacerMemoryDevice(List<UleRamModuleInformation> lstRamInfos, bool bIsSkx = false)
        {
            IsSupported = false;
            bIsSkxCpu = false;
            Color_R = 0;
            Color_G = 0;
            Color_B = 0;

           
        }

        /// <summary>
        /// Returns ERROR_SUCCESS when IsSupported is true and ERROR_INVALID_OPERATION otherwise,
        /// and makes no native call either way.
        /// </summary>
        public UInt32 SetLedEffect(UleLightingEffectModes effectMode, Int32 newColor, Int32 newBrightness, Int32 newSpeed)
        {
            UInt32 iRet = (UInt32)UleErrorCodes.ERROR_SUCCESS;

            if (!IsSupported)
            {
                iRet = (UInt32)UleErrorCodes.ERROR_INVALID_OPERATION;
                return iRet;
            }

            return iRet;
        }

        public void Reset()
        {
        }

        public UInt32 DarkOff()
        {
            // Pattern 0 becomes ApacerLedMode.Close (0xff) in SetPattern.
            return SetPattern(0);
        }

        public UInt32 SetPattern(int iPattn)
        {

            UInt32 iRet = (UInt32)UleErrorCodes.ERROR_SUCCESS;
            byte iCurrentMode = 0xff;
            if (!IsSupported)
            {
                iRet = (UInt32)UleErrorCodes.ERROR_INVALID_OPERATION;
            }
            else {

                // Maps the caller's pattern index 0–9 to a device mode. Indices 3 and 4 both give
                // Flash. An index outside 0–9 leaves CurrentLedMode unchanged, so the previous
                // mode is sent again.
                switch (iPattn)
                {
                    case 0:
                        CurrentLedMode = ApacerLedMode.Close;
                        break;
                    case 1:
                        CurrentLedMode = ApacerLedMode.Static;
                        break;
                    case 2:
                        CurrentLedMode = ApacerLedMode.Breah;
                        break;
                    case 3:
                        CurrentLedMode = ApacerLedMode.Flash;
                        break;
                    case 4:
                        CurrentLedMode = ApacerLedMode.Flash;
                        break;
                    case 5:
                        CurrentLedMode = ApacerLedMode.Spectrum;
                        break;
                    case 6:
                        CurrentLedMode = ApacerLedMode.Meteor;
                        break;
                    case 7:
                        CurrentLedMode = ApacerLedMode.Default;
                        break;
                    case 8:
                        CurrentLedMode = ApacerLedMode.Domino;
                        break;
                    case 9:
                        CurrentLedMode = ApacerLedMode.Twinking;
                        break;
                }

                iCurrentMode = (byte)CurrentLedMode;
                // Sends the new mode with the stored speed and colour, so a pattern change keeps
                // the last colour and speed.
                ApacerNativeMethods.Apacer_DLL_function(1, iCurrentMode, Speed_Value, Color_R, Color_G, Color_B);
            }

            return iRet;

        }

        public UInt32 SetColor(int R, int G, int B)
        {
            UInt32 iRet = (UInt32)UleErrorCodes.ERROR_SUCCESS;
            byte iCurrentMode = 0xff;
            if (!IsSupported)
            {
                iRet = (UInt32)UleErrorCodes.ERROR_INVALID_OPERATION;
            }
            else {
                // In the default unchecked context the byte cast keeps only the low 8 bits, so
                // components are expected in 0–255; for example, 300 would be sent as 44.
                Color_R = (byte)R;
                Color_G = (byte)G;
                Color_B = (byte)B;
                iCurrentMode = (byte)CurrentLedMode;
                ApacerNativeMethods.Apacer_DLL_function(1, iCurrentMode, Speed_Value, Color_R, Color_G, Color_B);
            }

            return iRet;
        }

        public UInt32 SetSpeed(int SP_Org_value)
        {
            UInt32 iRet = (UInt32)UleErrorCodes.ERROR_SUCCESS;
            byte iCurrentMode = 0xff;
            if (!IsSupported)
            {
                iRet = (UInt32)UleErrorCodes.ERROR_INVALID_OPERATION;
            }
            else {
                // Maps the caller's speed level to the device value: level 0 gives 10 and level 4
                // gives 50. Levels above 24 give more than 255, which does not fit the byte.
                Speed_Value = (byte)((SP_Org_value + 1) * 10);
                iCurrentMode = (byte)CurrentLedMode;
                ApacerNativeMethods.Apacer_DLL_function(1, iCurrentMode, Speed_Value, Color_R, Color_G, Color_B);
            }

            return iRet;
        }

        private UInt32 Check_Apacer_DDR()
        {
            UInt32 iRet = 0;
            try
            {
                // Selector 0 with all-zero arguments queries the DLL. Any exception, such as the
                // DLL failing to load, is reported as 0.
                iRet = ApacerNativeMethods.Apacer_DLL_function(0, 0, 0, 0, 0, 0);
            }
            catch (Exception)
            {
                return 0;
            }
            return iRet;
        }
    }
}
