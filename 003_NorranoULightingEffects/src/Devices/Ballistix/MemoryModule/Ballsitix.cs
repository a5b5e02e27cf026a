/*
 * Controls LED memory modules through the MODAPI Leds.Ddr4EneGen2 API, using
 * Motherboard.Instance.Modules as the module list. The work happens in two stages. SetLedEffect
 * and DarkOff only record the wanted pattern mode, colour and pattern byte through
 * SetPattern_Color. Set_To_DDR later pushes that recorded state to the modules. PollingLedEffect
 * is a separate path that switches the modules to manual mode and writes a colour directly on
 * every call. OrgMode, shared by both paths, remembers the pattern mode last sent, so
 * SetPatternMode goes out again only when the mode changes. Hardware errors are logged, not
 * returned.
 */
using System;
using System.Collections.Generic;
using MODAPI;
using System.Drawing;
using LedLib2;

namespace Norrano.ULightingEffects.Devices.Ballistix.MemoryModule
{
    /// <summary>
    /// Pattern bytes used by the class. SetPattern_Color writes the same numbers into
    /// CurrentLedMode, and Set_To_DDR matches on them in its speed switch, so the three places must
    /// stay in step.
    /// </summary>
    internal enum BallistixLedMode
    {
        OFF = 0,
        Still = 0xC7,
        Breath = 0x67,
        Flash = 0xB7,
        Auto = 0x10,
        Default = 0x90,
        Unspecified = 0xFF
    }

    public class BallistixMemoryDevice : IUleDevice
    {
        private List<Module> selectedModules { get; set; }
        private Leds.PatternMode Mode { get; set; }
        public bool IsSupported { get; set; }
        public UleDeviceVendor Vendor { get; set; }
        public UleDeviceTypes Type { get; set; }
        public string Manufacturer { get; set; }
        /// <summary>
        /// Set once PollingLedEffect has sent the still user pattern. SetPattern_Color clears it so
        /// that the next poll sends the pattern again.
        /// </summary>
        private bool IsPollingFlag { get; set; }
        private Leds.PatternMode OrgMode { get; set; }
        private byte CurrentLedMode { get; set; }
        private System.Drawing.Color Set_Color { get; set; }
        /// <summary>
        /// Stays -1 until the first Set_To_DDR call, which makes that first call send
        /// SetPatternMode whatever OrgMode holds.
        /// </summary>
        private int Ini_Mode { get; set; }

        public BallistixMemoryDevice()
        {
            Ini_Mode = -1;
            IsPollingFlag = false;
            IsSupported = false;
            selectedModules = new List<Module>();
            Mode = Leds.PatternMode.Standard;
            try
            {
                // Support needs at least one module, and every module must report HasLeds. A
                // single module without LEDs turns support off for all of them.
                if (Motherboard.Instance.Modules.Count > 0)
                {
                    IsSupported = true;
                    selectedModules = Motherboard.Instance.Modules;
                    foreach (Module m in selectedModules)
                    {
                        if (!m.HasLeds)
                        {
                            IsSupported = false;
                            break;
                        }
                    }
                }
                else
                {
                    IsSupported = false;
                }
            }
            catch (Exception e)
            {
                IsSupported = false;
                // A failure while reading the modules is logged and leaves the device unsupported.
                LogFile.wrLog("Ballistix get exception:" + e.Message, true);
            }
            // When unsupported, Vendor, Type and Manufacturer keep their default values.
            if (IsSupported)
            {
                Vendor = UleDeviceVendor.Ballistix;
                Type = UleDeviceTypes.MemoryModule;
                Manufacturer = "Ballistix DDR";
            }
        }

        /// <summary>
        /// Records the effect and colour only; nothing reaches the modules until Set_To_DDR runs.
        /// </summary>
        public UInt32 SetLedEffect(UleLightingEffectModes effectMode, Int32 newColor, Int32 newBrightness, Int32 newSpeed)
        {
            BallistixLedMode iPattern = BallistixLedMode.Unspecified;
            Int32 R_value = 0;
            Int32 G_value = 0;
            Int32 B_value = 0;
            if (!IsSupported)
            {
                return (UInt32)UleErrorCodes.ERROR_INVALID_OPERATION;
            }
            iPattern = ConvertToBallistix_LedMode(effectMode);
            // -1 (no colour given) keeps the colour set before
            if (newColor == -1) newColor = Set_Color.ToArgb();
            // Splits 0xRRGGBB: for example, 0x00FF8000 gives R=255, G=128, B=0. The masks drop the
            // alpha byte and keep each part in 0–255, as Color.FromArgb requires. If no colour was
            // ever stored, Set_Color is the default Color, whose ToArgb is 0, so the result is
            // black.
            R_value = (newColor >> 16) & 0x00ff;
            G_value = (newColor >> 8) & 0x0000ff;
            B_value = (newColor) & 0x000000ff;
            return SetPattern_Color(iPattern, R_value, G_value, B_value);
        }

        public void Reset()
        {
        }

        public UInt32 DarkOff()
        {
            // Stores manual mode with black and pattern byte 0. Like SetLedEffect, it only updates
            // state.
            return SetPattern_Color(BallistixLedMode.OFF, 0, 0, 0);
        }

        public void Set_To_DDR()
        {
            try
            {
                // The first call always sends the pattern mode. Later calls send it only when Mode
                // differs from the mode last sent, and PollingLedEffect may also have changed that
                // mode.
                if (Ini_Mode == (-1))
                { 
                    Ini_Mode = 1;
                    OrgMode = Mode;
                    Leds.Ddr4EneGen2.SetPatternMode(selectedModules, Mode);
                }
                else if (OrgMode != Mode)
                {
                    OrgMode = Mode;
                    Leds.Ddr4EneGen2.SetPatternMode(selectedModules, Mode);
                }

                // Manual mode writes the stored colour before the user pattern byte. Standard mode
                // uses the built-in pattern picked by CurrentLedMode and sends no colour.
                if (Mode == Leds.PatternMode.Manual)
                {
                    Leds.Ddr4EneGen2.SetColor(selectedModules, 0xFF, Set_Color);
                    Leds.Ddr4EneGen2.SetUserPattern(selectedModules, 0xFF, CurrentLedMode);
                }
                else
                    Leds.Ddr4EneGen2.SetStandardPattern(selectedModules, CurrentLedMode, null, null, null);

                // Breath, flash, default and auto patterns get a speed or timing call after the
                // pattern is set. Still (0xC7) and off (0) match no case, so they get none.
                switch (CurrentLedMode)
                {
                    case 0x67:
                        Leds.Ddr4EneGen2.SetSpeed(selectedModules, 0xFF, 0x02, true);
                        break;
                    case 0xB7:
                        Leds.Ddr4EneGen2.SetTiming(selectedModules, 0xFF, 600, 600);
                        break;
                    case 0x90:
                        Leds.Ddr4EneGen2.SetSpeed(selectedModules, 0xFF, 0x10, true);
                        break;
                    case 0x10:
                        Leds.Ddr4EneGen2.SetSpeed(selectedModules, 0xFF, 0x10, true);
                        break;
                }

            }
            catch (Exception e)
            {
                LogFile.wrLog("Ballisitix.Set_To_DDR - Error:" + e.Message, true);
            }
        }

        /// <summary>
        /// Live colour path: the colour is written on every call. The still user pattern (0xC7) is
        /// sent only on the first call after SetPattern_Color, which IsPollingFlag tracks.
        /// </summary>
        public void PollingLedEffect(System.Drawing.Color _c)
        {
            if (!IsSupported)
                return;
            try
            {
                // Setting OrgMode here lets a later Set_To_DDR treat manual mode as already sent
                // and skip SetPatternMode when its Mode is also manual.
                if (OrgMode != Leds.PatternMode.Manual)
                {
                    OrgMode = Leds.PatternMode.Manual;
                    Leds.Ddr4EneGen2.SetPatternMode(selectedModules, OrgMode);
                }
                Leds.Ddr4EneGen2.SetColor(selectedModules, 0xFF, _c);
                if (!IsPollingFlag)
                {
                    Leds.Ddr4EneGen2.SetUserPattern(selectedModules, 0xFF, (byte)(0xC7));
                    IsPollingFlag = true;
                }

            }
            catch (Exception e)
            {
                LogFile.wrLog("Ballisitix.PollingLedEffect - Error:" + e.Message, true);
            }
            return;
        }

        private BallistixLedMode ConvertToBallistix_LedMode(UleLightingEffectModes iPattern)
        {
            // Only Off, Still, Breath, Flash and Cycle have a module pattern. Every other effect,
            // including DFlash and Rainbow, falls back to Still.
            switch (iPattern)
            {
                case UleLightingEffectModes.Off:
                    return BallistixLedMode.OFF;
                case UleLightingEffectModes.Still:
                    return BallistixLedMode.Still;
                case UleLightingEffectModes.Breath:
                    return BallistixLedMode.Breath;
                case UleLightingEffectModes.Flash:
                    return BallistixLedMode.Flash;
                case UleLightingEffectModes.Cycle:
                    return BallistixLedMode.Auto;
                default:
                    return BallistixLedMode.Still;
            }
        }

        private UInt32 SetPattern_Color(BallistixLedMode iPattn, Int32 R, Int32 G, Int32 B)
        {
            UInt32 iRet = (UInt32)UleErrorCodes.ERROR_SUCCESS;
            if (!IsSupported)
            {
                iRet = (UInt32)UleErrorCodes.ERROR_INVALID_OPERATION;
                return iRet;
            }
            // Clearing the flag makes the next PollingLedEffect resend its user pattern, because
            // the stored pattern may now differ.
            IsPollingFlag = false;
            // Manual patterns keep the caller's colour. Auto and Default store black, because
            // Set_To_DDR sends no colour in standard mode. A value that matches no case leaves all
            // state as it was.
            switch (iPattn)
            {
                case BallistixLedMode.OFF:
                    Mode = Leds.PatternMode.Manual;
                    Set_Color = Color.FromArgb(0, 0, 0);
                    CurrentLedMode = (byte)0x00;
                    break;
                case BallistixLedMode.Still:
                    Mode = Leds.PatternMode.Manual;
                    Set_Color = Color.FromArgb(R, G, B);
                    CurrentLedMode = (byte)0xc7;
                    break;
                case BallistixLedMode.Breath:
                    Mode = Leds.PatternMode.Manual;
                    Set_Color = Color.FromArgb(R, G, B);
                    CurrentLedMode = (byte)0x67;
                    break;
                case BallistixLedMode.Flash:
                    Mode = Leds.PatternMode.Manual;
                    Set_Color = Color.FromArgb(R, G, B);
                    CurrentLedMode = (byte)0xb7;
                    break;
                case BallistixLedMode.Auto:
                    Mode = Leds.PatternMode.Standard;
                    Set_Color = Color.FromArgb(0, 0, 0);
                    CurrentLedMode = (byte)0x10;
                    break;
                case BallistixLedMode.Default:
                    Mode = Leds.PatternMode.Standard;
                    Set_Color = Color.FromArgb(0, 0, 0);
                    CurrentLedMode = (byte)0x90;
                    break;
                default:
                    break;

            }
            return iRet;
        }
    }
}
