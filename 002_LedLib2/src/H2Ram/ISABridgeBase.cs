using System;
using System.Linq;
using System.Threading;

namespace LedLib2.H2Ram
{
    /// <summary>
    /// The bus, device and function numbers locate the bridge in PCI configuration space; the named
    /// mutex serialises register access across processes.
    /// </summary>
    public abstract class ISABridgeBase
    {
        #region Public Properties

        public uint BusNumber { get; protected set; }

        public uint DeviceNumber { get; protected set; }

        public uint FunctionNumber { get; protected set; }

        public TimeSpan Timeout
        {
            get; set;
        }

        /// <summary>
        /// Name of mutex for synchronizing functions with multi-processes
        /// </summary>
        public string MutexName { get; protected set; }

        #endregion

        #region Interface

        /// <summary>
        /// Get high 16 bits of memory address
        /// </summary>
        /// <param name="pGenericMemoryRange">pointer of a 32 bits memory block</param>
        public abstract void GetMemoryAddress4LowPinCount(out UInt32 pGenericMemoryRange);

        /// <summary>
        /// Physically enable share memory
        /// </summary>
        /// <param name="bEnable">1 - enable, 0 - disable</param>
        /// <param name="pPreviousEnableStatus">True - enable, False - disable</param>
        /// <returns>Status of EnableShareMemory</returns>
        public abstract bool EnableShareMemory(bool bEnable, out bool pPreviousEnableStatus);

        /// <summary>
        /// Check if share memory
        /// </summary>
        /// <returns>Return status of share memory</returns>
        public abstract bool IsEnableShareMemory();

        #endregion
    }

    public class IntelISABridge : ISABridgeBase
    {
        #region Constructors

        /// <summary>
        /// Bus 0, device 31, function 0 addresses the ISA bridge on these chipsets; Timeout is the
        /// settle delay after a register write.
        /// </summary>
        public IntelISABridge()
        {
            BusNumber = 0;
            DeviceNumber = 31;
            FunctionNumber = 0;

            MutexName = "ISABridge";

            Timeout = TimeSpan.FromMilliseconds(1);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Retrieve memory address via ISA bridge
        /// </summary>
        /// <param name="pGenericMemoryRange">Pointer of memory block</param>
        public override void GetMemoryAddress4LowPinCount(out UInt32 pGenericMemoryRange)
        {
            UInt32 configAddress = 0;
            UInt32 bus = 0, device = 0, Function = 0, dwIndex = 0, dwData = 0;

            Mutex mutex = null;

            pGenericMemoryRange = 0;

            try
            {
                bool bIsFirstLockSucceed = false;
                // Creating the mutex with initial ownership may not grant it if another process
                // holds it, so the call waits; both paths end owning it, which the finally
                // releases.
                mutex = new Mutex(true, MutexName, out bIsFirstLockSucceed);
                if (!bIsFirstLockSucceed)
                {
                    // wait for locking.
                    mutex.WaitOne();
                }

                bus = BusNumber;
                device = DeviceNumber;
                Function = FunctionNumber;
                dwIndex = 0x98u;
                configAddress = PciFunctionAddress.ToAddress(bus, device, Function, dwIndex);

                // The address written to port 0xCF8 selects the register and the dword is read
                // back from 0xCFC; the two accesses must stay together under the mutex.
                NativeYccV2Methods.gb_outpd(0xCF8u, configAddress);
                dwData = NativeYccV2Methods.gb_inpd(0xCFCu);

                // A zero read leaves the output at 0, the same value used for failure.
                if (dwData == 0)
                {
                    return;
                }

                // Only the high 16 bits of offset 0x98 form the address, e.g. 0xFED10001 gives
                // 0xFED10000.
                pGenericMemoryRange = dwData & 0xFFFF0000u;
            }
            catch
            {
                pGenericMemoryRange = 0;
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Check enable status of share memory
        /// </summary>
        /// <param name="bEnable">1 - enable, 0 - disable</param>
        /// <param name="pPreviousEnableStatus">True - enable, False - disable</param>
        /// <returns>Return status of this function</returns>
        public override bool EnableShareMemory(bool bEnable, out bool pPreviousEnableStatus)
        {
            bool bRet = false;
            uint lpcBiosDecodeEnable = 0u;
            uint lpcMemoryRange = 0u;
            uint before = 0u;
            uint after = 0u;
            bool bLooseCondition = false;

            Mutex mutex = null;
            pPreviousEnableStatus = false;

            try
            {
                bool bIsFirstLockSucceed = false;
                mutex = new Mutex(true, MutexName, out bIsFirstLockSucceed);
                if (!bIsFirstLockSucceed)
                {
                    // wait for locking.
                    mutex.WaitOne();
                }

                // When disabling, the state counts as already enabled if either register shows it,
                // so a half-enabled state is still cleared.
                bLooseCondition = (bEnable == false);

                RetrieveRegisterValue4ShareMemory(out lpcBiosDecodeEnable, out lpcMemoryRange);

                pPreviousEnableStatus = CheckEnableShareMemory(lpcBiosDecodeEnable, lpcMemoryRange, bLooseCondition);
                // Nothing is written when the state already matches the request, and the call
                // still reports success.
                if (bEnable == pPreviousEnableStatus)
                {
                    bRet = true;
                    return bRet;
                }

                if (bEnable)
                {
                    // Enabling clears bit 0 of the decode register at 0xD8 and sets bit 0 of the
                    // range register at 0x98; disabling does the reverse.
                    before = BitWiseHelper.ZeroBit(lpcBiosDecodeEnable, 0);
                    after = BitWiseHelper.BitSet(lpcMemoryRange, 0);
                }
                else
                {
                    before = Convert.ToUInt32(BitWiseHelper.BitSet(lpcBiosDecodeEnable, 0));
                    after = Convert.ToUInt32(BitWiseHelper.ZeroBit(lpcMemoryRange, 0));
                }

                UpdateRegisterValue4ShareMemory(before, after);
                // Gives the hardware time to apply the write before the mutex is released.
                Thread.Sleep(Timeout);

                bRet = true;
            }
            catch
            {
                bRet = false;
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                }
            }

            return bRet;
        }

        /// <summary>
        /// Retrieve status of enabling share memory
        /// </summary>
        /// <returns>True - enable, False - disable</returns>
        public override bool IsEnableShareMemory()
        {
            uint lpcBiosDecodeEnable = 0u;
            uint lpcMemoryRange = 0u;

            bool bRet = false;

            Mutex mutex = null;

            try
            {
                bool bIsFirstLockSucceed = false;
                mutex = new Mutex(true, MutexName, out bIsFirstLockSucceed);
                if (!bIsFirstLockSucceed)
                {
                    // wait for locking.
                    mutex.WaitOne();
                }

                RetrieveRegisterValue4ShareMemory(out lpcBiosDecodeEnable, out lpcMemoryRange);

                bRet = CheckEnableShareMemory(lpcBiosDecodeEnable, lpcMemoryRange, false);
            }
            catch
            {
                bRet = false;
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                }
            }

            return bRet;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Determine if share memory is enabled or not
        /// </summary>
        /// <param name="lpcBiosDecodeEnable">LPC BIOS Decode Enable Register</param>
        /// <param name="lpcMemoryRange">LPC Generic Memory Range Register</param>
        /// <param name="bLooseCondition">Required condition of "lpcBiosDecodeEnable" and "lpcMemoryRange" are enabled.
        ///                               True requires one of both register are enabled.
        ///                               False requires both of registers are enabled
        /// </param>
        /// <returns>True - enable, False - disable</returns>
        protected bool CheckEnableShareMemory(uint lpcBiosDecodeEnable, uint lpcMemoryRange, bool bLooseCondition)
        {
            // Sharing is on when bit 0 of the decode register is clear and bit 0 of the range
            // register is set; bLooseCondition accepts either one alone.
            uint ret = 0u;
            bool bRegisterLPCBiosDecodeEnable = false;
            bool bRegisterLPCMemoryRange = false;
            bool bStatus = false;

            ret = lpcBiosDecodeEnable & 1u;
            bRegisterLPCBiosDecodeEnable = (ret == 0u) ? true : false;

            ret = lpcMemoryRange & 1u;
            bRegisterLPCMemoryRange = (ret == 1u) ? true : false;

            if (bLooseCondition)
            {
                if (bRegisterLPCBiosDecodeEnable || bRegisterLPCMemoryRange)
                {
                    bStatus = true;
                }
            }
            else
            {
                if (bRegisterLPCBiosDecodeEnable)
                {
                    if (bRegisterLPCMemoryRange)
                    {
                        bStatus = true;
                    }
                }
            }

            return bStatus;
        }

        /// <summary>
        /// Retrieve values from LPC Bios Decode Enable & LPC Generic Memory Range registers
        /// </summary>
        /// <param name="pLPCBiosDecodeEnable">Pointer of memory block for retrieving value in LPC Bios Decode Enable</param>
        /// <param name="pLPCMemoryRange">Pointer of memory block for retrieving value in LPC Generic Memory Range</param>
        protected void RetrieveRegisterValue4ShareMemory(out UInt32 pLPCBiosDecodeEnable, out UInt32 pLPCMemoryRange)
        {
            pLPCBiosDecodeEnable = 0;
            pLPCMemoryRange = 0;

            UInt32 bus = 0, device = 0, Function = 0, dwIndex = 0;
            UInt32 configAddress = 0u;
            UInt32 ret = 0u;

            try
            {
                bus = BusNumber;
                device = DeviceNumber;
                Function = FunctionNumber;

                dwIndex = 0xD8u;
                configAddress = PciFunctionAddress.ToAddress(bus, device, Function, dwIndex);

                NativeYccV2Methods.gb_outpd(0xCF8u, configAddress);

                ret = NativeYccV2Methods.gb_inpd(0xCFCu);
                pLPCBiosDecodeEnable = ret;

                dwIndex = 0x98u;
                configAddress = PciFunctionAddress.ToAddress(bus, device, Function, dwIndex);

                NativeYccV2Methods.gb_outpd(0xCF8u, configAddress);

                ret = NativeYccV2Methods.gb_inpd(0xCFCu);
                pLPCMemoryRange = ret;
            }
            catch
            {
                pLPCBiosDecodeEnable = 0;
                pLPCMemoryRange = 0;
            }
        }

        /// <summary>
        /// Update value in LPC Bios Decode Enable & LPC Generic Memory Range registers
        /// </summary>
        /// <param name="lpcBiosDecodeEnable">LPC Bios Decode Enable</param>
        /// <param name="lpcMemoryRange">LPC Generic Memory Range</param>
        protected void UpdateRegisterValue4ShareMemory(uint lpcBiosDecodeEnable, uint lpcMemoryRange)
        {
            uint bus = 0u;
            uint device = 0u;
            uint function = 0u;
            uint dwIndex = 0u;
            uint configAddress = 0u;

            try
            {
                bus = BusNumber;
                device = DeviceNumber;
                function = FunctionNumber;

                dwIndex = 0xD8u;
                configAddress = PciFunctionAddress.ToAddress(bus, device, function, dwIndex);

                NativeYccV2Methods.gb_outpd(0xCF8u, configAddress);
                NativeYccV2Methods.gb_outpd(0xCFCu, lpcBiosDecodeEnable);

                dwIndex = 0x98u;
                configAddress = PciFunctionAddress.ToAddress(bus, device, function, dwIndex);

                NativeYccV2Methods.gb_outpd(0xCF8u, configAddress);
                NativeYccV2Methods.gb_outpd(0xCFCu, lpcMemoryRange);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
