/*
 * Tests whether a division index lies in the index block of a detected peripheral: each StartIdx
 * field holds the block's first index, or -1 when that device is absent, and a match means start
 * <= index < start + width. The keyboard test also writes the matched model into
 * gb_led_periphs.KeyboardType, which GetAorKeyboardType later reads to reduce it to a K7 or K9
 * family, so that result reflects whichever keyboard test last matched. Small private helper types
 * sit alongside, with public carrier types for scan events and per-device division data.
 */
using System;
using System.Security.Principal;
using Norrano.Engine;
using Norrano.Engine.EasyTune;
using Norrano.Engine.EnvironmentControl;
using LedUsbDongle;
using LedLib2.IT8297;
using LedLib2.condition;
using Norrano.ULightingEffects.Devices;

namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Only the first keyboard start index that is not -1 is considered, because the branches
        /// form an else-if chain; each block is 132 divisions wide. Example: with
        /// AOR_K_XK700_104K_StartIdx at 40, index 171 matches (below 172) and 172 does not. On a
        /// match KeyboardType is set as a side effect; on no match it is left unchanged and false
        /// is returned.
        /// </summary>
        private bool IsSelteviaKBDivs(int iDivs)
        {
            bool bRst = false;

            if (AOR_K_XK700_104K_StartIdx != -1) //XK700
            {
                // The upper bound is exclusive, so the block covers start through start + 131.
                if (iDivs >= AOR_K_XK700_104K_StartIdx && iDivs < (AOR_K_XK700_104K_StartIdx + 132))
                {
                    bRst = true;
                    gb_led_periphs.KeyboardType = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_XK700_104K;
                }
            }
            else if (AOR_K_XK700_105K_StartIdx != -1) //XK700
            {
                if (iDivs >= AOR_K_XK700_105K_StartIdx && iDivs < (AOR_K_XK700_105K_StartIdx + 132))
                {
                    bRst = true;
                    gb_led_periphs.KeyboardType = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_XK700_105K;
                }
            }
            else if (AOR_K_XK700_106K_StartIdx != -1) //XK700
            {
                if (iDivs >= AOR_K_XK700_106K_StartIdx && iDivs < (AOR_K_XK700_106K_StartIdx + 132))
                {
                    bRst = true;
                    gb_led_periphs.KeyboardType = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_XK700_106K;
                }
            }
            else if (AOR_K_XK700_109K_StartIdx != -1) //XK700
            {
                if (iDivs >= AOR_K_XK700_109K_StartIdx && iDivs < (AOR_K_XK700_109K_StartIdx + 132))
                {
                    bRst = true;
                    gb_led_periphs.KeyboardType = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_XK700_109K;
                }
            }
            else if (AOR_K_K7_104K_StartIdx != -1) //K7
            {
                if (iDivs >= AOR_K_K7_104K_StartIdx && iDivs < (AOR_K_K7_104K_StartIdx + 132))
                {
                    bRst = true;
                    gb_led_periphs.KeyboardType = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_104K;
                }
            }
            else if (AOR_K_K7_105K_StartIdx != -1) //K7
            {
                if (iDivs >= AOR_K_K7_105K_StartIdx && iDivs < (AOR_K_K7_105K_StartIdx + 132))
                {
                    bRst = true;
                    gb_led_periphs.KeyboardType = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_105K;
                }
            }
            else if (AOR_K_K7_106K_StartIdx != -1) //K7
            {
                if (iDivs >= AOR_K_K7_106K_StartIdx && iDivs < (AOR_K_K7_106K_StartIdx + 132))
                {
                    bRst = true;
                    gb_led_periphs.KeyboardType = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_106K;
                }
            }
            else if (AOR_K_K7_109K_StartIdx != -1) //K7
            {
                if (iDivs >= AOR_K_K7_109K_StartIdx && iDivs < (AOR_K_K7_109K_StartIdx + 132))
                {
                    bRst = true;
                    gb_led_periphs.KeyboardType = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_109K;
                }
            }
            else if (AOR_K_K9_104K_StartIdx != -1) //K9
            {
                if (iDivs >= AOR_K_K9_104K_StartIdx && iDivs < (AOR_K_K9_104K_StartIdx + 132))
                {
                    bRst = true;
                    gb_led_periphs.KeyboardType = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K9_104K;
                }
            }
            else if (AOR_K_K9_105K_StartIdx != -1) //K9
            {
                if (iDivs >= AOR_K_K9_105K_StartIdx && iDivs < (AOR_K_K9_105K_StartIdx + 132))
                {
                    bRst = true;
                    gb_led_periphs.KeyboardType = GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K9_105K;
                }
            }

            return bRst;

        }

        /// <summary>
        /// The ATC800 block spans 9 divisions; with start 10, indices 10 through 18 return true and
        /// 19 returns false.
        /// </summary>
        private bool IsSelteviaATC800Divs(int iDivs)
        {
            if (AOR_X_ATC800_StartIdx != -1)
            {
                if (iDivs >= AOR_X_ATC800_StartIdx && iDivs < (AOR_X_ATC800_StartIdx + 9))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The AIO block spans 8 divisions, so a start of 10 covers indices 10 through 17.
        /// </summary>
        private bool IsSelteviaAIODivs(int iDivs)
        {
            if (AOR_X_AIO_StartIdx != -1)
            {
                if (iDivs >= AOR_X_AIO_StartIdx && iDivs < (AOR_X_AIO_StartIdx + 8))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same 8-wide test as the AIO check, made against AOR_X_208TIXEB_StartIdx.
        /// </summary>
        private bool IsSeltevia208TIXEBDivs(int iDivs)
        {
            if (AOR_X_208TIXEB_StartIdx != -1)
            {
                if (iDivs >= AOR_X_208TIXEB_StartIdx && iDivs < (AOR_X_208TIXEB_StartIdx + 8))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the model last stored by IsSelteviaKBDivs to a family: the four K7 layouts give
        /// Keyboard_SELTEVIA_K7, the K9 104K and 105K layouts give Keyboard_SELTEVIA_K9, and the
        /// XK700 models, any other value, or a null gb_led_periphs give ExtLedDev.None.
        /// </summary>
        private ExtLedDev GetAorKeyboardType()
        {
            ExtLedDev kbType = ExtLedDev.None;

            if (gb_led_periphs != null)
            {
                if (gb_led_periphs.KeyboardType == GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_104K
                    || gb_led_periphs.KeyboardType == GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_105K
                    || gb_led_periphs.KeyboardType == GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_106K
                    || gb_led_periphs.KeyboardType == GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_109K)
                {
                    kbType = ExtLedDev.Keyboard_SELTEVIA_K7;
                }
                else if (gb_led_periphs.KeyboardType == GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K9_104K
                        || gb_led_periphs.KeyboardType == GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K9_105K)
                {
                    kbType = ExtLedDev.Keyboard_SELTEVIA_K9;
                }
            }

            return kbType;
        }

        /// <summary>
        /// Pairs an event type string with the time it was created.
        /// </summary>
        private struct EVT_LOG_DATA
        {
            public string sType;
            public DateTime tCreated;

            public EVT_LOG_DATA(string _type, DateTime _dt)
            {
                sType = _type;
                tCreated = _dt;
            }
        }

        /// <summary>
        /// Numeric mode codes 0 through 6, with 0xff reserved as Unknown.
        /// </summary>
        private enum EneLedMode
        {
            OFF = 0,
            Still = 1,
            Breath = 2,
            Flash = 3,
            Auto = 4,
            Wave = 5,
            DoubleFlash = 6,
            Unknown = 0xff
        }

        /// <summary>
        /// Unknown_Type is the first member, so it is the default value of an unset RGB_STRIP.
        /// </summary>
        private enum RGB_STRIP
        {
            Unknown_Type,
            N_GPP_D_0_1_2,
            IO_GP_20_21_22
        }
    }

    /// <summary>
    /// Event data for a peripheral scan, holding a single settable flag, bScanDone.
    /// </summary>
    public class ScanPeripheralEventArgs : EventArgs
    {
        public bool bScanDone { get; set; }
    }

    //-- For supporting device information --//
    public struct ExtLedDevInfo
    {
        public int DivsNum;
        /// <summary>
        /// Set to -1 by the three-argument constructor; only the four-argument constructor takes a
        /// caller-supplied value.
        /// </summary>
        public int randomDivis;
        public ExtLedDev extLDev;
        public ExtLedDevCategory extLDevCate;

        public ExtLedDevInfo(int Divis, ExtLedDev eLdev, ExtLedDevCategory DevCat)
        {
            this.DivsNum = Divis;
            this.randomDivis = -1;
            this.extLDev = eLdev;
            this.extLDevCate = DevCat;
        }

        public ExtLedDevInfo(int Divis, int randDivis, ExtLedDev eLdev, ExtLedDevCategory DevCat)
        {
            this.DivsNum = Divis;
            this.randomDivis = randDivis;
            this.extLDev = eLdev;
            this.extLDevCate = DevCat;
        }
    }
}
