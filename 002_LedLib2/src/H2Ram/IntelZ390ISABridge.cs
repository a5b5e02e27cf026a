/*
 * Z390 variant of the ISA bridge. At construction it reads a base address from the PCI device at
 * bus 0, device 31, function 1, falling back to a fixed default if that read fails.
 * EnableShareMemory then writes the new register pair twice: first into memory-mapped space at
 * that base, then through the inherited port-based configuration path. The named mutex from the
 * base class serialises these writes with the other bridge methods, including across processes.
 */
using System;

using LedLib2.H2Ram;

namespace LedLib2.H2Ram
{
    /// <summary>
    /// ISA bridge implement for Intel Z390 platform
    /// </summary>
    public class IntelZ390ISABridge : IntelISABridge
    {
        #region Constructors

        /// <summary>
        /// The base constructor runs first, so Timeout is already 1 ms when
        /// RetrieveConfigurationBaseAddress sleeps. Any zero result from the read is replaced by
        /// the default, so the property is nonzero after construction.
        /// </summary>
        public IntelZ390ISABridge()
        {
            UInt32 hiddenBaseAddress = 0u;

            RetrieveConfigurationBaseAddress(out hiddenBaseAddress);
            if (hiddenBaseAddress == 0u)
            {
                // Fill with default value if retrieve failed
                hiddenBaseAddress = 0xFD882700u;
            }

            HiddenConfigurationBaseAddress = hiddenBaseAddress;
        }

        #endregion

        public UInt32 HiddenConfigurationBaseAddress { get; set; }

        /// <summary>
        /// Makes the same decision as the inherited method: a loose check when disabling, and an
        /// early true when the state already matches. It writes to the memory-mapped copy before
        /// the configuration ports, sleeping Timeout after each write.
        /// </summary>
        public override bool EnableShareMemory(bool bEnable, out bool pPreviousEnableStatus)
        {
            bool bRet = false;
            uint lpcBiosDecodeEnable = 0u;
            uint lpcMemoryRange = 0u;
            uint before = 0u;
            uint after = 0u;
            bool bLooseCondition = false;

            System.Threading.Mutex mutex = null;
            pPreviousEnableStatus = false;

            // Checked before the mutex is created, so this early return has nothing to release.
            if (HiddenConfigurationBaseAddress == 0)
            {
                // Can not access hidden configuration address.
                return bRet;
            }

            try
            {
                bool bIsFirstLockSucceed = false;
                // With initiallyOwned true, a newly created name is owned at once. If the name
                // already exists, WaitOne blocks until the other holder releases it.
                mutex = new System.Threading.Mutex(true, MutexName, out bIsFirstLockSucceed);
                if (!bIsFirstLockSucceed)
                {
                    // wait for locking.
                    mutex.WaitOne();
                }

                bLooseCondition = (bEnable == false);

                RetrieveRegisterValue4ShareMemory(out lpcBiosDecodeEnable, out lpcMemoryRange);

                pPreviousEnableStatus = CheckEnableShareMemory(
                    lpcBiosDecodeEnable,
                    lpcMemoryRange,
                    bLooseCondition);

                // If the hardware already matches the request, nothing is written; finally still
                // releases the mutex.
                if (bEnable == pPreviousEnableStatus)
                {
                    bRet = true;
                    return bRet;
                }

                if (bEnable)
                {
                    before = BitWiseHelper.ZeroBit(lpcBiosDecodeEnable, 0);
                    after = BitWiseHelper.BitSet(lpcMemoryRange, 0);
                }
                else
                {
                    before = Convert.ToUInt32(BitWiseHelper.BitSet(lpcBiosDecodeEnable, 0));
                    after = Convert.ToUInt32(BitWiseHelper.ZeroBit(lpcMemoryRange, 0));
                }

                UpdateHiddenRegisterValue4ShareMemory(before, after);
                System.Threading.Thread.Sleep(Timeout);

                UpdateRegisterValue4ShareMemory(before, after);
                System.Threading.Thread.Sleep(Timeout);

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

        #region Protected Methods

        /// <summary>
        /// Maps 512 bytes of the device's configuration space. If byte 0xE1 is not 0x10, it writes
        /// 0x10 and waits before reading the dword at offset 0x10. The result keeps that dword's
        /// top 8 bits and adds the fixed low 24 bits; for example, 0xFD000004 gives 0xFD882700.
        /// </summary>
        protected void RetrieveConfigurationBaseAddress(out UInt32 pConfigurationBaseAddress)
        {
            uint configAddress = 0u;
            uint bus = 0u, device = 31u, function = 1u, index = 0x0u;
            Byte byteData = 0;

            bool bModifyData = false;
            uint originalData = 0u, retrievedData = 0u;

            bool bIsTransactionSucceed = false;

            PciDeviceAddressParser parser = null;
            UnsafeMemoryStream memStream = null;

            pConfigurationBaseAddress = 0u;

            try
            {
                parser = new PciDeviceAddressParser();
                memStream = new UnsafeMemoryStream();

                index = 0x000u;
                configAddress = parser.ToConfigAddressUInt32(
                    bus,
                    device,
                    function,
                    index);
                if (configAddress == 0u)
                {
                    return;
                }

                memStream.MountMemory(configAddress, 512u);

                index = 0xE1u;
                byteData = memStream.ReadByte(index, out bIsTransactionSucceed);
                if (byteData != 0x10)
                {
                    bModifyData = true;
                    index = 0xE1u;
                    memStream.WriteByte(index, 0x10);

                    System.Threading.Thread.Sleep(Timeout);
                }

                index = 0x10u;
                retrievedData = memStream.ReadUInt32(index, out bIsTransactionSucceed);
                // A zero or all-ones dword is treated as a failed read; the out value stays 0 and
                // the constructor falls back to the default.
                if (retrievedData == 0u ||
                    retrievedData == 0xFFFFFFFFu)
                {
                    return;
                }

                // High 8 bits of hidden configuration register base address
                originalData = retrievedData & 0xFF000000u;
                // Low 24 bits
                originalData = originalData + 0x882700u;
                
                pConfigurationBaseAddress = originalData;
            }
            catch
            {
                pConfigurationBaseAddress = 0u;
            }
            finally
            {
                // Runs on every exit path, so 0xFF is written to byte 0xE1 whenever this call had
                // changed it, even after an early return or an exception.
                if (bModifyData)
                {
                    index = 0xE1u;
                    memStream.WriteByte(index, 0xFF);

                    System.Threading.Thread.Sleep(Timeout);
                }

                if (memStream != null)
                {
                    memStream.UnmountMemory();
                }
            }
        }

        /// <summary>
        /// The memory range value goes to offset 0x40 and the decode-enable value to 0x44, the
        /// reverse of the parameter order. A failed mapping returns silently. Exceptions are
        /// printed and swallowed, so EnableShareMemory still goes on to the port writes and returns
        /// true.
        /// </summary>
        protected void UpdateHiddenRegisterValue4ShareMemory(uint lpcBiosDecodeEnable, uint lpcMemoryRange)
        {
            uint address = 0u;
            uint length = 0u;
            uint offset = 0u;
            UnsafeMemoryStream memoryStream = null;

            if (HiddenConfigurationBaseAddress == 0)
            {
                return;
            }

            memoryStream = new UnsafeMemoryStream();
            try
            {
                // Cautious of size of 512, some platform gave us empty space with memory block.
                address = HiddenConfigurationBaseAddress;
                length = 512u;
                if (!memoryStream.MountMemory(address, length))
                {
                    return;
                }

                offset = 0x40u;
                memoryStream.WriteUInt32(offset, lpcMemoryRange);

                offset = 0x44u;
                memoryStream.WriteUInt32(offset, lpcBiosDecodeEnable);
            }
            catch(Exception ez)
            {
                Console.WriteLine(ez);
            }
            finally
            {
                if (memoryStream != null)
                {
                    memoryStream.UnmountMemory();
                }
            }
        }

        #endregion
    }
}
