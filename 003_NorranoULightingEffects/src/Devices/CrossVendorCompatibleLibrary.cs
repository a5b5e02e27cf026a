/*
 * Detects one memory or disk lighting controller and then routes color, pattern, speed, brightness
 * and off requests to it. A detection call, RAM_LED_Object or Disk_LED_Object, must come first. It
 * clears the public status flags, tries device objects in a set order, and stores the winner in
 * Manufacturer, szManufacturer and Type. Each command method switches on Manufacturer and uses the
 * matching private vendor field, so that value has to belong to a successful probe. Across calls,
 * SetLEDEffect and SetBrightness keep mNewColor and brig_level, which some vendor paths later send
 * in place of the current arguments.
 */
using System;
using System.Collections.Generic;
using LedLib2;
using System.Drawing;
using Norrano.ULightingEffects.Devices.ENE;
using Norrano.ULightingEffects.Devices.Kingston;
using Norrano.ULightingEffects.Devices.Corsair;
using Norrano.ULightingEffects.Devices.Galax;
using Norrano.ULightingEffects.Devices.Ballistix;
using Norrano.ULightingEffects.Devices.UseIT8295;
using Norrano.ULightingEffects.Devices.Patriot;
using Norrano.ULightingEffects.Devices.Apacer;
using Norrano.ULightingEffects.Devices.Corsair.MemoryModule;


namespace Norrano.ULightingEffects.Devices
{
    /// <summary>
    /// Value record holding zone selectors, a mode, brightness bounds, two packed colors, four time
    /// bases and four control bytes. Without a layout attribute the struct gets the runtime's
    /// default sequential layout. Field order below is therefore the marshalled order, and moving a
    /// field would change that byte image.
    /// </summary>
    public struct PeripheralsUseIT8295_DataFormat
    {
        public UInt32 Zone_Sel0;
        public UInt32 Zone_Sel1;
        /// <summary>
        /// No argument feeds this field: the constructor sets 0, and a default-initialised struct
        /// holds 0 here as well.
        /// </summary>
        public Byte Reserve0;
        public Byte Mode_Sel;
        public Byte MaxBrightness;
        public Byte MinBrightness;
        public UInt32 dwColor0;
        public UInt32 dwColor1;
        public UInt16 wTime_base0;
        public UInt16 wTime_base1;
        public UInt16 wTime_base2;
        public UInt16 wTime_base3;
        public Byte CtrlVal0;
        public Byte CtrlVal1;
        public Byte CtrlOem0;
        public Byte CtrlOem1;

        /// <summary>
        /// Fifteen arguments fill sixteen fields. Each value lands unchanged in the field in the
        /// same position, and Reserve0 gets 0 between Zone_Sel1 and Mode_Sel.
        /// </summary>
        public PeripheralsUseIT8295_DataFormat(uint znSel0, uint znSel1, byte mode, byte maxBri, byte minBri, uint uColor0, uint uColor1, ushort wt0, ushort wt1, ushort wt2, ushort wt3, byte cv0, byte cv1, byte cOem0, byte cOem1)
        {
            this.Zone_Sel0 = znSel0;
            this.Zone_Sel1 = znSel1;
            this.Reserve0 = 0;
            this.Mode_Sel = mode;
            this.MaxBrightness = maxBri;
            this.MinBrightness = minBri;
            this.dwColor0 = uColor0;
            this.dwColor1 = uColor1;
            this.wTime_base0 = wt0;
            this.wTime_base1 = wt1;
            this.wTime_base2 = wt2;
            this.wTime_base3 = wt3;
            this.CtrlVal0 = cv0;
            this.CtrlVal1 = cv1;
            this.CtrlOem0 = cOem0;
            this.CtrlOem1 = cOem1;
        }
    }



    /// <summary>
    /// Mutable RGB triple kept as unchecked ints. Equality compares channels. ToBoolean and
    /// ToString read the raw channels, and every other IConvertible member converts the value
    /// produced by ConvertToUInt32 with alpha fixed at 255.
    /// </summary>
    class UleLedColor : IEquatable<UleLedColor>, IConvertible
    {
        /// <summary>
        /// Returns a fresh instance carrying the three channel values, the class's only state. The
        /// result is typed object, so a cast is needed.
        /// </summary>
        public object Clone()
        {
            return new UleLedColor { Red = this.Red, Green = this.Green, Blue = this.Blue };
        }

        /// <summary>
        /// True only if all three channels match; the first mismatch returns false at once. The
        /// argument is read without a null check, so callers must pass an instance.
        /// </summary>
        public bool Equals(UleLedColor other)
        {
            bool result = false;

            if (this.Red != other.Red) return result;
            if (this.Green != other.Green) return result;
            if (this.Blue != other.Blue) return result;

            result = true;
            return result;
        }

        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        /// <summary>
        /// All three channels at 0 gives false. Any nonzero channel gives true, negative values
        /// included.
        /// </summary>
        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            if (this.Red != 0 || this.Green != 0 || this.Blue != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The numeric conversions from here down all begin with the same packed number, whose top
        /// byte is 0xFF. Whether the target type accepts it depends on Convert's range rules for
        /// that type.
        /// </summary>
        byte IConvertible.ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            return Convert.ToChar(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            return Convert.ToDateTime(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            return Convert.ToDecimal(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            // Shows the raw channel numbers without alpha. For example, Red 0, Green 64, Blue 255
            // prints as (0, 64, 255).
            return string.Format("({0}, {1}, {2})", Red, Green, Blue);
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // Convert.ChangeType receives the packed ARGB number, not this object, and the
            // provider argument is not forwarded.
            return Convert.ChangeType(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue), conversionType);
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            // Hands back the packed number directly. Example: Red 16, Green 32, Blue 48 gives
            // 0xFF000000 | 0x100000 | 0x2000 | 0x30 = 0xFF102030.
            return this.ConvertToUInt32(255, this.Red, this.Green, this.Blue);
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(this.ConvertToUInt32(255, this.Red, this.Green, this.Blue));
        }

        // ===================================================================
        // # Private Function.
        // ===================================================================
        // # (private) Color converter function.

        #region "(private) Color converter function"

        private UInt32 ConvertToUInt32(int newAlpha, int newRed, int newGreen, int newBlue)
        {
            // Places alpha, red, green and blue at bits 24, 16, 8 and 0. A zero or negative
            // channel is left out rather than shifted, so -1 contributes nothing instead of
            // filling the upper bits. No mask is applied, so values over 255 overlap the byte
            // above; for example, green 256 lands in the red byte.
            uint colorValue = 0;
            if (newAlpha > 0)
            {
                // The shift happens in int, so 255 << 24 is negative. Casting to uint keeps the
                // bits as 0xFF000000.
                colorValue = (uint)(newAlpha << 24);
            } // Fi

            // A red of 0 and a red of -1 pack the same way, so the result cannot distinguish them.
            if (newRed > 0)
            {
                colorValue |= (uint)(newRed << 16);

            } // Fi

            if (newGreen > 0)
            {
                colorValue |= (uint)(newGreen << 8);
            } //Fi

            if (newBlue > 0)
            {
                colorValue |= (uint)newBlue;
            } // Fi

            return colorValue;
        }

        #endregion "(private) Color converter function"

        /// <summary>
        /// Starts as black: Red, Green and Blue all 0.
        /// </summary>
        public UleLedColor()
        {
            this.Red = 0;
            this.Green = 0;
            this.Blue = 0;
        }

        public int Red
        {
            get;
            set;
        }

        public int Green
        {
            get;
            set;
        }

        public int Blue
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Bundles a speed, an RGB color and a brightness. All constructors chain to the five-int one,
    /// so LedColor holds an instance after construction unless a caller later replaces it.
    /// </summary>
    class UleLedEffectConfig
    {
        /// <summary>
        /// Delegates with every value at 0: zero speed, black, zero brightness.
        /// </summary>
        public UleLedEffectConfig()
            : this(0, 0, 0, 0, 0)
        {

        }

        /// <summary>
        /// Takes only R, G and B from the System.Drawing.Color and discards alpha, so an opaque and
        /// a fully transparent color produce the same config.
        /// </summary>
        public UleLedEffectConfig(int newSpeed, Color newColor, int newBrightness)
            : this(newSpeed, (int)newColor.R, (int)newColor.G, (int)newColor.B, newBrightness)
        {
            // Nothing.
        }

        public UleLedEffectConfig(int newSpeed, int colorR, int colorG, int colorB, int newBrightness)
        {
            this.Speed = newSpeed;
            // A separate UleLedColor per config means editing one config's channels leaves the
            // others untouched.
            this.LedColor = new UleLedColor { Red = colorR, Green = colorG, Blue = colorB };
            this.Brightness = newBrightness;
        }

        public int Speed
        {
            get;
            set;
        }

        public UleLedColor LedColor
        {
            get;
            set;
        }

        public int Brightness
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds a single detected lighting device. Both detection methods rewrite the status
    /// properties and vendor fields. The command methods choose a field from Manufacturer, and for
    /// ENE also from Type, without probing hardware again. The effect, brightness and apply methods
    /// give back UELE_CV_UNSUPPORTED while IsSupported is false.
    /// </summary>
    public class PeripheralDeviceManagement
    {
        /// <summary>
        /// ENE memory-module object. ENE branches use it when Type is MemoryModule and use
        /// eneDiskObj for any other Type.
        /// </summary>
        private ENE.MemoryModule.EneMemoryDevice eneDeviceObj
        {
            get;
            set;
        }

        #region "Private Variable"

        //GDDR
        private Galax.MemoryModule.GalaxMemoryDevice galaxDeviceObj
        {   get; set;   }
        private Ballistix.MemoryModule.BallistixMemoryDevice ballistixDeviceObj
        {   get; set;   }
        /// <summary>
        /// Assigned on each RAM_LED_Object call that passes the manufacturer check, whether or not
        /// it reports support. Being non-null does not by itself mean an IT8295-family device won
        /// detection.
        /// </summary>
        private UseIT8295.MemoryModule.DDRUseIT8295 useIT8295DeviceObj
        {   get; set;   }

        //Storage device

        private ENE.DiskModule.EneDiskDevice eneDiskObj
        {
            get;
            set;
        }

        private Kingston.MemoryModule.KingstonMemoryDevice kingstonDeviceObj
        {
            get;
            set;
        }
        private Corsair.MemoryModule.CorsairMemoryDevice corsairDeviceObj
        {
            get;
            set;
        }
        private Corsair.MemoryModule.CorsairMemoryDeviceV2 corsairDeviceObjV2
        {
            get;
            set;
        }
        private Patriot.MemoryModule.PatriotMemoryDevice patriotDeviceObj
        {
            get;
            set;
        }
        private Apacer.MemoryModule.ApacerMemoryDevice apacerDeviceObj
        {
            get;
            set;
        }
        /// <summary>
        /// SPD text given to the IT8295 and ENE memory constructors. RAM_LED_Object refreshes it,
        /// and no command method reads it.
        /// </summary>
        private string spdXml
        {
            get;
            set;
        }

        /// <summary>
        /// Packed color remembered from the last SetLEDEffect call that had a real red value and a
        /// pattern other than Flash. It is 0 until then. SetLEDEffect sends it, instead of the
        /// call's color, on its ENE pattern-only path and its Galax path.
        /// </summary>
        private int mNewColor
        {
            get;
            set;
        }
        /// <summary>
        /// Cross-call brightness. It is 9 from the constructor, and each SetBrightness call that
        /// passes the support check overwrites it. It is read by the IT8295-family branches of
        /// SetLEDEffect and Software_Control and by the Galax branch of SetLEDEffect.
        /// </summary>
        private int brig_level
        {
            get;
            set;
        }
        /// <summary>
        /// An unchangeable value, after determine object exists. The caller only can get value.
        /// </summary>
        public bool IsSupported
        {
            get;
            private set;
        }

        /// <summary>
        /// Decides which vendor field each command method uses. Because the setter is public, an
        /// outside assignment must name a vendor whose field a successful probe filled; other
        /// vendors' fields can be null.
        /// </summary>
        public UleDeviceVendor Manufacturer
        {
            get;
            set;
        }

        /// <summary>
        /// Name text for the chosen device. The SPD path stores the module's manufacturer string
        /// exactly as read, while the other paths take the device object's Manufacturer.
        /// Disk_LED_Object does not assign it.
        /// </summary>
        public string szManufacturer
        {
            get;
            private set;
        }
        /// <summary>
        /// Every successful detection path sets this true except the IT8295 path, which returns
        /// while it is still false.
        /// </summary>
        public bool IsRealTimeControl
        {
            get;
            private set;
        }
        /// <summary>
        /// True only after the IT8295 probe succeeds in RAM_LED_Object. It is cleared at the start
        /// of each RAM_LED_Object call and left alone by Disk_LED_Object.
        /// </summary>
        public bool bCtrl_By_IT8295
        {
            get;
            private set;
        }
        /// <summary>
        /// Taken from the IT8295 object when that probe wins; false after any other RAM_LED_Object
        /// result.
        /// </summary>
        public bool bWrongVColorModule
        {
            get;
            private set;
        }
        /// <summary>
        /// Chooses memory or disk for the ENE branches. RAM_LED_Object sets MemoryModule on
        /// success, but the IT8295 path keeps the old value, and Disk_LED_Object copies the disk
        /// object's type.
        /// </summary>
        public UleDeviceTypes Type
        {
            get;
            set;
        }


        #endregion "Private Variable"

        #region "Private function"

        /// <summary>
        /// Gives true and passes the common name out through sMemVendor when all modules report the
        /// same Manufacture string; otherwise sMemVendor is set empty. With no modules the result
        /// is true and the name empty, which later maps to Unknown.
        /// </summary>
        private bool SameManufacturerName(List<UleRamModuleInformation> lstRam, ref string sMemVendor)
        {
            bool result = true;
            string sManufacture = String.Empty;
            // ---------------------------------------------------------------
            // # If at least one module manufacture name is different,
            // # return false.
            foreach (UleRamModuleInformation ramInfo in lstRam)
            {
                // While the reference is still empty, each module's name is taken as the new
                // reference, so leading empty names are passed over. For example, empty, Y, Y
                // gives true with Y, but Y followed by an empty name gives false.
                if (sManufacture == String.Empty)
                {
                    sManufacture = ramInfo.Manufacture;
                }
                else
                {
                    // The two-argument String.Compare is culture-aware and case-sensitive, so a
                    // difference only in letter case makes the names unequal.
                    if (String.Compare(sManufacture, ramInfo.Manufacture) != 0)
                    {
                        result = false;
                        break; // Exit loop.
                    }
                } // Fi
            }// End foreach.

            if (result)
            {
                sMemVendor = sManufacture;
            }
            else
            {
                sMemVendor = "";
            }

            return result;
        }

        /// <summary>
        /// Turns the shared SPD manufacturer name into a vendor value by exact comparison against
        /// fixed uppercase strings. Only the Corsair case looks at the module list, to tell the
        /// generations apart. Anything unmatched becomes Unknown, which makes RAM_LED_Object go
        /// directly to its probe chain.
        /// </summary>
        private void DetectMemoryManufacturer(string sMemVendor, List<UleRamModuleInformation> lstRamInfos, ref UleDeviceVendor memVendor)
        {
            // ---------------------------------------------------------------
            // # Map SPD vendor id to Device factory method id.
            string sVendorData = sMemVendor.ToUpper().Trim();
            // Case and surrounding whitespace are normalised first, so only the wording itself
            // must match; an extra word yields Unknown.
            if (sVendorData.CompareTo("CRUCIAL TECHNOLOGY") == 0) // Ballistix
            {
                memVendor = UleDeviceVendor.Ballistix;
            }
            else if (sVendorData.CompareTo("CORSAIR") == 0) // Corsair.
            {
                // The generation comes from part-number prefixes, because the SPD name is
                // identical for both.
                if (IsCorsairRamV2(lstRamInfos) == false)
                {
                    memVendor = UleDeviceVendor.Corsair;
                }
                else
                {
                    memVendor = UleDeviceVendor.CorsairV2;
                }

            }
            else if (sVendorData.CompareTo("GALAXY MICROSYSTEMS") == 0) // Galax g.Skill.
            {
                memVendor = UleDeviceVendor.Galax;
            }
            else if (sVendorData.CompareTo("HT MICRON") == 0) // Galax Hyper-X	090B   HT Micron
            {
                //--- Galax Hyper-X	090B   HT Micron
                memVendor = UleDeviceVendor.Galax;
            }
            else if (sVendorData.CompareTo("KINGSTON") == 0) // Kingston
            {
                memVendor = UleDeviceVendor.Kingston;
            }
            else if (sVendorData.CompareTo("PATRIOT MEMORY (PDP SYSTEMS)") == 0) // Patriot, Duke.
            {
                memVendor = UleDeviceVendor.Patriot;
            }
            else if (sVendorData.CompareTo("APACER TECHNOLOGY") == 0)
            {
                // Treated exactly like an unmatched name, so SetMemoryObject never builds the
                // Apacer object; only the probe chain can.
                memVendor = UleDeviceVendor.Unknown;
            }
            else
            {
                memVendor = UleDeviceVendor.Unknown;
            }
        }

        /// <summary>
        /// Creates the object for the given vendor and reports whether it is supported. Six vendors
        /// have cases; any other value, Unknown included, returns false and assigns no field. A
        /// created object stays in its field even when unsupported. Inputs differ by vendor:
        /// Ballistix takes nothing, Galax and Patriot only the module list, Corsair the MCU type
        /// and board id, and Kingston the MCU type and firmware version.
        /// </summary>
        private Boolean SetMemoryObject(UleDeviceVendor memVendor, List<UleRamModuleInformation> lstRamInfos, UleMcuTypes mom, UleMBIdentifyNumber mb_id, UInt32 uMcuOnMBFwVer, Boolean bIsSkx = false)
        {
            bool bRet = false;
            switch (memVendor)
            {
                case UleDeviceVendor.Ballistix:
                    ballistixDeviceObj = new Ballistix.MemoryModule.BallistixMemoryDevice();
                    if (ballistixDeviceObj.IsSupported == true)
                    {
                        bRet = true;
                    }
                    break;
                case UleDeviceVendor.Corsair:
                    corsairDeviceObj = new Corsair.MemoryModule.CorsairMemoryDevice(lstRamInfos, mom, mb_id, bIsSkx);
                    if (corsairDeviceObj.IsSupported == true)
                    {
                        bRet = true;
                    }
                    break;
                case UleDeviceVendor.CorsairV2:
                    corsairDeviceObjV2 = new Corsair.MemoryModule.CorsairMemoryDeviceV2(lstRamInfos, mom, mb_id, bIsSkx);
                    if (corsairDeviceObjV2.IsSupported == true)
                    {
                        bRet = true;
                    }
                    break;
                case UleDeviceVendor.Galax:
                    galaxDeviceObj = new Galax.MemoryModule.GalaxMemoryDevice(lstRamInfos);
                    if (galaxDeviceObj.IsSupported == true)
                    {
                        bRet = true;
                    }
                    break;
                case UleDeviceVendor.Kingston:
                    kingstonDeviceObj = new Kingston.MemoryModule.KingstonMemoryDevice(lstRamInfos, mom, uMcuOnMBFwVer, bIsSkx);
                    if (kingstonDeviceObj.IsSupported == true)
                    {
                        bRet = true;
                    }
                    break;
                case UleDeviceVendor.Patriot:
                    patriotDeviceObj = new Patriot.MemoryModule.PatriotMemoryDevice(lstRamInfos);
                    if (patriotDeviceObj.IsSupported == true)
                    {
                        bRet = true;
                    }
                    break;
            }
            return bRet;
        }

        /// <summary>
        /// Reads the first three letters of each lowercased, trimmed part number: cmr selects the
        /// first generation and cmw the second. Scanning stops at the first empty, short or
        /// unrecognised prefix, so the class of the last module read before that point decides.
        /// Examples: cmr then cmw gives true, cmw then an unknown prefix gives true, and no modules
        /// gives false.
        /// </summary>
        private bool IsCorsairRamV2(List<UleRamModuleInformation> lstRamInfos)
        {
            bool bResult = false;
            string sPartNumber;
            foreach (UleRamModuleInformation ramInfo in lstRamInfos)
            {
                // ---------------------------------------------------------------
                // # Corsair's memory module part number start character is not 
                // # unique.
                if (string.IsNullOrEmpty(ramInfo.PartNumber))
                {
                    // A missing part number stops the scan and keeps the result from earlier
                    // modules.
                    break;
                }

                sPartNumber = ramInfo.PartNumber.ToLower().Trim();
                if (sPartNumber.Length < 3)
                {
                    break;
                }

                // The preceding length test guarantees at least three characters for Substring.
                sPartNumber = sPartNumber.Substring(0, 3);
                if (sPartNumber == "cmr")
                {
                    bResult = false;
                }
                else if (sPartNumber == "cmw")
                {
                    bResult = true;
                }
                else
                {
                    break; // Exit loop.
                }

            } // End foreach

            return bResult;
        }


        #endregion "Private function"

        /// <summary>
        /// Until a detection method runs, the instance reports no support and an Unknown vendor.
        /// </summary>
        public PeripheralDeviceManagement()
        {
            this.IsSupported = false;
            szManufacturer = string.Empty;
            this.Manufacturer = UleDeviceVendor.Unknown;
            // Sets up the LogFile name used by the LogFile.wrLog calls in RAM_LED_Object and the
            // Seltevia methods.
            LogFile.IntialFileName();
            // Default brightness for the IT8295-family and Galax paths until SetBrightness is
            // called.
            brig_level = 9;
        }

        /// <summary>
        /// Tries the ENE disk device only. It resets IsSupported and IsRealTimeControl, but
        /// szManufacturer, bCtrl_By_IT8295 and bWrongVColorModule keep whatever an earlier
        /// RAM_LED_Object call stored.
        /// </summary>
        public void Disk_LED_Object(UleMcuTypes mon, UInt32 uMcuOnMBFwVer, UleMBIdentifyNumber mb_id, bool _bIsSkx = false)
        {
            IsSupported = false;
            IsRealTimeControl = false;
            //--- Check ENE
            this.eneDiskObj = new global::Norrano.ULightingEffects.Devices.ENE.DiskModule.EneDiskDevice();
            if (this.eneDiskObj.IsSupported)
            {
                IsSupported = true;
                IsRealTimeControl = true;
                Manufacturer = this.eneDiskObj.Vendor;
                // Copying the disk object's Type steers the ENE command branches to eneDiskObj
                // unless that Type is MemoryModule; SetLEDEffect2 also needs it to be SSDModuleM2.
                Type = this.eneDiskObj.Type;
            }
            else
            {
                // A failed probe leaves eneDiskObj null, and IsSupported is false, so the command
                // methods return before reaching it.
                this.eneDiskObj = null;
            }
            return;
        }

        /// <summary>
        /// Identifies the controller behind the memory modules in a fixed sequence. First it checks
        /// that all modules share one manufacturer name, then tries the IT8295 controller, then the
        /// vendor named in SPD, then a probe chain that ignores the name. The first success sets
        /// the status properties and ends the method. Total failure leaves IsSupported false and
        /// Manufacturer Unknown, except for the early mismatch exit, which keeps the old
        /// Manufacturer.
        /// </summary>
        public void RAM_LED_Object(string cur_path, string _spdXml, List<UleRamModuleInformation> lstRamInfos, UleMcuTypes mon, UInt32 uMcuOnMBFwVer, UleMBIdentifyNumber mb_id, Boolean _bIsSkx = false)
        {
            Boolean bSameProduct = false, bRet = false;
            string sMemVendor = string.Empty;
            UleDeviceVendor memVendor = UleDeviceVendor.Unknown;

            // Clearing these first means a return at any point below reports only what this call
            // found.
            IsSupported = false;
            bCtrl_By_IT8295 = false;
            IsRealTimeControl = false;
            bWrongVColorModule = false;
            spdXml = _spdXml;

            // When the modules disagree on manufacturer, the method logs and exits with nothing
            // constructed and IsSupported false.
            bSameProduct = SameManufacturerName(lstRamInfos, ref sMemVendor);
            if (!bSameProduct)
            {
                LogFile.wrLog("Peripheral.SameManufacturerName(), not all module are the same Manufacturer.", true);
                return;
            }

            //--- Check IT8295 is supported or not.
            useIT8295DeviceObj = new UseIT8295.MemoryModule.DDRUseIT8295(cur_path, spdXml, lstRamInfos, mon, uMcuOnMBFwVer, _bIsSkx);
            // The IT8295 check precedes every vendor-specific probe, so a supported IT8295
            // controller wins regardless of the SPD name.
            if (this.useIT8295DeviceObj.IsSupported)
            {
                IsSupported = true;
                bCtrl_By_IT8295 = true;
                Manufacturer = useIT8295DeviceObj.Vendor;
                szManufacturer = useIT8295DeviceObj.Manufacturer;
                bWrongVColorModule = useIT8295DeviceObj.bWrongVColorModule;

                // Returning here bypasses the final Type assignment, and IsRealTimeControl remains
                // false.
                return;
            }

            // memVendor stays Unknown unless the shared name from SameManufacturerName matches a
            // known entry.
            DetectMemoryManufacturer(sMemVendor, lstRamInfos, ref memVendor); // Determine vendor		
            // ---------------------------------------------------------------
            // # If vendor is not Apacer, detect device.
            if (memVendor != UleDeviceVendor.Unknown)
            {
                // An unsupported object for the matched vendor does not end detection. Execution
                // continues into the probe chain, which builds that vendor's object a second time.
                bRet = SetMemoryObject(memVendor, lstRamInfos, mon, mb_id, uMcuOnMBFwVer, _bIsSkx);
                if (bRet == true)
                {
                    IsSupported = bRet;
                    IsRealTimeControl = true;
                    this.Manufacturer = memVendor;
                    // Keeps the SPD string as read instead of the device object's Manufacturer
                    // value.
                    this.szManufacturer = sMemVendor;
                    Type = UleDeviceTypes.MemoryModule;
                    return;
                }
            }

            //--- Check ENE
            this.eneDeviceObj = new global::Norrano.ULightingEffects.Devices.ENE.MemoryModule.EneMemoryDevice(spdXml);
            // Chain order: ENE, Kingston, first and second Corsair generation, Galax, Ballistix,
            // Patriot, Apacer. Every probe that fails nulls its own field before the next object
            // is created.
            if (this.eneDeviceObj.IsSupported)
            {
                IsSupported = true;
                IsRealTimeControl = true;
                Manufacturer = this.eneDeviceObj.Vendor;
                szManufacturer = this.eneDeviceObj.Manufacturer;

            }
            else
            {
                // Nulling the failed ENE memory object matters because ENE dispatch selects by
                // Type, not by checking for null.
                this.eneDeviceObj = null;


                //--- Check Kingston
                this.kingstonDeviceObj = new global::Norrano.ULightingEffects.Devices.Kingston.MemoryModule.KingstonMemoryDevice(lstRamInfos, mon, uMcuOnMBFwVer, _bIsSkx);
                if (this.kingstonDeviceObj.IsSupported)
                {
                    IsSupported = true;
                    IsRealTimeControl = true;
                    Manufacturer = this.kingstonDeviceObj.Vendor;
                    szManufacturer = this.kingstonDeviceObj.Manufacturer;
                }
                else
                {
                    this.kingstonDeviceObj = null;

                    //--- Check Corsair V1.
                    this.corsairDeviceObj = new global::Norrano.ULightingEffects.Devices.Corsair.MemoryModule.CorsairMemoryDevice(lstRamInfos, mon, mb_id, _bIsSkx);
                    if (this.corsairDeviceObj.IsSupported)
                    {
                        IsSupported = true;
                        IsRealTimeControl = true;
                        Manufacturer = this.corsairDeviceObj.Vendor;
                        szManufacturer = this.corsairDeviceObj.Manufacturer;
                    }
                    else
                    {
                        this.corsairDeviceObj = null;

                        //--- Check Corsair V2.
                        this.corsairDeviceObjV2 = new global::Norrano.ULightingEffects.Devices.Corsair.MemoryModule.CorsairMemoryDeviceV2(lstRamInfos, mon, mb_id, _bIsSkx);
                        if (this.corsairDeviceObjV2.IsSupported)
                        {
                            IsSupported = true;
                            IsRealTimeControl = true;
                            Manufacturer = this.corsairDeviceObjV2.Vendor;
                            szManufacturer = this.corsairDeviceObjV2.Manufacturer;
                        }
                        else
                        {
                            this.corsairDeviceObjV2 = null;

                            //--- Check Galax.
                            this.galaxDeviceObj = new global::Norrano.ULightingEffects.Devices.Galax.MemoryModule.GalaxMemoryDevice(lstRamInfos);
                            if (this.galaxDeviceObj.IsSupported)
                            {
                                IsSupported = true;
                                IsRealTimeControl = true;
                                Manufacturer = this.galaxDeviceObj.Vendor;
                                szManufacturer = this.galaxDeviceObj.Manufacturer;
                            }
                            else
                            {
                                this.galaxDeviceObj = null;

                                //--- Check Ballistix.
                                this.ballistixDeviceObj = new global::Norrano.ULightingEffects.Devices.Ballistix.MemoryModule.BallistixMemoryDevice();
                                if (this.ballistixDeviceObj.IsSupported)
                                {
                                    IsSupported = true;
                                    IsRealTimeControl = true;
                                    Manufacturer = this.ballistixDeviceObj.Vendor;
                                    szManufacturer = this.ballistixDeviceObj.Manufacturer;
                                }
                                else
                                {
                                    this.ballistixDeviceObj = null;

                                    //--- Check Patriot.
                                    this.patriotDeviceObj = new global::Norrano.ULightingEffects.Devices.Patriot.MemoryModule.PatriotMemoryDevice(lstRamInfos);
                                    if (this.patriotDeviceObj.IsSupported)
                                    {
                                        IsSupported = true;
                                        IsRealTimeControl = true;
                                        Manufacturer = this.patriotDeviceObj.Vendor;
                                        szManufacturer = this.patriotDeviceObj.Manufacturer;
                                    }
                                    else
                                    {
                                        this.patriotDeviceObj = null;

                                        //--- Check Apacer.
                                        this.apacerDeviceObj = new global::Norrano.ULightingEffects.Devices.Apacer.MemoryModule.ApacerMemoryDevice(lstRamInfos, _bIsSkx);
                                        this.apacerDeviceObj.IsSupported = false;
                                        if (this.apacerDeviceObj.IsSupported)
                                        {
                                            IsSupported = true;
                                            IsRealTimeControl = true;
                                            Manufacturer = this.apacerDeviceObj.Vendor;
                                            szManufacturer = this.apacerDeviceObj.Manufacturer;
                                        }
                                        else
                                        {
                                            // Nothing in the chain succeeded, so the vendor and
                                            // name are cleared together with the status flags.
                                            IsSupported = false;
                                            IsRealTimeControl = false;
                                            Manufacturer = UleDeviceVendor.Unknown;
                                            szManufacturer = string.Empty;

                                        }//end if Do I exist (apacer)?
                                    }//end if is patriot?										
                                }//end if is ballistix
                            }//end if is galax?
                        }//end if is corsair v2?
                    }//end if is corsair v1 ?
                }//end if is kingston
            }

            // Every chain winner is a memory device, so one assignment here covers all of them.
            if (IsSupported)
            {
                Type = UleDeviceTypes.MemoryModule;
            }
            return;

        }//End 


        /// <summary>
        /// Sends a single color, pattern or speed change, given as separate channels. A value of -1
        /// means "not given". Each vendor has its own precedence among the given values and its own
        /// rule for what else is sent. Several branches drop the device's result and return 0.
        /// </summary>
        public UInt32 SetLEDEffect(int Red, int Green, int Blue, int Speed, int Pattern, bool bSync = false)
        {
            int iColor = 0;
            UInt32 iRet = 0x00;
            UleLightingEffectModes PatternMode = UleLightingEffectModes.Unknown;

            if (!this.IsSupported)
            {
                iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
                return iRet;
            }

            // Combines alpha 0xFF with unmasked RGB shifts. Example: 0, 128, 255 gives 0xFF0080FF.
            // A -1 channel sign-extends: Green -1 fills the top 24 bits, and Blue -1 makes the
            // whole value -1.
            iColor = unchecked((int)0xFF000000 | (Red << 16) | (Green << 8) | Blue);
            // Pattern is cast without validation, so -1 is cast as well and reaches vendors that
            // forward PatternMode unconditionally.
            PatternMode = (UleLightingEffectModes)Pattern;

            //--- raise when set pattern 
            if (Red != -1 && Pattern != (int)UleLightingEffectModes.Flash)
                mNewColor = iColor;


            // mNewColor was refreshed just above only when a red value was present and the pattern
            // is not Flash. The ENE and Galax branches below rely on that stored color.
            switch (Manufacturer)
            {
                // ------------------------------------------------
                // # Kingston
                // ------------------------------------------------
                case UleDeviceVendor.Kingston:

                    #region "Kingston"

                    // One setting is sent per call, chosen as color, else pattern, else speed,
                    // with -1 for the values Kingston's SetLedEffect should keep. Example: Red 0
                    // with Speed 2 changes only the color.
                    if (Red != -1)
                    {
                        //--- Set color
                        iRet = this.kingstonDeviceObj.SetLedEffect(UleLightingEffectModes.Unknown, iColor, -1, -1);
                    }
                    else if (Pattern != -1)
                    {
                        //--- Set Mode
                        iRet = this.kingstonDeviceObj.SetLedEffect(PatternMode, -1, -1, -1);
                    }
                    else if (Speed != -1)
                    {
                        //--- Set Speed
                        iRet = this.kingstonDeviceObj.SetLedEffect(UleLightingEffectModes.Unknown, -1, -1, Speed);
                    }

                    #endregion

                    break;
                // ------------------------------------------------
                // # Corsair
                // ------------------------------------------------
                case UleDeviceVendor.Corsair:

                    #region "Corsair"

                    // A given color wins over a pattern, and Speed is never forwarded. With Red
                    // and Pattern both -1, no call is made and 0 comes back.
                    if (Red != -1)
                    {
                        iRet = this.corsairDeviceObj.SetColor(Red, Green, Blue);
                    }
                    else if (Pattern != -1)
                    {
                        iRet = this.corsairDeviceObj.SetPattern(Pattern);
                    }
                    #endregion
                    break;

                // ------------------------------------------------
                // # CorsairV2
                // ------------------------------------------------
                case UleDeviceVendor.CorsairV2:

                    #region "CorsairV2"
                    //>> add flash mode into corsair ram.
                    switch (Pattern)
                    {

                        // Only these two patterns are forwarded as modes. Every other pattern, -1
                        // included, goes as Unknown with the packed color. Speed and brightness
                        // are 0, and the result is ignored, so this branch returns 0.
                        case (int)UleLightingEffectModes.Flash:
                        case (int)UleLightingEffectModes.Cycle:

                            corsairDeviceObjV2.SetLedEffect(PatternMode, iColor, 0, 0);
                            break;
                        default:
                            corsairDeviceObjV2.SetLedEffect(UleLightingEffectModes.Unknown, iColor, 0, 0);
                            break;
                    }

                    #endregion
                    break;
                // ------------------------------------------------
                // # Apacer
                // ------------------------------------------------
                case UleDeviceVendor.Apacer:

                    #region "Apacer"

                    // Precedence here is color, then speed, then pattern, which differs from the
                    // Kingston branch.
                    if (Red != -1)
                    {
                        iRet = this.apacerDeviceObj.SetColor(Red, Green, Blue);
                    }
                    else if (Speed != -1)
                    {
                        iRet = this.apacerDeviceObj.SetSpeed(Speed);
                    }
                    else if (Pattern != -1)
                    {
                        iRet = this.apacerDeviceObj.SetPattern(Pattern);
                    }
                    #endregion
                    break;
                // ------------------------------------------------
                // # UseIT8295
                // ------------------------------------------------
                case UleDeviceVendor.Use_IT8295:
                case UleDeviceVendor.Seltevia:
                case UleDeviceVendor.SelteviaV2:
                    #region "Seltevia"

                    // brig_level replaces a per-call brightness and is sent with bSync. The device
                    // result is ignored.
                    this.useIT8295DeviceObj.SetLedEffectEx(PatternMode, iColor, brig_level, Speed, bSync);

                    #endregion
                    break;
                // ------------------------------------------------
                // # Patriot
                // ------------------------------------------------
                case UleDeviceVendor.Patriot:

                    #region "Patriot"

                    // Brightness is fixed at 0, and mode, color and speed are forwarded even when
                    // they are -1.
                    this.patriotDeviceObj.SetLedEffect(PatternMode, iColor, 0, Speed);

                    #endregion
                    break;
                // ------------------------------------------------
                // # Ballistix
                // ------------------------------------------------
                case UleDeviceVendor.Ballistix:

                    #region "Ballistix"

                    // Each Ballistix effect call is followed by Set_To_DDR, as in SetLEDEffect2,
                    // TurnOffRamLed and Apply.
                    this.ballistixDeviceObj.SetLedEffect(PatternMode, iColor, 0, Speed);
                    this.ballistixDeviceObj.Set_To_DDR();
                    #endregion

                    break;
                // ------------------------------------------------
                // # ENE
                // ------------------------------------------------
                case UleDeviceVendor.ENE:

                    #region "ENE"

                    //--- raising change Color.
                    if (Pattern == -1 || Red != -1) // change color, and pattern when given.
                    {

                        // Taken when no pattern is given or a red value is present. Brightness is
                        // fixed at 50, and Type decides memory or disk.
                        if (Type == UleDeviceTypes.MemoryModule)
                        {
                            this.eneDeviceObj.SetLedEffect(PatternMode, iColor, 50, Speed);
                        }
                        else
                        {
                            this.eneDiskObj.SetLedEffect(PatternMode, iColor, 50, Speed);
                        }


                    }
                    //--- raising change Pattern.
                    else if (Red == -1)
                    {
                        // Only a pattern with no color reaches here, so the remembered mNewColor
                        // goes out with the new mode.
                        if (Type == UleDeviceTypes.MemoryModule)
                        {
                            this.eneDeviceObj.SetLedEffect(PatternMode, mNewColor, 50, Speed);
                        }
                        else
                        {
                            this.eneDiskObj.SetLedEffect(PatternMode, mNewColor, 50, Speed);
                        }

                    }
                    #endregion

                    break;

                // ------------------------------------------------
                // # Galax
                // ------------------------------------------------
                case UleDeviceVendor.Galax:

                    #region "Galax"

                    // Galax gets mNewColor, not iColor, so a Flash pattern or a Red -1 call
                    // repeats the last remembered color. Brightness is brig_level.
                    galaxDeviceObj.SetLedEffect(PatternMode, mNewColor, brig_level, Speed);


                    #endregion

                    break;
                default:
                    // Vendors with no case here, Micron for example, get UNSUPPORTED even though
                    // detection succeeded.
                    iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
                    break;
            }//End switch

            return iRet;
        }//End 

        /// <summary>
        /// SetLEDEffect2()
        /// </summary>
        /// <param name="Pattern"></param>
        /// <param name="iColor"></param>
        /// <param name="Speed"></param>
        /// <param name="Brightness"></param>
        /// <param name="bSync"></param>
        /// <returns></returns>
        public UInt32 SetLEDEffect2(int Pattern, int iColor,
                                    int Speed, int Brightness,
                                    Boolean bSync = false, Boolean bApplyNow = true)
        {
            // The caller passes an already packed color and an explicit brightness, and every
            // vendor receives mode, color, brightness, speed in that order. There is no -1
            // handling, and this method neither reads nor writes mNewColor or brig_level.
            uint iRet = 0x00;

            UleLightingEffectModes pattenMode;
            if (this.IsSupported == false)
            {
                iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
                return iRet;
            }


            pattenMode = (UleLightingEffectModes)Pattern;
            switch (Manufacturer)
            {
                case UleDeviceVendor.Kingston:
                    iRet = kingstonDeviceObj.SetLedEffect(pattenMode, iColor, Brightness, Speed);
                    break;
                case UleDeviceVendor.Corsair:
                    iRet = corsairDeviceObj.SetLedEffect(pattenMode, iColor, Brightness, Speed);
                    break;
                case UleDeviceVendor.CorsairV2:
                    iRet = corsairDeviceObjV2.SetLedEffect(pattenMode, iColor, Brightness, Speed);
                    break;
                case UleDeviceVendor.Use_IT8295:
                case UleDeviceVendor.Seltevia:
                case UleDeviceVendor.SelteviaV2:
                    // Only the IT8295 family gets bSync and bApplyNow; the other vendors never
                    // receive them.
                    iRet = useIT8295DeviceObj.SetLedEffectEx(pattenMode, iColor, Brightness, Speed, bSync, bApplyNow);
                    break;
                case UleDeviceVendor.ENE:

                    // MemoryModule and SSDModuleM2 are the only Types served. Any other Type sends
                    // nothing and returns 0, and ENE results are discarded.
                    if (Type == UleDeviceTypes.MemoryModule)
                    {
                        eneDeviceObj.SetLedEffect(pattenMode, iColor, Brightness, Speed);
                    }
                    else if (Type == UleDeviceTypes.SSDModuleM2)
                    {
                        eneDiskObj.SetLedEffect(pattenMode, iColor, Brightness, Speed);
                    }



                    break;
                case UleDeviceVendor.Patriot:
                    patriotDeviceObj.SetLedEffect(pattenMode, iColor, Brightness, Speed);
                    break;
                case UleDeviceVendor.Galax:
                    galaxDeviceObj.SetLedEffect(pattenMode, iColor, Brightness, Speed);
                    break;
                case UleDeviceVendor.Ballistix:

                    ballistixDeviceObj.SetLedEffect(pattenMode, iColor, Brightness, Speed);
                    ballistixDeviceObj.Set_To_DDR();
                    break;
                // Nothing is sent for this vendor, and 0 is returned.
                case UleDeviceVendor.Apacer:
                    break;
                default:
                    iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
                    break;
            }

            return iRet;
        }//End


        /// <summary>
        /// Pushes a packed color directly to the device. Several vendors get fixed values: the
        /// IT8295 family uses brig_level and ignores Speed and Brightness, ENE and Patriot send
        /// brightness 0, Galax sends speed 3, and the first Corsair generation sends speed 0.
        /// </summary>
        public UInt32 Software_Control(int Pattern, int iColor, int Speed, int Brightness, Boolean bApplyNow = true)
        {
            uint iRet = 0x00;
            // Created before the support check and read only by the Ballistix branch.
            // Color.FromArgb splits the int into ARGB bytes, so 0xFF0080FF becomes alpha 255, red
            // 0, green 128, blue 255.
            Color cc = Color.FromArgb(iColor);
            UleLightingEffectModes pattenMode;

            if (this.IsSupported == false)
            {
                iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
                return iRet;
            }

            pattenMode = (UleLightingEffectModes)Pattern;
            switch (Manufacturer)
            {
                case UleDeviceVendor.Use_IT8295:
                case UleDeviceVendor.Seltevia:
                case UleDeviceVendor.SelteviaV2:
                    // This three-argument overload takes brig_level, so Speed and Brightness make
                    // no difference for the IT8295 family.
                    iRet = useIT8295DeviceObj.SetLedEffectEx(pattenMode, iColor, brig_level);
                    break;
                case UleDeviceVendor.ENE:

                    if (Type == UleDeviceTypes.MemoryModule)
                    {
                        // ENE gets brightness 0 and its result is returned. As in TurnOffRamLed,
                        // any Type except MemoryModule selects the disk object.
                        iRet = eneDeviceObj.SetLedEffect(pattenMode, iColor, 0, Speed);
                    }
                    else
                    {
                        iRet = eneDiskObj.SetLedEffect(pattenMode, iColor, 0, Speed);
                    }


                    break;
                case UleDeviceVendor.Galax:
                    // Galax speed is hard-set to 3 and the Speed argument is ignored.
                    iRet = galaxDeviceObj.SetLedEffect(pattenMode, iColor, Brightness, 3);
                    break;
                case UleDeviceVendor.Kingston:
                    iRet = kingstonDeviceObj.SetLedEffect(pattenMode, iColor, Brightness, Speed);
                    break;

                // Only the Color derived from iColor reaches Ballistix, through PollingLedEffect.
                // Pattern, speed and brightness are not used, and no Set_To_DDR call follows here.
                case UleDeviceVendor.Ballistix:

                    //--- Immediately execute
                    ballistixDeviceObj.PollingLedEffect(cc);
                    break;
                case UleDeviceVendor.Corsair:
                    // The first Corsair generation is sent speed 0, while the second generation
                    // below receives the caller's Speed.
                    iRet = corsairDeviceObj.SetLedEffect(pattenMode, iColor, Brightness, 0);
                    break;
                case UleDeviceVendor.CorsairV2:
                    iRet = corsairDeviceObjV2.SetLedEffect(pattenMode, iColor, Brightness, Speed);
                    break;
                case UleDeviceVendor.Patriot:
                    // The Patriot return value is ignored, so the method reports 0.
                    patriotDeviceObj.SetLedEffect(pattenMode, iColor, 0, Speed);
                    break;
                case UleDeviceVendor.Apacer:

                    break;
                default:
                    iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
                    break;
            }

            return iRet;
        }//End 



        /// <summary>
        /// Calls DarkOff for whichever vendor is selected. If detection found nothing, the method
        /// does nothing, and it reports no result either way.
        /// </summary>
        public void TurnOffRamLed()
        {
            if (this.IsSupported == false)
            {
                return;
            }

            switch (Manufacturer)
            {
                case UleDeviceVendor.Kingston:
                    kingstonDeviceObj.DarkOff();
                    break;
                case UleDeviceVendor.Corsair:
                    corsairDeviceObj.DarkOff();
                    break;
                case UleDeviceVendor.CorsairV2:
                    corsairDeviceObjV2.DarkOff();
                    break;
                case UleDeviceVendor.Apacer:
                    apacerDeviceObj.DarkOff();
                    break;
                case UleDeviceVendor.Use_IT8295:
                case UleDeviceVendor.Seltevia:
                case UleDeviceVendor.SelteviaV2:
                    useIT8295DeviceObj.DarkOff();
                    break;
                case UleDeviceVendor.ENE:

                    // The disk object is used for every Type other than MemoryModule.
                    if (Type == UleDeviceTypes.MemoryModule)
                    {
                        eneDeviceObj.DarkOff();
                    }
                    else
                    {
                        eneDiskObj.DarkOff();
                    }


                    break;
                case UleDeviceVendor.Patriot:
                    patriotDeviceObj.DarkOff();
                    break;
                case UleDeviceVendor.Ballistix:

                    // DarkOff is paired with Set_To_DDR here as well, matching the Ballistix
                    // effect paths.
                    ballistixDeviceObj.DarkOff();
                    ballistixDeviceObj.Set_To_DDR();
                    break;
                // Micron and unlisted vendors make no device call.
                case UleDeviceVendor.Micron:
                    break;
                case UleDeviceVendor.Galax:
                    galaxDeviceObj.DarkOff();
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Only Kingston, the first Corsair generation and the IT8295 family have a brightness
        /// path. Kingston's result is returned; the Corsair and IT8295 results are ignored and 0 is
        /// returned.
        /// </summary>
        public UInt32 SetBrightness(int Level)
        {
            UInt32 iRet = 0x00;
            if (this.IsSupported == false)
            {
                iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
                return iRet;
            }

            // Saved before dispatch, so the level sticks even for vendors rejected below. Example:
            // SetBrightness(7) with Galax selected returns UNSUPPORTED, but Galax receives 7 on
            // the next SetLEDEffect.
            brig_level = Level;

            switch (Manufacturer)
            {
                case UleDeviceVendor.Kingston:
                    // Unknown mode with -1 color and speed follows the same not-given convention
                    // SetLEDEffect uses for single Kingston settings.
                    iRet = kingstonDeviceObj.SetLedEffect(UleLightingEffectModes.Unknown, -1, Level, -1);
                    break;
                case UleDeviceVendor.Corsair:
                    corsairDeviceObj.SetBrightness(Level);
                    break;
                case UleDeviceVendor.Use_IT8295:
                case UleDeviceVendor.Seltevia:
                case UleDeviceVendor.SelteviaV2:
                    useIT8295DeviceObj.SetBrightness(Level);
                    break;
                default:
                    // ENE, Galax, Patriot and the other unlisted vendors return UNSUPPORTED, yet
                    // brig_level is already updated.
                    iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
                    break;
            }//End switch

            return iRet;
        }// End function

        /// <summary>
        /// To apply value before do other operations.
        /// </summary>
        /// <returns></returns>
        public UInt32 Apply()
        {
            // For the IT8295 family this calls the object's Apply, and for Ballistix it calls
            // Set_To_DDR. Other vendors get no device call and 0, and no device result is
            // propagated.
            UInt32 iRet = 0x00;
            if (this.IsSupported == false)
            {
                iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
                return iRet;
            }

            if (Manufacturer == UleDeviceVendor.Use_IT8295 || Manufacturer == UleDeviceVendor.Seltevia || Manufacturer == UleDeviceVendor.SelteviaV2)
            {
                if (useIT8295DeviceObj != null)
                {
                    useIT8295DeviceObj.Apply();
                }
            }

            if (Manufacturer == UleDeviceVendor.Ballistix)
            {
                ballistixDeviceObj.Set_To_DDR();
            }


            return iRet;
        }


        /// <summary>
        /// Set one dimm LED can light when Seltevia DDR2 support each dimm individual function.
        /// </summary>
        /// <param name="dimm"></param>
        /// <returns></returns>
        public UInt32 SetOneDimmLight4Seltevia2(int dimm)
        {
            // Works only on SelteviaV2. IsSupported is not checked, only that the IT8295 object
            // exists.
            UInt32 iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;

            // RAM_LED_Object creates the IT8295 object on every call that passes the manufacturer
            // check, so requiring SelteviaV2 is what restricts this method to that device.
            if (Manufacturer != UleDeviceVendor.SelteviaV2 || useIT8295DeviceObj == null)
            {
                LogFile.wrLog("It's not Seltevia DDR 2 or IT8295Device obj isn't initial.", true);
                return iRet;
            }

            // Only the four UleSelteviaDDR2 values are accepted. Anything else is logged and returns
            // UNSUPPORTED.
            if (dimm != (int)UleSelteviaDDR2.DIMM_OFF
                && dimm != (int)UleSelteviaDDR2.DIMM1_2
                && dimm != (int)UleSelteviaDDR2.DIMM1_4
                && dimm != (int)UleSelteviaDDR2.DIMM1_8)
            {
                LogFile.wrLog("Set Seltevia DDR 2 paramater is wrong.", true);
                return iRet;
            }

            // Any nonzero device code is logged and returned as is; zero passes through as
            // success.
            iRet = useIT8295DeviceObj.SetOneDimmLight4Seltevia2(dimm);
            if (iRet != 0)
            {
                LogFile.wrLog("Set one dimm light for Seltevia DDR 2 is FAILED.", true);
                return iRet;
            }

            return iRet;
        }


        /// <summary>
        /// When Seltevia DDR2 calling SetOneDimmLight4Aroug2(), have to call this function to reset flag 
        /// at last. Otherwise, right LED direction wouldn't change or light.
        /// </summary>
        public void ResetOneDimeController()
        {
            // This checks only for null, not Manufacturer, so the reset reaches any IT8295 object
            // RAM_LED_Object created, even when a different vendor was chosen.
            if (useIT8295DeviceObj != null)
            {
                useIT8295DeviceObj.ResetOneDimeController();
            }

        }



        /// <summary>
        /// Set each DDR dimms ordering.
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public UInt32 SetDimmOrder4Seltevia2(List<UInt32> order)
        {
            // Uses the same guard as SetOneDimmLight4Seltevia2: SelteviaV2 must be selected and
            // the IT8295 object must exist, otherwise the call logs and returns UNSUPPORTED.
            UInt32 iRet = UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
            if (Manufacturer != UleDeviceVendor.SelteviaV2 || useIT8295DeviceObj == null)
            {
                LogFile.wrLog("It's not Seltevia DDR 2 or IT8295Device obj isn't initial.", true);
                return iRet;
            }

            // Only an empty list is refused here; individual entries are left to the device
            // object.
            if (order.Count <= 0)
            {
                LogFile.wrLog("Set Seltevia DDR 2 paramater is wrong.", true);
                return iRet;
            }

            // The list is forwarded as given and the device code is returned, with a log entry
            // when that code is nonzero.
            iRet = useIT8295DeviceObj.SetDimmOrder4Seltevia2(order);
            if (iRet != 0)
            {
                LogFile.wrLog("Set dimm order for Seltevia DDR 2 is FAILED.", true);
                return iRet;
            }

            return iRet;
        }

    }//End class
}
