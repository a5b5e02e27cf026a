// Stand-in for the mainboard SMBus/BIOS driver wrapper (LedLib2.LED_V4.InvkSMBCtrl) whose native
// library the code does not name: a simulated board. Its identity (model name, MB/SIV/LED ids, SKX
// CPU type) and the devices on its SMBus are state that a test or the example sets; the default is
// an empty machine (no ids, no SMBus device, no BIOS setup data).
using System;
using System.Collections.Generic;
using System.Text;

namespace LedLib2.LED_V4
{
    /// <summary>
    /// One slave on the simulated SMBus: a byte register map, the blocks written per command, and
    /// the list of every write it received.
    /// </summary>
    public class SimSmbDevice
    {
        public byte Address { get; private set; }
        public byte[] Registers { get; private set; } = new byte[256];
        public Dictionary<byte, byte[]> Blocks { get; private set; } = new Dictionary<byte, byte[]>();
        public List<string> Writes { get; private set; } = new List<string>();

        /// <summary>
        /// A controller with register pages (the IT7236): the value written to PageRegister picks the
        /// map the other registers reach; page 0 is Registers. -1: no pages.
        /// </summary>
        public int PageRegister { get; set; } = -1;
        public Dictionary<byte, byte[]> Pages { get; private set; } = new Dictionary<byte, byte[]>();
        /// <summary>
        /// Command bits of page 0 that the controller clears as soon as it has carried the command
        /// out (register, mask), e.g. a reload or pattern-load request.
        /// </summary>
        public Dictionary<byte, byte> SelfClearingBits { get; private set; } = new Dictionary<byte, byte>();

        public SimSmbDevice(byte _addr)
        {
            Address = _addr;
        }

        internal byte Page
        {
            get { return PageRegister < 0 ? (byte)0 : Registers[PageRegister]; }
        }

        internal byte[] Map(byte reg)
        {
            if (Page == 0 || reg == PageRegister)
            {
                return Registers;
            }
            byte[] map;
            if (!Pages.TryGetValue(Page, out map))
            {
                map = Pages[Page] = new byte[256];
            }
            return map;
        }

        internal void Log(string kind, byte reg, string data)
        {
            lock (Writes)
            {
                Writes.Add(String.Format("{0} 0x{1:X2} <- {2}", kind, reg, data));
            }
        }
    }

    public static class InvkSMBCtrl
    {
        internal const UInt32 ERROR_SUCCESS = 0;
        internal const UInt32 ERROR_INVALID_OPERATION = 4317;

        private static readonly object lockObj = new object();
        private static Dictionary<int, SimSmbDevice> pchBus = new Dictionary<int, SimSmbDevice>();
        private static Dictionary<int, SimSmbDevice> skxBus = new Dictionary<int, SimSmbDevice>();

        #region board identity (set by a test or the example)
        public static string ModelName { get; set; } = "";
        public static uint MBId { get; set; }
        public static uint SIVId { get; set; }
        public static uint LEDId { get; set; }
        public static int SkxCpuType { get; set; }
        public static uint LibInitialResult { get; set; }
        public static bool SMBMutexSet { get; private set; }
        public static bool TestIdAssigned { get; private set; }
        public static int SMBusInfoReads { get; private set; }
        public static int BeatGpio { get; private set; }
        public static int[] PchGpioD { get; private set; } = new int[3];
        #endregion

        #region BIOS setup store
        public static bool EzSetupSupported { get; set; }
        public static string LedModeSetupData { get; set; } = "";
        public static string LedPwrStateSetupData { get; set; } = "";
        public static string LedPwrOnStateSetupData { get; set; } = "";
        // values the BIOS holds (read by Get*) and values set but not saved yet
        public static Dictionary<string, int> BiosSaved { get; private set; } = new Dictionary<string, int>();
        public static Dictionary<string, int> BiosPending { get; private set; } = new Dictionary<string, int>();
        #endregion

        /// <summary>
        /// Back to an empty machine.
        /// </summary>
        public static void Reset()
        {
            lock (lockObj)
            {
                pchBus = new Dictionary<int, SimSmbDevice>();
                skxBus = new Dictionary<int, SimSmbDevice>();
                ModelName = "";
                MBId = SIVId = LEDId = 0;
                SkxCpuType = 0;
                LibInitialResult = 0;
                SMBMutexSet = TestIdAssigned = false;
                SMBusInfoReads = 0;
                BeatGpio = 0;
                PchGpioD = new int[3];
                EzSetupSupported = false;
                LedModeSetupData = LedPwrStateSetupData = LedPwrOnStateSetupData = "";
                BiosSaved = new Dictionary<string, int>();
                BiosPending = new Dictionary<string, int>();
            }
        }

        /// <summary>
        /// Puts a slave on the board's SMBus (the one MCU_Rw, SMB_Word_RW and IT8295_Block_RW reach).
        /// </summary>
        public static SimSmbDevice AddDevice(byte slaveAddr)
        {
            lock (lockObj)
            {
                SimSmbDevice dev = new SimSmbDevice(slaveAddr);
                pchBus[slaveAddr] = dev;
                return dev;
            }
        }

        /// <summary>
        /// Puts a slave on segment 0 or 1 of the SKX CPU's SMBus (reached by Skx_SMB_ByteRW).
        /// </summary>
        public static SimSmbDevice AddSkxDevice(int segment, byte slaveAddr)
        {
            lock (lockObj)
            {
                SimSmbDevice dev = new SimSmbDevice(slaveAddr);
                skxBus[segment << 8 | slaveAddr] = dev;
                return dev;
            }
        }

        /// <summary>
        /// Puts an IT7236 LED controller on the SMBus: page register 0xF0 (page 1 holds the colour
        /// tables), and the reload (HTCTL bit 1) and pattern-load (LED1PN/LED2PN bit 7) requests
        /// done at once.
        /// </summary>
        public static SimSmbDevice AddIT7236(byte slaveAddr)
        {
            SimSmbDevice dev = AddDevice(slaveAddr);
            dev.PageRegister = 0xF0;
            dev.SelfClearingBits[0x02] = 0x02;
            dev.SelfClearingBits[0x00] = 0x80;
            dev.SelfClearingBits[0x10] = 0x80;
            return dev;
        }

        public static SimSmbDevice GetDevice(byte slaveAddr)
        {
            lock (lockObj)
            {
                SimSmbDevice dev;
                return pchBus.TryGetValue(slaveAddr, out dev) ? dev : null;
            }
        }

        public static SimSmbDevice GetSkxDevice(int segment, byte slaveAddr)
        {
            lock (lockObj)
            {
                SimSmbDevice dev;
                return skxBus.TryGetValue(segment << 8 | slaveAddr, out dev) ? dev : null;
            }
        }

        #region driver
        public static UInt32 LibInitial()
        {
            return LibInitialResult;
        }

        public static void SetSMBMutex()
        {
            SMBMutexSet = true;
        }

        public static void ReGetSMBusInfo()
        {
            SMBusInfoReads++;
        }

        public static void DelayMicroSeconds(float us)
        {
            // the simulated bus has no timing to wait for
        }

        public static void BeatGpioCtrl(int iOn)
        {
            BeatGpio = iOn;
        }

        public static void Pch_D0_D1_D2_Ctrl(int iR, int iG, int iB)
        {
            PchGpioD = new int[] { iR, iG, iB };
        }
        #endregion

        #region board ids
        public static void GetModelName(byte[] cModelName)
        {
            byte[] name = Encoding.Default.GetBytes(ModelName ?? "");
            Array.Clear(cModelName, 0, cModelName.Length);
            Array.Copy(name, cModelName, Math.Min(name.Length, cModelName.Length));
        }

        public static uint GetMBId()
        {
            return MBId;
        }

        public static uint GetSIVId()
        {
            return SIVId;
        }

        public static uint GetLEDId()
        {
            return LEDId;
        }

        public static int GetSkxCpuType()
        {
            return SkxCpuType;
        }

        public static void AssignTestId()
        {
            TestIdAssigned = true;
        }
        #endregion

        #region SMBus
        /// <summary>
        /// Byte access: rw 1 reads register reg into retData, rw 0 writes data. An address with no
        /// device gives ERROR_INVALID_OPERATION (no acknowledge).
        /// </summary>
        public static UInt32 MCU_Rw(byte slaveAddr, byte reg, byte data, ref byte retData, int rw = 0, UInt32 delayMs = 0)
        {
            return ByteRW(GetDevice(slaveAddr), reg, data, ref retData, rw);
        }

        // the same bus through the AMD driver
        public static UInt32 MCU_Rw2(byte slaveAddr, byte reg, byte data, ref byte retData, int rw = 0, UInt32 delayMs = 0)
        {
            return ByteRW(GetDevice(slaveAddr), reg, data, ref retData, rw);
        }

        public static UInt32 Skx_SMB_ByteRW(int segment, byte slaveAddr, byte reg, byte data, ref byte retData, int rw = 0)
        {
            return ByteRW(GetSkxDevice(segment, slaveAddr), reg, data, ref retData, rw);
        }

        /// <summary>
        /// Word access, low byte at reg and high byte at reg + 1.
        /// </summary>
        public static UInt32 SMB_Word_RW(byte slaveAddr, byte reg, int rw, UInt16 wData, ref UInt16 wRet)
        {
            SimSmbDevice dev = GetDevice(slaveAddr);
            if (dev == null)
            {
                return ERROR_INVALID_OPERATION;
            }
            lock (dev)
            {
                if (rw == 1)
                {
                    wRet = (UInt16)(dev.Registers[reg] | dev.Registers[(byte)(reg + 1)] << 8);
                }
                else
                {
                    dev.Registers[reg] = (byte)(wData & 0xFF);
                    dev.Registers[(byte)(reg + 1)] = (byte)(wData >> 8);
                    dev.Log("word", reg, String.Format("0x{0:X4}", wData));
                }
            }
            return ERROR_SUCCESS;
        }

        public static UInt32 SMB_Word_RW2(byte slaveAddr, byte reg, int rw, UInt16 wData, ref UInt16 wRet)
        {
            return SMB_Word_RW(slaveAddr, reg, rw, wData, ref wRet);
        }

        /// <summary>
        /// Block access: rw 0 stores dataSize bytes of data as the block of command reg, rw 1 copies
        /// that block back into data and sets dataSize to its length.
        /// </summary>
        public static UInt32 IT8295_Block_RW(byte slaveAddr, byte reg, ref byte dataSize, byte[] data, int rw = 0, UInt32 delayMs = 0)
        {
            SimSmbDevice dev = GetDevice(slaveAddr);
            if (dev == null)
            {
                return ERROR_INVALID_OPERATION;
            }
            lock (dev)
            {
                if (rw == 1)
                {
                    byte[] block;
                    if (!dev.Blocks.TryGetValue(reg, out block))
                    {
                        return ERROR_INVALID_OPERATION;
                    }
                    int n = Math.Min(block.Length, data.Length);
                    Array.Copy(block, data, n);
                    dataSize = (byte)n;
                }
                else
                {
                    byte[] block = new byte[Math.Min(dataSize, data.Length)];
                    Array.Copy(data, block, block.Length);
                    dev.Blocks[reg] = block;
                    dev.Log("block", reg, BitConverter.ToString(block));
                }
            }
            return ERROR_SUCCESS;
        }

        public static UInt32 IT8295_Block_RW2(byte slaveAddr, byte reg, ref byte dataSize, byte[] data, int rw = 0, UInt32 delayMs = 0)
        {
            return IT8295_Block_RW(slaveAddr, reg, ref dataSize, data, rw, delayMs);
        }

        private static UInt32 ByteRW(SimSmbDevice dev, byte reg, byte data, ref byte retData, int rw)
        {
            if (dev == null)
            {
                return ERROR_INVALID_OPERATION;
            }
            lock (dev)
            {
                if (rw == 1)
                {
                    retData = dev.Map(reg)[reg];
                }
                else
                {
                    byte mask;
                    dev.Log(dev.Map(reg) == dev.Registers ? "byte" : "byte p" + dev.Page, reg, String.Format("0x{0:X2}", data));
                    if (dev.Page == 0 && dev.SelfClearingBits.TryGetValue(reg, out mask))
                    {
                        data = (byte)(data & ~mask);
                    }
                    dev.Map(reg)[reg] = data;
                }
            }
            return ERROR_SUCCESS;
        }
        #endregion

        #region BIOS setup
        /// <summary>
        /// 0 when the BIOS has the easy-setup LED items.
        /// </summary>
        public static UInt32 ChkEzSetupSupport()
        {
            return EzSetupSupported ? ERROR_SUCCESS : ERROR_INVALID_OPERATION;
        }

        public static int GetLedSetupDataLength()
        {
            return LedModeSetupData.Length;
        }

        public static int GetLedPwrSteSetupDataLength()
        {
            return LedPwrStateSetupData.Length;
        }

        public static int GetLedPwrOnSteSetupDataLength()
        {
            return LedPwrOnStateSetupData.Length;
        }

        public static void GetLedModeSetupData(StringBuilder sb, int iSize)
        {
            sb.Append(Cut(LedModeSetupData, iSize));
        }

        public static void GetLedPwrStateSetupData(StringBuilder sb, int iSize)
        {
            sb.Append(Cut(LedPwrStateSetupData, iSize));
        }

        public static void GetLedPwrOnStateSetupData(StringBuilder sb, int iSize)
        {
            sb.Append(Cut(LedPwrOnStateSetupData, iSize));
        }

        public static int GetLedModeCurrentValue()
        {
            return GetBios("LedMode");
        }

        public static int GetTrueColorVal()
        {
            return GetBios("TrueColor");
        }

        public static int GetLedPwrStateCurrentValue()
        {
            return GetBios("LedPwrState");
        }

        public static int GetLedPwrOnStateCurrentValue()
        {
            return GetBios("LedPwrOnState");
        }

        public static UInt32 SetLedModeToBios(int iMode)
        {
            return SetBios("LedMode", iMode);
        }

        public static UInt32 SetTrueColorValueToBios(UInt32 uRGB)
        {
            return SetBios("TrueColor", (int)uRGB);
        }

        public static UInt32 SetLedPwrStateToBios(int iOn)
        {
            return SetBios("LedPwrState", iOn);
        }

        public static UInt32 SetLedPwrOnStateToBios(int iOn)
        {
            return SetBios("LedPwrOnState", iOn);
        }

        /// <summary>
        /// Commits the values set since the last save.
        /// </summary>
        public static UInt32 SaveToBios()
        {
            if (!EzSetupSupported)
            {
                return ERROR_INVALID_OPERATION;
            }
            lock (lockObj)
            {
                foreach (KeyValuePair<string, int> kv in BiosPending)
                {
                    BiosSaved[kv.Key] = kv.Value;
                }
                BiosPending.Clear();
            }
            return ERROR_SUCCESS;
        }

        private static int GetBios(string name)
        {
            lock (lockObj)
            {
                int val;
                return BiosSaved.TryGetValue(name, out val) ? val : -1;
            }
        }

        private static UInt32 SetBios(string name, int val)
        {
            if (!EzSetupSupported)
            {
                return ERROR_INVALID_OPERATION;
            }
            lock (lockObj)
            {
                BiosPending[name] = val;
            }
            return ERROR_SUCCESS;
        }

        private static string Cut(string s, int iSize)
        {
            return s.Length > iSize ? s.Substring(0, iSize) : s;
        }
        #endregion
    }
}
