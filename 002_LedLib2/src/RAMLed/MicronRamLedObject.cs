/*
 * Detects whether every installed memory module carries one fixed manufacturer string and answers
 * an SMBus probe at one of four slot addresses, then drives the LEDs on the modules that answered.
 * The constructor sets the CPU flag and runs detection once. It stores the result in bCanControl
 * and the answering addresses in lstAvaAddr. Every public method returns ERROR_INVALID_OPERATION
 * while bCanControl is false. SetPattern and SetColor both end in MicronApply, which writes a
 * three-step command sequence to each stored address and records the mode in CurrentLedMode, so
 * SetColor can replay the last mode after changing colors.
 */
namespace LedLib2.RAMLed
{
    using LedLib2.LED_V4;

    public class MicronRamLedObject
    {
        #region Constant, Definition
        public const uint ERROR_INVALID_OPERATION = 4317;
        public const uint ERROR_SUCCESS = 0;
        #endregion

        #region Properties
        /// <summary>
        /// True only when detection in the constructor passed; TurnOff, SetColor and SetPattern
        /// check it before touching the bus.
        /// </summary>
        public bool bCanControl { get; private set; }
        /// <summary>
        /// Starts as Static and is overwritten by MicronApply after each write loop, even when the
        /// bus calls failed; SetColor reads it to re-send the mode.
        /// </summary>
        public MicronLedMode CurrentLedMode { get; private set; }
        #endregion


        #region Member variable
        private bool bPlugFullDimm = true;

        /// <summary>
        /// Passed by ref as the data buffer to every MCU_Rw write; nothing in this class reads it
        /// back.
        /// </summary>
        private byte pNull;
        /// <summary>
        /// SMBus addresses that answered the probe with an accepted value; filled only by
        /// IsMicronLedRamModule and walked by every write loop.
        /// </summary>
        private System.Collections.Generic.List<byte> lstAvaAddr = new System.Collections.Generic.List<byte>();

        private bool bSkxCpu1;
        #endregion Member variable

        public MicronRamLedObject(System.Collections.Generic.List<RamModuleInfo> lstRamInfos, bool bIsSkx = false)
        {
            bCanControl = false;
            // Must be set before detection runs below, because IsMicronLedRamModule picks its
            // probe routine from this flag.
            bSkxCpu1 = bIsSkx;

            CurrentLedMode = MicronLedMode.Static;

            // Fewer than 8 modules with the flag, or fewer than 4 without it, marks the set as not
            // fully populated.
            if (true == bIsSkx)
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

            // Detection appends to lstAvaAddr, so it is emptied first.
            lstAvaAddr.Clear();
            bCanControl = IsMicronLedRamModule(lstRamInfos);
        }

        public uint TurnOff()
        {
            uint ret = 0;
            if (false == this.bCanControl)
            {
                LogFile.wrLog("[warr_415]: MicronRamLedObject.TurnOff() - bCanControl is false.", true);
                return ERROR_INVALID_OPERATION;
            }

            // Sets pattern 1 and then writes black; the status codes of both calls are ignored, so
            // once bCanControl is true this method returns 0.
            SetPattern(1);
            
            SetColor(0, 0, 0);

            return ret;
        }

        /// <summary>
        /// For each address, sends R_cmd, a channel selector and then the value, once per channel,
        /// nine writes in all. Each int is cast to byte, so only the low 8 bits reach the module:
        /// 300 becomes 44 and -1 becomes 255. ret is overwritten by every write, so the result is
        /// the status of the last blue write, or 0 when no address is stored. MicronApply's status
        /// is not returned.
        /// </summary>
        public uint SetColor(int R, int G, int B)
        {
            uint ret = 0;
            if (false == bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }

            foreach (byte c in lstAvaAddr)
            {
                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                        (c,
                        (byte)Micron_LedMessage.R_cmd,
                        (byte)0x00,
                        ref pNull,
                        1,
                        0); ;

                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                        (c,
                        (byte)Micron_LedMessage.Ctrl_Red,
                        (byte)0x00,
                        ref pNull,
                        1,
                        0); ;

                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                        (c,
                        (byte)R,
                        (byte)0x00,
                        ref pNull,
                        1,
                        0);

                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                        (c,
                        (byte)Micron_LedMessage.R_cmd,
                        (byte)0x00,
                        ref pNull,
                        1,
                        0);

                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                        (c,
                        (byte)Micron_LedMessage.Ctrl_Green,
                        (byte)0x00,
                        ref pNull,
                        1,
                        0);

                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                    (c,
                    (byte)G,
                    (byte)0x00,
                    ref pNull,
                    1,
                    0);


                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                    (c,
                    (byte)Micron_LedMessage.R_cmd,
                    (byte)0x00,
                    ref pNull,
                    1,
                    0);

                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                    (c,
                    (byte)Micron_LedMessage.Ctrl_Blue,
                    (byte)0x00,
                    ref pNull,
                    1,
                    0);

                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                    (c,
                    (byte)B,
                    (byte)0x00,
                    ref pNull,
                    1,
                    0);
            }

            // Re-sends the current mode after the color writes; an Unknown mode is replaced with
            // Breah, which MicronApply then stores as the current mode.
            if (MicronLedMode.Unknown == this.CurrentLedMode)
            {
                MicronApply(MicronLedMode.Breah);
            }
            else
            {
                MicronApply(this.CurrentLedMode);
            }

            return ret;
        }

        /// <summary>
        /// Maps the RAM_LedMode value to a Micron_LedMessage command and passes that number to
        /// MicronApply cast to MicronLedMode. The command value therefore becomes CurrentLedMode,
        /// and the two enums must agree numerically for it to name a real mode.
        /// </summary>
        public uint SetPattern(int iPattn)
        {
            uint ret = 0;
            int p = -1;

            if (false == bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }

            switch ((RAM_LedMode)iPattn)
            {
                case RAM_LedMode.Still:
                    p = (int)Micron_LedMessage.Cmd_Still;
                    LogFile.wrLog("Set Micron module to Still mode", false);
                    break;
                case RAM_LedMode.Breath:
                    p = (int)Micron_LedMessage.Cmd_Breath;
                    LogFile.wrLog("Set Micron module to Breath mode", false);
                    break;
                case RAM_LedMode.Cycle:
                    p = (int)Micron_LedMessage.Cmd_Cycle;
                    LogFile.wrLog("Set Micron module to Cycle mode", false);
                    break;
                // Any other value, including out-of-range integers, falls back to the breath
                // command.
                default:
                    p = (int)Micron_LedMessage.Cmd_Breath;
                    LogFile.wrLog("Set Micron module to Still mode", false);
                    break;
            }

            ret = MicronApply((MicronLedMode)p);


            return ret;
        }
        



        /// <summary>
        /// Writes R_cmd, Ctrl_Mode and the mode byte to each stored address in that order,
        /// returning the status of the last write. With no stored address it returns
        /// ERROR_INVALID_OPERATION and leaves CurrentLedMode unchanged.
        /// </summary>
        private uint MicronApply(MicronLedMode m)
        {
            uint ret = 0;

            if (0 == lstAvaAddr.Count)
            {
                return ERROR_INVALID_OPERATION;
            }

            byte cMode = (byte)(int)m;
            foreach (byte c in lstAvaAddr)
            {

                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
            (c,
            (byte)Micron_LedMessage.R_cmd,
            0,
            ref pNull,
            1,
            0);

                ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                (c,
                (byte)Micron_LedMessage.Ctrl_Mode,
                0,
                ref pNull,
                1,
                0);


            ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                (c,
                cMode,
                0,
                ref pNull,
                1,
                0);

            }
            this.CurrentLedMode = m;
            return ret;
        }


        /// <summary>
        /// Returns false on an empty list, on any module whose lowercased, trimmed manufacturer
        /// differs from the expected string, or on any slot that answers with an unexpected byte. A
        /// slot whose read fails is skipped, so the method can return true with lstAvaAddr empty,
        /// and MicronApply then refuses every write. Addresses added before a rejecting slot stay
        /// in the list.
        /// </summary>
        private bool IsMicronLedRamModule(System.Collections.Generic.List<RamModuleInfo> lstRam)
        {
            bool bIsMicron = true;

            // The four slot addresses, probed in this order.
            System.Collections.Generic.List<byte> slot = new System.Collections.Generic.List<byte>() { 0x40, 0x42, 0x44, 0x46 };

            if (1 > lstRam.Count)
            {
                return false;
            }

            try
            {
                foreach (RamModuleInfo r in lstRam)
                {
                    string msg = r.mManufacture.ToLower().Trim();

                    if (msg != "crucial technology")
                    {
                        return false;
                    }
                }

                if (true == bSkxCpu1)
                {
                    foreach (byte slotAddress in slot)
                    {
                        uint ret = 0;
                        // Starts at 0xff, which is outside the accepted values, so a successful
                        // read must overwrite it to pass.
                        byte data = 0xff;

                        // This branch reads offset 0 through Skx_SMB_ByteRW with a leading
                        // argument of 1 and, unlike the other branch, logs nothing when the read
                        // fails.
                        ret = LedLib2.LED_V4.InvkSMBCtrl.Skx_SMB_ByteRW
                            (1,
                            slotAddress,
                            (byte)0,    //offset to MCU, always 0
                            0,
                            ref data,
                            1
                            );
                        if (0 == ret)
                        {
                            // 0x10 and 0x20 are the only accepted answers; any other answered
                            // value rejects the whole set.
                            if ((0x10 == data) || (0x20 == data))
                            {
                                lstAvaAddr.Add(slotAddress);
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    foreach (byte slotAddress in slot)
                    {
                        uint ret = 0;
                        byte data = 0xff;

                        ret = LedLib2.LED_V4.InvkSMBCtrl.MCU_Rw
                            (slotAddress,
                            (byte)0,    //offset to MCU, 0 ram type, 1 ram vendor count
                            (byte)0,
                            ref data,
                            1,
                            0
                            );
                        if (0 == ret)
                        {
                            if ((0x10 == data) || (0x20 == data))
                            {
                                lstAvaAddr.Add(slotAddress);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            LogFile.wrLog("[msg_161]: InvkSMBCtrl.MCU_Rw() return FALSE.", false);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Any exception, such as a null manufacturer string, makes detection fail.
                bIsMicron = false;
            }

            return bIsMicron;
        }
    }
}
