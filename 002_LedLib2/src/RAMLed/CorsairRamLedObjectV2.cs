/*
 * Drives the LEDs on memory modules through SMBus writes to each module's controller. At
 * construction the reported modules are checked against a manufacturer string and a part-number
 * prefix. Eight bus addresses are then probed, and the ones that answer are kept in DDR_ADDR,
 * which every later write loop walks. SetLedEffect maps a requested mode to the effect record held
 * in Set_Effect_Seting and streams it to each address through either the Skx_SMB_ByteRW or the
 * MCU_Rw helpers, then sends a command byte to register 0x82 on each address. For animated modes
 * it also arms a timer that periodically writes register 0xC0 on every address, and each new
 * SetLedEffect call stops that timer before sending anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LedLib2.LED_V4;
using System.Drawing;
using System.Threading;

namespace LedLib2.RAMLed
{
    public class CorsairRamLedObjectV2
    {
        /// <summary>
        /// Status codes returned by SetLedEffect: 0 is success, and 0x10DD is returned when the
        /// modules did not pass detection.
        /// </summary>
        public const UInt32 ERROR_SUCCESS = 0;
        public const UInt32 ERROR_INVALID_OPERATION = 0x10DD;

        /// <summary>
        /// Mode reported through CurrentLedMode. For the modes SetLedEffect selects, the numeric
        /// value equals the Effect_ID byte it writes (1, 3, 8 and 16). Unknown stands until the
        /// first SetLedEffect call.
        /// </summary>
        public enum CorsairLedMode2
        {
            Unknown = -1,
            Color_Shift = 0,
            Color_Pulse = 1,
            Spiral_RainBow = 2,
            Rainbow_Wave = 3,
            Color_Wave = 4,
            Visor = 5,
            Rain = 6,
            Marquee = 7,
            Rainbow = 8,
            Sequential = 9,
            Static = 16
        }

        /// <summary>
        /// SMBus addresses of the modules that answered detection, taken from the even values 0xB0
        /// to 0xBE. Every write loop walks this list in order, so an empty list turns all of them
        /// into no-ops.
        /// </summary>
        public List<byte> DDR_ADDR = new List<byte>();
        /// <summary>
        /// True only when detection passed. SetLedEffect checks it after its writes, not before.
        /// </summary>
        public bool bCanControl { get; private set; }
        public CorsairLedMode2 CurrentLedMode { get; private set; }
        /// <summary>
        /// When true, the loops use the Skx_SMB_ByteRW helpers and choose controller 0 or 1 from
        /// the address, instead of calling MCU_Rw.
        /// </summary>
        bool bSkxCpu = false;

        McuOnMB csMcuOnMb = McuOnMB.DDR4_AFTER;
        MBIdentify csMbId = MBIdentify.UNKONWN_RIPLEY;

        /// <summary>
        /// Periodic timer whose callback is Sync_Timer. It is created stopped and is armed only by
        /// SetLedEffect for the animated modes.
        /// </summary>
        System.Threading.Timer Sync_timer;
        /// <summary>
        /// Order matters here: the effect record must exist before any SetLedEffect call, and
        /// detection fills DDR_ADDR before the timer can ever tick. An empty module list gives
        /// bCanControl false without touching the bus.
        /// </summary>
        public CorsairRamLedObjectV2(List<RamModuleInfo> lstRamInfos, McuOnMB mom, MBIdentify mb_id, bool bIsSkx = false)
        {
            bCanControl = false;
            bSkxCpu = bIsSkx;
            csMcuOnMb = mom;
            csMbId = mb_id;
            CurrentLedMode = CorsairLedMode2.Unknown;
            Set_Effect_Seting = new Cosair_DDR_Effect();
            bCanControl = IsCorsairLedRamModule_V2(lstRamInfos);
            // The one-argument Timer constructor leaves both due time and period infinite, so no
            // tick happens until Change is called.
            Sync_timer = new System.Threading.Timer(Sync_Timer);
        }
        /// <summary>
        /// Timer callback, run on a thread-pool thread. It writes value 0 to register 0xC0 on each
        /// detected address, the same bytes that Set_Sync_Mcu and Set_Sync_Mcu_SKY send. On SKX,
        /// addresses 0xB0 to 0xB6 go to controller 0 and 0xB8 to 0xBE go to controller 1.
        /// </summary>
        private void Sync_Timer(object Sender)
        {
            byte ret_val = 0;
            foreach (byte ba in DDR_ADDR)
            {
                if (bSkxCpu)
                {
                    if (ba < 0xB8)
                        InvkSMBCtrl.Skx_SMB_ByteRW(0, ba, 0xC0, 0x00, ref ret_val);
                    else
                        InvkSMBCtrl.Skx_SMB_ByteRW(1, ba, 0xC0, 0x00, ref ret_val);
                }
                else
                {
                    InvkSMBCtrl.MCU_Rw(ba, 0xC0, 0x00, ref ret_val, 0);
                }
            }
        }
        /// <summary>
        /// Writes value 1 to register 0x23 on every detected address through Set_Reset_Mcu, pausing
        /// 150 ms after each one. Three modules therefore take about 450 ms.
        /// </summary>
        public void Reset()
        {
            foreach (byte ba in DDR_ADDR)
            {
                Set_Reset_Mcu(ba);
                Thread.Sleep(150);
            }
        }
        /// <summary>
        /// Turns a RAM_LedMode value into an effect record and sends it to every module. It returns
        /// ERROR_SUCCESS, or ERROR_INVALID_OPERATION when detection failed. Because that check
        /// comes after the switch, the record, CurrentLedMode and the timer are updated in either
        /// case.
        /// </summary>
        public UInt32 SetLedEffect(int _pattern, int _color, int brightness, int speed)
        {
            UInt32 ret_code = 0;
            // A due time of -1 (Timeout.Infinite) stops further sync ticks before the new effect
            // bytes go out; the period is irrelevant while the timer is stopped.
            Sync_timer.Change(-1, 8192);
            // Color.FromArgb(int) splits a 32-bit ARGB value. For example, 0x00FF8000 gives R=255,
            // G=128, B=0; alpha is not used here.
            Color c = Color.FromArgb(_color);

            // A value of -1 keeps the previous colours: Set_Effect_Seting persists between calls,
            // so R1 to B2 from the last call stay in place. When a colour is given, both colour
            // slots receive the same colour.
            if (_color != -1)
            {
                Set_Effect_Seting.R1 = c.R;
                Set_Effect_Seting.G1 = c.G;
                Set_Effect_Seting.B1 = c.B;

                Set_Effect_Seting.R2 = c.R;
                Set_Effect_Seting.G2 = c.G;
                Set_Effect_Seting.B2 = c.B;
            }


            // Each case sets Effect_ID, Direction, Color_Type and Speed. Any value without a case,
            // including an int outside the enum, falls to the static default.
            switch ((RAM_LedMode)_pattern)
            {
                // Breath becomes effect 1 with Color_Type 1 and Speed 2, and CurrentLedMode
                // becomes Color_Pulse, whose value is also 1.
                case RAM_LedMode.Breath:
                    CurrentLedMode = CorsairLedMode2.Color_Pulse;
                    Set_Effect_Seting.Effect_ID = 1;
                    Set_Effect_Seting.Direction = 0;
                    Set_Effect_Seting.Color_Type = 1;
                    Set_Effect_Seting.Speed = 2;

                    SetPattern(Set_Effect_Seting);
                    // Starts the sync ticks 150 ms after the effect is sent, then repeats every
                    // 8192 ms for as long as this mode stays set.
                    Sync_timer.Change(150, 8192);


                    break;
                // Cycle writes effect 8 with direction 1, Color_Type 0 and Speed 1. The Rainbow
                // case below differs only in using Effect_ID 3.
                case RAM_LedMode.Cycle:
                    CurrentLedMode = CorsairLedMode2.Rainbow;
                    Set_Effect_Seting.Effect_ID = 8;
                    Set_Effect_Seting.Direction = 0x01;
                    Set_Effect_Seting.Color_Type = 0;
                    Set_Effect_Seting.Speed = 1;
                    SetPattern(Set_Effect_Seting);
                    // The rainbow-type effects use a 20000 ms sync period instead of 8192 ms.
                    Sync_timer.Change(150, 20000);


                    break;
                // Off is the static effect with both colour slots forced to 0,0,0, overriding any
                // colour passed in. The timer stays stopped.
                case RAM_LedMode.Off:
                    CurrentLedMode = CorsairLedMode2.Static;
                    Set_Effect_Seting.R1 = 0;
                    Set_Effect_Seting.G1 = 0;
                    Set_Effect_Seting.B1 = 0;

                    Set_Effect_Seting.R2 = 0;
                    Set_Effect_Seting.G2 = 0;
                    Set_Effect_Seting.B2 = 0;

                    Set_Effect_Seting.Effect_ID = 0x10;
                    Set_Effect_Seting.Direction = 0x00;
                    Set_Effect_Seting.Color_Type = 1;
                    Set_Effect_Seting.Speed = 0;
                    // The static colour block and its command 2 go out before the effect record
                    // and its command 1. Each step is followed by a 150 ms pause, so this branch
                    // takes at least 300 ms.
                    SetColor(Set_Effect_Seting.R1, Set_Effect_Seting.G1, Set_Effect_Seting.B1);
                    SetPattern(Set_Effect_Seting);
                    break;
                case RAM_LedMode.Rainbow:
                    CurrentLedMode = CorsairLedMode2.Rainbow_Wave;
                    Set_Effect_Seting.Effect_ID = 3;
                    Set_Effect_Seting.Direction = 0x01;
                    Set_Effect_Seting.Color_Type = 0;
                    Set_Effect_Seting.Speed = 1;
                    SetPattern(Set_Effect_Seting);
                    Sync_timer.Change(150, 20000);

                    break;
                // Static mode using the current R1/G1/B1, that is, the colour from this call or,
                // when _color was -1, the last stored colour.
                default:
                    CurrentLedMode = CorsairLedMode2.Static;
                    Set_Effect_Seting.Effect_ID = 0x10;
                    Set_Effect_Seting.Direction = 0x00;
                    Set_Effect_Seting.Color_Type = 1;
                    Set_Effect_Seting.Speed = 0;
                    SetColor(Set_Effect_Seting.R1, Set_Effect_Seting.G1, Set_Effect_Seting.B1);
                    SetPattern(Set_Effect_Seting);
                    break;
            }

            // DDR_ADDR is walked regardless of this flag, so the writes above reach any address
            // already in it.
            if (!bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }

            return ret_code;
        }
        /// <summary>
        /// Effect record reused across SetLedEffect calls. Its byte fields start at zero, so a
        /// first call with _color -1 sends 0,0,0 as the colour.
        /// </summary>
        private Cosair_DDR_Effect Set_Effect_Seting;

        /// <summary>
        /// Fields of one effect write. SetPattern streams them in the order Effect_ID, Speed,
        /// Color_Type, Direction, R1, G1, B1, R2, G2, B2, with fixed filler bytes between groups.
        /// </summary>
        private class Cosair_DDR_Effect
        {
            public byte Effect_ID;
            public byte Speed;
            public byte Color_Type;
            public byte Direction;
            public byte R1;
            public byte G1;
            public byte B1;
            public byte R2;
            public byte G2;
            public byte B2;
        };

        /// <summary>
        /// Sends the effect record to every address, then in a second loop writes command 1 to
        /// register 0x82 on every address, then sleeps 150 ms. It returns 0 whatever the bus calls
        /// return.
        /// </summary>
        private UInt32 SetPattern(Cosair_DDR_Effect Setting_Effect)
        {
            DateTime[] Send_Mcu_Time = new DateTime[DDR_ADDR.Count];
            DateTime[] End_Mcu_Time = new DateTime[DDR_ADDR.Count];
            int file_index = 0;

            foreach (byte ba in DDR_ADDR)
            {
                if (bSkxCpu)
                {
                    // On SKX, addresses below 0xB8 use controller 0 and the rest use controller 1.
                    if (ba < 0xB8)
                        Set_Effect_Mcu_SKY(0, Setting_Effect.Effect_ID, Setting_Effect.Speed, Setting_Effect.Color_Type,
                                       Setting_Effect.Direction, Setting_Effect.R1, Setting_Effect.G1, Setting_Effect.B1,
                                       Setting_Effect.R2, Setting_Effect.G2, Setting_Effect.B2, ba);
                    else
                        Set_Effect_Mcu_SKY(1, Setting_Effect.Effect_ID, Setting_Effect.Speed, Setting_Effect.Color_Type,
                              Setting_Effect.Direction, Setting_Effect.R1, Setting_Effect.G1, Setting_Effect.B1,
                              Setting_Effect.R2, Setting_Effect.G2, Setting_Effect.B2, ba);
                }
                else
                {
                    Send_Mcu_Time[file_index] = DateTime.Now;   //to calculate the time spend (ms) for set LED effect
                    Set_Effect_Mcu(Setting_Effect.Effect_ID, Setting_Effect.Speed, Setting_Effect.Color_Type,
                                                Setting_Effect.Direction, Setting_Effect.R1, Setting_Effect.G1, Setting_Effect.B1,
                                                Setting_Effect.R2, Setting_Effect.G2, Setting_Effect.B2, ba);

                    End_Mcu_Time[file_index] = DateTime.Now;



                    file_index = file_index + 1;
                }



            }
            // All effect blocks are loaded before any command byte is sent. The command loop uses
            // the same address order and the same controller split.
            foreach (byte ba in DDR_ADDR)
            {
                if (bSkxCpu)
                {
                    if (ba < 0xB8)
                        Set_OK_SKY(0, ba, 1);
                    else
                        Set_OK_SKY(1, ba, 1);
                }
                else
                {
                    Set_OK(ba, 1);
                }
            }
            Thread.Sleep(150);

            return 0;
        }
        /// <summary>
        /// Multiplies the level by 10 and writes the low byte to register 0x10 on each address.
        /// Level 5 gives 50; level 26 gives 260, which the byte cast wraps to 4 in an unchecked
        /// context. Returns 0.
        /// </summary>
        UInt32 SetBrightness(int briLevel)
        {
            briLevel = briLevel * 10;
            UInt32 ret_code = 0;
            foreach (byte ba in DDR_ADDR)
            {
                if (bSkxCpu)
                {
                    if (ba < 0xB8)
                        Set_Brighness_Mcu_SKY(0, (byte)briLevel, ba);
                    else
                        Set_Brighness_Mcu_SKY(1, (byte)briLevel, ba);
                }
                else
                {
                    Set_Brighness_Mcu((byte)briLevel, ba);
                }
            }

            return ret_code;
        }
        /// <summary>
        /// Writes the static colour block to every address, then command 2 to register 0x82 on
        /// every address, then waits 150 ms. Each int is cast to byte, so only its low 8 bits are
        /// sent.
        /// </summary>
        UInt32 SetColor(int R, int G, int B)
        {
            UInt32 ret_code = 0;
            foreach (byte ba in DDR_ADDR)
            {
                if (bSkxCpu)
                {
                    if (ba < 0xB8)
                        Set_Static_Color_MCU_SKY(0, (byte)R, (byte)G, (byte)B, ba);
                    else
                        Set_Static_Color_MCU_SKY(1, (byte)R, (byte)G, (byte)B, ba);
                }
                else
                {
                    Set_Static_Color_MCU((byte)R, (byte)G, (byte)B, ba);
                }
            }
            foreach (byte ba in DDR_ADDR)
            {
                if (bSkxCpu)
                {
                    if (ba < 0xB8)
                        Set_OK_SKY(0, ba, 2);
                    else
                        Set_OK_SKY(1, ba, 2);
                }
                else
                {
                    Set_OK(ba, 2);
                }
            }
            Thread.Sleep(150);
            return ret_code;
        }
        /// <summary>
        /// Calls SetLedEffect with pattern 0 and colour 0. Because colour 0 is not -1, both colour
        /// slots become 0,0,0 whichever mode pattern 0 maps to. Returns 0 and ignores
        /// SetLedEffect's status.
        /// </summary>
        public UInt32 TurnOff()
        {
            UInt32 ret_code = 0;
            SetLedEffect(0, 0, 0, 0);
            return ret_code;
        }
        /// <summary>
        /// Returns false when the list is empty or any module fails the manufacturer or part-number
        /// check. Otherwise it clears DDR_ADDR, probes the eight addresses, and returns true even
        /// if none of them answer. Any exception, such as a null manufacturer string or a part
        /// number shorter than three characters making Substring throw, becomes false; if the
        /// exception happens during probing, DDR_ADDR keeps whatever was added so far.
        /// </summary>
        private bool IsCorsairLedRamModule_V2(List<RamModuleInfo> lstRam)
        {
            byte ret_val = 0xFF;
            bool retBoolean = true;

            // Candidate addresses: the even values 0xB0 through 0xBE.
            List<byte> DDR4_LST = new List<byte>() { 0xB0, 0xB2, 0xB4, 0xB6, 0xB8, 0xBA, 0xBC, 0xBE };
            if (lstRam.Count < 1) return false;
            try
            {
                // Every module must match, so one mismatching module rejects the whole set.
                foreach (RamModuleInfo ramInfo in lstRam)
                {
                    // The comparison ignores case and surrounding whitespace, so upper-case text
                    // with padding still matches.
                    string _tempManufacture = ramInfo.mManufacture.ToLower().Trim();

                    if (_tempManufacture != "corsair")
                        return false;

                    if (string.IsNullOrEmpty(ramInfo.mPartNumber))
                        return false;

                    string _temPartNumber = ramInfo.mPartNumber.ToLower().Trim();
                    // Only the first three characters are compared, after lower-casing and
                    // trimming.
                    string _tempPartundPrefix = _temPartNumber.Substring(0, 3);
                    if (_tempPartundPrefix != "cmw")
                        return false;
                }

                // Cleared only after every module passes, so an early false return leaves the list
                // as it was.
                DDR_ADDR.Clear();


                foreach (byte ba in DDR4_LST)
                {
                    if (bSkxCpu)
                    {
                        // SKX probing reads addresses 0xB0 to 0xB4 on controller 0 and 0xB6 to
                        // 0xBE on controller 1, with one attempt each.
                        if (ba < 0xB6)  //SKX A=0  spec v5
                        {
                            // A call result of 0 together with a returned value of 1, 2 or 3
                            // counts as a present module; any other value leaves the address out.
                            if (InvkSMBCtrl.Skx_SMB_ByteRW(0, ba, 0x44, 02, ref ret_val, 0x01) == 0)
                            {
                                if ((ret_val == 3) || (ret_val == 2) || (ret_val == 1))
                                {
                                    DDR_ADDR.Add(ba);
                                }
                            }
                        }
                        else   //SKX B=1 spec v5
                        {
                            if (InvkSMBCtrl.Skx_SMB_ByteRW(1, ba, 0x44, 02, ref ret_val, 0x01) == 0)
                            {
                                if ((ret_val == 3) || (ret_val == 2) || (ret_val == 1))
                                {
                                    DDR_ADDR.Add(ba);
                                }
                            }
                        }
                    }
                    else
                    {
                        //Try 5 times, avoid first read error
                        for (int i = 5; i > 0; i--)
                        {
                            // Up to five attempts per address. The loop stops at the first reply
                            // of 1, 2 or 3, so each address is added at most once.
                            if (InvkSMBCtrl.MCU_Rw(ba, 0x44, 02, ref ret_val, 0x01) == 0)
                            {
                                if ((ret_val == 3) || (ret_val == 2) || (ret_val == 1))
                                {
                                    DDR_ADDR.Add(ba);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                retBoolean = false;
            }
            return retBoolean;
        }

        /// <summary>
        /// Writes value 1 to register 0x23 on the given controller and address, and returns the
        /// call's status.
        /// </summary>
        uint Set_Reset_Mcu_SKY(byte Sel_Control, byte Mcu_Addr)
        {
            uint ret_code = ERROR_SUCCESS;
            byte ret_val = 0xFF;

            ret_code = InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x23, 0x01, ref ret_val);

            return ret_code;
        }

        /// <summary>
        /// MCU_Rw form of the 0x23 write with a delay argument of 0; Reset calls this for each
        /// address.
        /// </summary>
        uint Set_Reset_Mcu(byte Mcu_Addr)
        {
            uint ret_code = ERROR_SUCCESS;
            byte ret_val = 0xFF;
            uint delayMs = 0;

            ret_code = InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x23, 0x01, ref ret_val, 0, delayMs);

            return ret_code;
        }

        /// <summary>
        /// Sends the sync write (register 0xC0, value 0) to every address, split by controller on
        /// SKX like the other loops. Returns 0.
        /// </summary>
        UInt32 Sync_Mcu()
        {
            UInt32 ret_code = 0;
            foreach (byte ba in DDR_ADDR)
            {
                if (bSkxCpu)
                {
                    if (ba < 0xB8)
                        Set_Sync_Mcu_SKY(0, ba);
                    else
                        Set_Sync_Mcu_SKY(1, ba);
                }
                else
                {
                    Set_Sync_Mcu(ba);
                }
            }
            return ret_code;
        }

        /// <summary>
        /// Returns the status of the 0xC0 write on the given controller.
        /// </summary>
        uint Set_Sync_Mcu_SKY(byte Sel_Control, byte Mcu_Addr)
        {
            uint ret_code = ERROR_SUCCESS;
            byte ret_val = 0xFF;

            ret_code = InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0xC0, 0x00, ref ret_val);

            return ret_code;
        }

        /// <summary>
        /// MCU_Rw form of the 0xC0 write; returns its status.
        /// </summary>
        uint Set_Sync_Mcu(byte Mcu_Addr)
        {
            uint ret_code = ERROR_SUCCESS;
            byte ret_val = 0xFF;
            uint delayMs = 0;

            ret_code = InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0xC0, 0x00, ref ret_val, 0, delayMs);

            return ret_code;
        }

        /// <summary>
        /// Writes the brightness byte to register 0x10 on the given controller and returns the bus
        /// status.
        /// </summary>
        uint Set_Brighness_Mcu_SKY(byte Sel_Control, byte Bri, byte Mcu_Addr)
        {
            uint ret_code = ERROR_SUCCESS;
            byte ret_val = 0xFF;

            ret_code = InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x10, Bri, ref ret_val);

            return ret_code;
        }

        uint Set_Brighness_Mcu(byte Bri, byte Mcu_Addr)
        {
            uint ret_code = ERROR_SUCCESS;
            byte ret_val = 0xFF;
            // Passes 150 as MCU_Rw's delay argument, where the effect, colour, sync and reset
            // helpers pass 0.
            uint delayMs = 150;

            ret_code = InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x10, Bri, ref ret_val, 0, delayMs);

            return ret_code;
        }

        /// <summary>
        /// Writes 0 to register 0x21, then sends 21 bytes one at a time to register 0x20:
        /// Effect_ID, Speed, Color_Type, Direction, R1, G1, B1, 0xFF, R2, G2, B2, 0xFF and nine
        /// zeros. Every byte goes to the same register, so the sequence itself sets the layout;
        /// adding, dropping or reordering a write shifts everything after it.
        /// </summary>
        void Set_Effect_Mcu_SKY(byte Sel_Control, byte Effect_ID, byte Speed, byte Color_Type, byte Direction,
                                 byte R1, byte G1, byte B1, byte R2, byte G2, byte B2, byte Mcu_Addr)
        {
            byte ret_val = 0xFF;

            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x21, 0x00, ref ret_val);

            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, Effect_ID, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, Speed, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, Color_Type, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, Direction, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R1, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G1, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B1, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xFF, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R2, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G2, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B2, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xFF, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0, ref ret_val);
        }

        /// <summary>
        /// Same 0x21 write and 21-byte sequence as the SKX version, sent with MCU_Rw. The call
        /// results are discarded.
        /// </summary>
        private void Set_Effect_Mcu(byte Effect_ID, byte Speed, byte Color_Type, byte Direction,
                                 byte R1, byte G1, byte B1, byte R2, byte G2, byte B2, byte Mcu_Addr)
        {
            byte ret_val = 0xFF;
            uint delayMs = 0;
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x21, 0x00, ref ret_val, 0, delayMs);

            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, Effect_ID, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, Speed, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, Color_Type, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, Direction, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R1, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G1, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B1, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xFF, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R2, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G2, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B2, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xFF, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0, ref ret_val);
        }

        /// <summary>
        /// Writes 0 to register 0x21, then twelve groups of R, G, B, 0xFF to register 0x20, 48
        /// bytes in all.
        /// </summary>
        void Set_Static_Color_MCU_SKY(byte Sel_Control, byte R, byte G, byte B, byte Mcu_Addr)
        {
            byte ret_val = 0xFF;

            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x21, 0x00, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x20, 0xff, ref ret_val);
        }

        /// <summary>
        /// Writes 0 to register 0x21, then nine groups of R, G, B, 0xFF to register 0x20, 36 bytes
        /// in all.
        /// </summary>
        void Set_Static_Color_MCU(byte R, byte G, byte B, byte Mcu_Addr)
        {
            byte ret_val = 0xFF;
            uint delayMs = 0;

            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x21, 0x00, ref ret_val, 0, delayMs);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xff, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, R, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, G, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, B, ref ret_val);
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x20, 0xff, ref ret_val);
        }

        /// <summary>
        /// Sends the command byte to register 0x82 on the given controller. SetPattern passes 1
        /// after effect data, and SetColor passes 2 after colour data.
        /// </summary>
        void Set_OK_SKY(byte Sel_Control, byte Mcu_Addr, byte Command)
        {
            byte ret_val = 0xFF;
            InvkSMBCtrl.Skx_SMB_ByteRW(Sel_Control, Mcu_Addr, 0x82, Command, ref ret_val);
        }

        /// <summary>
        /// MCU_Rw form of the 0x82 command write; the result is discarded.
        /// </summary>
        void Set_OK(byte Mcu_Addr, byte Command)
        {
            byte ret_val = 0xFF;
            InvkSMBCtrl.MCU_Rw(Mcu_Addr, 0x82, Command, ref ret_val);
        }
    }
}
