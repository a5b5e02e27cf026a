/*
 * Drives memory-module lighting over SMBus through InvkSMBCtrl, using MCU_Rw on one bus or, when
 * the Skx flag is set, Skx_SMB_ByteRW on channels 0 and 1. The constructor first decides whether
 * every slot is populated, then validates the module list and fills the address lists that all
 * later writes loop over. TurnOff, SetColor, SetPattern and SetLedEffect return
 * ERROR_INVALID_OPERATION when that validation failed. The setters write color or brightness bytes
 * to each address and then go through csaApply, which writes the mode bytes, records
 * CurrentLedMode and starts a 22-second timer for Breath and Cycle. On each tick, Reset rewrites
 * register 0xA6 with the current mode value.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Linq;
using LedLib2.LED_V4;
using System.Drawing;

namespace LedLib2.RAMLed
{
    /// <summary>
    /// One instance covers the whole set of modules passed to the constructor, not a single module;
    /// the address lists built at construction decide which devices every later call writes to.
    /// </summary>
    public class CorsairRamLedObject
    {
        /// <summary>
        /// Status codes returned by the public methods; any other value comes straight from the
        /// last InvkSMBCtrl call that a method made.
        /// </summary>
        public const uint ERROR_INVALID_OPERATION = 4317;
        public const uint ERROR_SUCCESS = 0;

        /// <summary>
        /// Set once in the constructor from IsCorsairLedRamModule and never changed afterwards, so
        /// a failed check disables those four methods for the object's lifetime.
        /// </summary>
        public bool bCanControl { get; private set; }
        /// <summary>
        /// Updated only inside csaApply, and only when at least one address was written, so with
        /// empty address lists it stays at whatever it held before (Unknown after construction).
        /// </summary>
        public CorsairLedMode CurrentLedMode { get; private set; }
        /// <summary>
        /// Read by IsCorsairLedRamModule to pick between probing addresses and taking all eight, so
        /// the constructor must set it before calling that check.
        /// </summary>
        private bool bPlugFullDimm = true;
        /// <summary>
        /// Chooses the two-channel Skx_SMB_ByteRW path (lstSkxSlvAddr_C0 and _C1) over the
        /// single-list MCU_Rw path in every write method.
        /// </summary>
        private bool bSkxCpu;

        private byte[,] defColor = new byte[,]
        {
            {0xFF,0x00,0x00},//RED/0xFF0000
            {0xFF, 0x7F, 0x00},//ORANGE/0xFF7F00
            {0xFF, 0xFF, 0x00},//YELLOW/0xFFFF00
            {0x7F, 0xFF, 0x00},//Spring green//0x7FFF00

            {0x00, 0xFF, 0xFF},//CYAN/0x00FFFF
            {0x00, 0x00, 0xFF},//BLUE/0x0000FF
            {0x4B, 0x00, 0x82},//INDIGO/0x4B0082          
        };
        /// <summary>
        /// Shared scratch byte passed by ref to every write call; its contents after a call are not
        /// read anywhere in this class.
        /// </summary>
        private byte pNull = 0;

        /// <summary>
        /// Target addresses for the MCU_Rw path; replaced wholesale by the full eight-address list
        /// when every slot is populated, otherwise filled by probing.
        /// </summary>
        private List<byte> lstAvaAddr = new List<byte>();

        /// <summary>
        /// Target addresses on channel 0 and channel 1 for the Skx path, filled the same two ways
        /// as lstAvaAddr.
        /// </summary>
        private List<byte> lstSkxSlvAddr_C0 = new List<byte>();
        private List<byte> lstSkxSlvAddr_C1 = new List<byte>();
        private McuOnMB csMcuOnMb;
        private MBIdentify csMbId;
        /// <summary>
        /// Configured in the constructor but only started by csaApply; SetPattern and SetLedEffect
        /// stop it before reapplying a mode.
        /// </summary>
        private Timer csaRamLedSyncTimer = new Timer();

        /// <summary>
        /// The order matters: the populated-slot decision below must run before
        /// IsCorsairLedRamModule, which reads bPlugFullDimm to choose its addressing. The timer is
        /// wired last and left stopped.
        /// </summary>
        public CorsairRamLedObject(List<RamModuleInfo> lstRamInfos, McuOnMB mom, MBIdentify mb_id, bool bIsSkx= false)
        {
            bCanControl = false;
            bSkxCpu = bIsSkx;
            csMcuOnMb = mom;
            csMbId = mb_id;
            CurrentLedMode = CorsairLedMode.Unknown;
            // Skx systems and the A_X399 board need 8 modules to count as fully populated, every
            // other board 4; for example 6 modules on A_X399 clears the flag and forces address
            // probing.
            if (bIsSkx)
            {
                if (lstRamInfos.Count < 8)
                {
                    bPlugFullDimm = false;
                }
            }
            else
            {
                if (csMbId == MBIdentify.A_X399)
                {
                    if (lstRamInfos.Count < 8)
                    {
                        bPlugFullDimm = false;
                    }
                }
                else
                {
                    if (lstRamInfos.Count < 4)
                    {
                        bPlugFullDimm = false;
                    }
                }
            }

            // Also fills the address lists as a side effect; if the module check fails partway,
            // the lists may stay empty and bCanControl is false.
            bCanControl = IsCorsairLedRamModule(lstRamInfos);

            // System.Timers.Timer raises Elapsed on a thread-pool thread by default and AutoReset
            // defaults to true, so once started the handler repeats every 22000 ms (22 seconds)
            // until stopped.
            csaRamLedSyncTimer.Elapsed += new ElapsedEventHandler(csaRamLedSyncTimer_Tick);
            csaRamLedSyncTimer.Interval = 22000;
        }

        /// <summary>
        /// Returns ERROR_SUCCESS whenever the guard passes; the statuses from SetColor and
        /// SetPattern are discarded.
        /// </summary>
        public uint TurnOff()
        {
            uint result = ERROR_SUCCESS;
            if (!bCanControl)
            {
                LogFile.wrLog("[warr_415]: CorsairRamLedObject.TurnOff() - bCanControl is false.", true);
                return ERROR_INVALID_OPERATION;
            }

            // Writing zeros for R, G and B goes through SetColor, which also reapplies a mode;
            // SetPattern(0) then sets the final mode.
            SetColor(0x00, 0x00, 0x00);
            // Pattern 0 goes through SetPattern's RAM_LedMode mapping, so the resulting mode
            // depends on which RAM_LedMode member has value 0, falling back to Breath if none of
            // the three listed cases matches.
            SetPattern(0);
            return result;
        }
        /// <summary>
        /// R, G and B are cast to byte, so values outside 0..255 keep only their low 8 bits (for
        /// example 300 becomes 44). The returned status is that of the last register write, not
        /// csaApply's.
        /// </summary>
        public uint SetColor(int R, int G, int B)
        {
            uint result = ERROR_SUCCESS;
            if (!bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }

            LogFile.wrLog("[msg_636]: CorsairRamLedObject.SetColor() is call.", false);
            // Each address gets the same triple twice, R,G,B at 0xB0..0xB2 and again at
            // 0xB3..0xB5, followed by 0x01 at 0xA7; the Skx branch repeats this on channel 0 then
            // channel 1.
            if (bSkxCpu)
            {
                foreach (byte skAddr  in lstSkxSlvAddr_C0)
                {
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB0, (byte)R, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB1, (byte)G, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB2, (byte)B, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB3, (byte)R, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB4, (byte)G, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB5, (byte)B, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xA7, 0x01, ref pNull);
                }
                foreach (byte skAddr in lstSkxSlvAddr_C1)
                {
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB0, (byte)R, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB1, (byte)G, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB2, (byte)B, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB3, (byte)R, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB4, (byte)G, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB5, (byte)B, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xA7, 0x01, ref pNull);
                }
            }
            else
            {
                foreach (byte addr in lstAvaAddr)
                {
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB0, (byte)R, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB1, (byte)G, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB2, (byte)B, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB3, (byte)R, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB4, (byte)G, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB5, (byte)B, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xA7, 0x01, ref pNull, 0, 0);
                }
            }

            // After construction CurrentLedMode is Unknown, so the first SetColor applies Breath;
            // Cycle is also replaced by Breath, because Cycle's csaApply branch overwrites
            // 0xB0..0xC4 with its own fixed values and would hide the color just written.
            if (CurrentLedMode == CorsairLedMode.Cycle || CurrentLedMode == CorsairLedMode.Unknown)
            {
                csaApply(CorsairLedMode.Breath);
            }
            else
            {
                csaApply(CurrentLedMode);
            }            
            LogFile.wrLog("[msg_436]: CorsairRamLedObject.SetColor() done.", false);
            return result;
        }
        /// <summary>
        /// Maps the caller's RAM_LedMode value to a CorsairLedMode and applies it, returning
        /// csaApply's status, which is ERROR_INVALID_OPERATION for Unknown or the last write's
        /// status otherwise.
        /// </summary>
        public uint SetPattern(int iPattn)
        {
            uint result = ERROR_SUCCESS;
            int _mode = -1;

            if (!bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }

            LogFile.wrLog("[msg_124]: CorsairRamLedObject.SetPattern() is call.", false);

            // Stopping first means the timer is restarted by csaApply only for Breath or Cycle;
            // applying Static leaves it stopped.
            if (csaRamLedSyncTimer.Enabled)
            {
                csaRamLedSyncTimer.Stop();
            }


            switch ((RAM_LedMode)iPattn)
            {
                case RAM_LedMode.Still:
                    _mode = (int)CorsairLedMode.Static;
                    break;
                case RAM_LedMode.Breath:
                    _mode = (int)CorsairLedMode.Breath;
                    break;
                case RAM_LedMode.Cycle:
                    _mode = (int)CorsairLedMode.Cycle;
                    break;
                // Any value outside the three listed cases becomes Breath here, unlike
                // SetLedEffect, which falls back to Static.
                default:
                    _mode = (int)CorsairLedMode.Breath;
                    break;
            }

            result = csaApply((CorsairLedMode)_mode);
            LogFile.wrLog("[msg_437]: CorsairRamLedObject.SetPattern() done.", false);
            return result;

        }
        /// <summary>
        /// Has no bCanControl guard; it works only on the address lists, which may be empty. MCU
        /// types other than the two listed return ERROR_INVALID_OPERATION before any write.
        /// </summary>
        public uint SetBrightness(int briLevel)
        {
            uint result = ERROR_SUCCESS;

            switch (csMcuOnMb)
            {
                case McuOnMB.Mcu_IT7236:
                    // The IT7236 range is 0..3, written as 1..4 to 0xA9 with 0x04 at 0xAA; for
                    // example -2 is clamped to 0 and written as 1.
                    if (briLevel < 0){briLevel = 0;}
                    if (briLevel > 3){briLevel = 3;}
                    foreach (byte addr in lstAvaAddr)
                    {
                        result = InvkSMBCtrl.MCU_Rw(addr, 0xA9, (byte)(briLevel + 1), ref pNull, 0, 0);
                        result = InvkSMBCtrl.MCU_Rw(addr, 0xAA, (byte)0x04, ref pNull, 0, 0);
                    }
                    break;
                case McuOnMB.Mcu_IT8295:
                    // The IT8295 range is 0..9, written as 1..10 to 0xA9 with 0x0A at 0xAA; for
                    // example 12 is clamped to 9 and written as 10.
                    if (briLevel < 0) { briLevel = 0; }
                    if (briLevel > 9) { briLevel = 9; }

                    if (bSkxCpu)
                    {
                        foreach (byte skAddr in lstSkxSlvAddr_C0)
                        {
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xA9, (byte)(briLevel + 1), ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xAA, (byte)0x0A, ref pNull);
                        }
                        foreach (byte skAddr in lstSkxSlvAddr_C1)
                        {
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xA9, (byte)(briLevel + 1), ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xAA, (byte)0x0A, ref pNull);
                        }
                    }
                    else
                    {
                        foreach (byte addr in lstAvaAddr)
                        {
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xA9, (byte)(briLevel + 1), ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xAA, (byte)0x0A, ref pNull, 0, 0);
                        }
                    }
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            // Reapplies the current mode so the new level takes effect. Its status is discarded,
            // so an Unknown mode (nothing applied yet) still returns the last brightness write's
            // status.
            csaApply(CurrentLedMode);
            return result;
        }

        /// <summary>
        /// Writes color, brightness and mode in one call. _color is read as a packed ARGB int;
        /// brightness is clamped to 0..9 on both paths regardless of MCU type.
        /// </summary>
        public uint SetLedEffect(int _pattern, int _color, int brightness)
        {
            uint result = ERROR_SUCCESS;
            // Color.FromArgb(int) unpacks 0xAARRGGBB, so 0x00FF8000 gives R=0xFF, G=0x80, B=0x00;
            // the alpha byte is ignored by the writes below.
            Color initColor = Color.FromArgb(_color);
            int iPattern = 0;

            if (!bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }

            switch ((RAM_LedMode)_pattern)
            {
                case RAM_LedMode.Still:
                    iPattern = (int)CorsairLedMode.Static;
                    break;
                case RAM_LedMode.Breath:
                    iPattern = (int)CorsairLedMode.Breath;
                    break;
                case RAM_LedMode.Cycle:
                    iPattern = (int)CorsairLedMode.Cycle;
                    break;
                // Unrecognized patterns fall back to Static here, not Breath as in SetPattern.
                default:
                    iPattern = (int)CorsairLedMode.Static;
                    break;
            }

            // Stopped before writing so csaApply decides afresh whether the timer should run for
            // the new mode.
            if (csaRamLedSyncTimer.Enabled)
            {
                csaRamLedSyncTimer.Stop();
            }

            if (bSkxCpu)
            {
                foreach (byte skAddr in lstSkxSlvAddr_C0)
                {
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB0, initColor.R, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB1, initColor.G, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB2, initColor.B, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB3, initColor.R, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB4, initColor.G, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xB5, initColor.B, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xA7, 0x01, ref pNull);
                }
                foreach (byte skAddr in lstSkxSlvAddr_C1)
                {
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB0, initColor.R, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB1, initColor.G, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB2, initColor.B, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB3, initColor.R, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB4, initColor.G, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xB5, initColor.B, ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xA7, 0x01, ref pNull);
                }

                // Same clamp-and-offset as the IT8295 case in SetBrightness: 0..9 becomes 1..10 at
                // 0xA9, with 0x0A at 0xAA.
                if (brightness < 0) { brightness = 0; }
                if (brightness > 9) { brightness = 9; }
                foreach (byte skAddr in lstSkxSlvAddr_C0)
                {
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xA9, (byte)(brightness + 1), ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, skAddr, 0xAA, (byte)0x0A, ref pNull);
                }
                foreach (byte skAddr in lstSkxSlvAddr_C1)
                {
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xA9, (byte)(brightness + 1), ref pNull);
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, skAddr, 0xAA, (byte)0x0A, ref pNull);
                }
            }
            else
            {
                foreach (byte addr in lstAvaAddr)
                {
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB0, initColor.R, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB1, initColor.G, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB2, initColor.B, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB3, initColor.R, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB4, initColor.G, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xB5, initColor.B, ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xA7, 0x01, ref pNull, 0, 0);
                }

                if (brightness < 0) { brightness = 0; }
                if (brightness > 9) { brightness = 9; }
                foreach (byte addr in lstAvaAddr)
                {
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xA9, (byte)(brightness + 1), ref pNull, 0, 0);
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xAA, (byte)0x0A, ref pNull, 0, 0);
                }
            }

            // Unlike SetColor, the returned status here is csaApply's, so it reflects the mode
            // writes rather than the color writes.
            result = csaApply((CorsairLedMode)iPattern);

            return result;
        }

        /// <summary>
        /// Returns true only if the list is non-empty and every module passes the manufacturer and
        /// part-number checks. As a side effect it fills the address lists. Any exception, such as
        /// a null mManufacture or a part number shorter than 3 characters making Substring throw,
        /// makes it return false.
        /// </summary>
        private bool IsCorsairLedRamModule(List<RamModuleInfo> lstRam)
        {
            bool bCorsair = true;
            // Eight candidate addresses, 0xB0 to 0xBE in steps of 2; they are either probed or
            // taken as a whole list.
            List<byte> ramSlvAddrs = new List<byte> {0xB0, 0xB2, 0xB4, 0xB6, 0xB8, 0xBA, 0xBC, 0xBE };

            // An empty module list can't be validated, so control is refused outright.
            if (lstRam.Count< 1)
            {
                return false;
            }

            try
            {
                //Judge RAM Manufacture and PartNumber
                foreach (var ram in lstRam)
                {
                    // Compared lowercased and trimmed, so case and surrounding spaces don't
                    // matter; a single non-matching module rejects the whole set.
                    var temp = ram.mManufacture.ToLower().Trim();

                    if (temp != "corsair")
                    {
                        return false;
                    }
                    
                    // A null or empty part number rejects the set directly; a non-empty one
                    // shorter than 3 characters throws in Substring and is rejected through the
                    // catch.
                    if (String.IsNullOrEmpty(ram.mPartNumber))
                    {
                        return false;
                    }
                        
                    var pn = ram.mPartNumber.ToLower().Trim();
                    var temp2 = pn.Substring(0, 3);
                    if (temp2 != "cmr")
                    {
                        return false;
                    }
                }

                //Auto detect slave address, for bPlugFullDimm = false
                if (!bPlugFullDimm)
                {
                    // Each candidate is probed on both Skx channels by reading 0xA1 into buf; an
                    // address is kept on a channel only when the call returns 0, with no limit on
                    // how many are kept.
                    if (bSkxCpu)
                    {
                        foreach (byte addr in ramSlvAddrs)
                        {
                            uint eStatus = 0;
                            byte buf = 0xff;
                            eStatus = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xA1, 0x00, ref buf, 1);
                            if (eStatus == 0)
                            {
                                lstSkxSlvAddr_C0.Add(addr);
                            }
                        }
                        foreach (byte addr in ramSlvAddrs)
                        {
                            uint eStatus = 0;
                            byte buf = 0xff;
                            eStatus = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xA1, 0x00, ref buf, 1);
                            if (eStatus == 0)
                            {
                                lstSkxSlvAddr_C1.Add(addr);
                            }
                        }
                    }
                    else
                    {
                        // On this path probing stops once as many addresses have answered as there
                        // are modules; for example, with 2 modules where 0xB0 and 0xB4 answer,
                        // 0xB6 onward is never tried.
                        for (int i = 0; i < ramSlvAddrs.Count; i++)
                        {
                            if (lstAvaAddr.Count >= lstRam.Count)
                            {
                                break;
                            }

                            uint eStatus = 0;
                            byte addr = ramSlvAddrs[i];
                            byte buf = 0xff;
                            // A zero status marks the address as present; the byte read into buf
                            // is not used further.
                            eStatus = InvkSMBCtrl.MCU_Rw(addr, 0xA1, 0x00, ref buf, 1, 0);
                            if (eStatus == 0)
                            {
                                lstAvaAddr.Add(addr);
                            }
                        }
                    }
                }
                else
                {
                    // With every slot populated, no probing is done: all eight addresses are used,
                    // on both channels for Skx. This holds even when the board's threshold was 4
                    // modules.
                    if (bSkxCpu)
                    {
                        lstSkxSlvAddr_C0 = ramSlvAddrs.ToList<byte>();
                        lstSkxSlvAddr_C1 = ramSlvAddrs.ToList<byte>();
                    }
                    else
                    {
                        lstAvaAddr = ramSlvAddrs.ToList<byte>();
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions from the module checks and from the probe calls both end up here;
                // lists already partly filled are left as they are.
                bCorsair = false;
            }
            

            return bCorsair;
        }

        /// <summary>
        /// Applies a mode to every target address in two passes: first the mode-specific bytes,
        /// then the numeric mode value at 0xA6. It sets CurrentLedMode and starts the sync timer
        /// for Breath and Cycle. Unknown is refused before any write.
        /// </summary>
        private uint csaApply(CorsairLedMode m)
        {
            uint result = ERROR_SUCCESS;
            bool bSyncTimerEn = false;
            if (m == CorsairLedMode.Unknown)
            {
                return ERROR_INVALID_OPERATION;
            }

            // The enum's numeric value is what gets written to 0xA6 later, and again on each timer
            // tick through Reset.
            byte mode = (byte)m;
            if (bSkxCpu)
            {
                // CurrentLedMode and bSyncTimerEn are set inside the loops, so if both Skx lists
                // are empty neither changes and the timer is not started.
                foreach (byte addr in lstSkxSlvAddr_C0)
                {
                    switch (m)
                    {
                        // Static writes only 0x00 to 0xA4; it does not stop a running timer, and
                        // callers that need it stopped do that before calling.
                        case CorsairLedMode.Static:
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xA4, 0x00, ref pNull);
                            CurrentLedMode = CorsairLedMode.Static;
                            break;
                        case CorsairLedMode.Breath:
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xA4, 0x03, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xA5, 0x07, ref pNull);
                            CurrentLedMode = CorsairLedMode.Breath;
                            bSyncTimerEn = true;
                            break;
                        case CorsairLedMode.Cycle:
                            // Cycle overwrites 0xB0 through 0xC4 with a fixed sequence of byte
                            // values, which replaces any color a setter wrote there just before.
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xB0, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xB1, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xB2, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xB3, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xB4, 127, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xB5, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xB6, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xB7, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xB8, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xB9, 127, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xBA, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xBB, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xBC, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xBD, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xBE, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xBF, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xC0, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xC1, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xC2, 075, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xC3, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xC4, 130, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xA4, 0x04, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xA5, 0x04, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xA7, 0x07, ref pNull);
                            CurrentLedMode = CorsairLedMode.Cycle;
                            bSyncTimerEn = true;
                            break;
                        default:
                            break;
                    }                    
                }
                foreach (byte addr in lstSkxSlvAddr_C1)
                {
                    switch (m)
                    {
                        case CorsairLedMode.Static:
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xA4, 0x00, ref pNull);
                            CurrentLedMode = CorsairLedMode.Static;
                            break;
                        case CorsairLedMode.Breath:
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xA4, 0x03, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xA5, 0x07, ref pNull);
                            CurrentLedMode = CorsairLedMode.Breath;
                            bSyncTimerEn = true;
                            break;
                        case CorsairLedMode.Cycle:
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xB0, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xB1, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xB2, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xB3, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xB4, 127, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xB5, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xB6, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xB7, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xB8, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xB9, 127, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xBA, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xBB, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xBC, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xBD, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xBE, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xBF, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xC0, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xC1, 255, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xC2, 075, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xC3, 000, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xC4, 130, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xA4, 0x04, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xA5, 0x04, ref pNull);
                            result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xA7, 0x07, ref pNull);
                            CurrentLedMode = CorsairLedMode.Cycle;
                            bSyncTimerEn = true;
                            break;
                        default:
                            break;
                    }
                }
                // The 0xA6 mode-value writes run only after both channels have finished their
                // mode-specific writes.
                foreach (byte addr in lstSkxSlvAddr_C0)
                {
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xA6, mode, ref pNull);
                }
                foreach (byte addr in lstSkxSlvAddr_C1)
                {
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xA6, mode, ref pNull);
                }
                // On the Skx path the timer is started once after all channels are written; the
                // MCU_Rw path below starts it inside the per-address loop instead, with the same
                // net effect.
                if (bSyncTimerEn && !csaRamLedSyncTimer.Enabled)
                {
                    csaRamLedSyncTimer.Start();
                }                

            }
            else
            {
                // Same mode-specific sequence as the Skx path, but on the single lstAvaAddr list
                // with MCU_Rw.
                foreach (byte addr in lstAvaAddr)
                {
                    switch (m)
                    {
                        case CorsairLedMode.Static:
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xA4, 0x00, ref pNull, 0, 0);
                            CurrentLedMode = CorsairLedMode.Static;
                            break;
                        case CorsairLedMode.Breath:
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xA4, 0x03, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xA5, 0x07, ref pNull, 0, 0);
                            CurrentLedMode = CorsairLedMode.Breath;
                            if (!csaRamLedSyncTimer.Enabled)
                            {
                                csaRamLedSyncTimer.Start();
                            }
                            break;
                        case CorsairLedMode.Cycle:
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xB0, 255, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xB1, 000, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xB2, 000, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xB3, 255, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xB4, 127, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xB5, 000, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xB6, 255, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xB7, 255, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xB8, 000, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xB9, 127, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xBA, 255, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xBB, 000, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xBC, 000, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xBD, 255, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xBE, 255, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xBF, 000, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xC0, 000, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xC1, 255, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xC2, 075, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xC3, 000, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xC4, 130, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xA4, 0x04, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xA5, 0x04, ref pNull, 0, 0);
                            result = InvkSMBCtrl.MCU_Rw(addr, 0xA7, 0x07, ref pNull, 0, 0);
                            CurrentLedMode = CorsairLedMode.Cycle;
                            if (!csaRamLedSyncTimer.Enabled)
                            {
                                csaRamLedSyncTimer.Start();
                            }
                            break;
                        default:
                            break;
                    }
                }
                // As on the Skx path, 0xA6 gets the mode value even when the switch above wrote
                // nothing for it.
                foreach (byte addr in lstAvaAddr)
                {
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xA6, mode, ref pNull, 0, 0);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes only the mode value to 0xA6 on each address, without touching color, brightness
        /// or CurrentLedMode. Unknown is refused, so a tick before any mode was applied sends
        /// nothing.
        /// </summary>
        private uint Reset(CorsairLedMode m)
        {
            uint result = ERROR_SUCCESS;
            if (m == CorsairLedMode.Unknown)
            {
                return ERROR_INVALID_OPERATION;
            }

            byte mode = (byte)m;

            if (bSkxCpu)
            {
                foreach (byte addr in lstSkxSlvAddr_C0)
                {
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(0, addr, 0xA6, mode, ref pNull);
                }
                foreach (byte addr in lstSkxSlvAddr_C1)
                {
                    result = InvkSMBCtrl.Skx_SMB_ByteRW(1, addr, 0xA6, mode, ref pNull);
                }
            }
            else
            {
                foreach (byte addr in lstAvaAddr)
                {
                    result = InvkSMBCtrl.MCU_Rw(addr, 0xA6, mode, ref pNull, 0, 0);
                }
            }
            return result;
        }

        /// <summary>
        /// Handler for the sync timer's Elapsed event; it runs every 22 seconds while the timer is
        /// enabled, on a thread-pool thread, and Reset's status is discarded.
        /// </summary>
        private void csaRamLedSyncTimer_Tick(Object sender, EventArgs e)
        {
            Reset(CurrentLedMode);
        }

    }
}
