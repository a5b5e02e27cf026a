using System;

using LedLib2.H2Ram;

namespace LedLib2.H2Ram
{
    /// <summary>
    /// To retrieve group numbers of SMI SW.
    /// </summary>
    public class SMIGroupIdentification : SMICommand
    {
        #region CMD, Index
        /// <summary>
        /// Service indexes added to the 0xB300 command base.
        /// </summary>
        private const uint CMD_INDEX_EZSMARTFAN = 100u;
        private const uint CMD_INDEX_LED = 101u;
        #endregion

        private static SMIGroupIdentification m_instance = null;

        #region Constructors

        public SMIGroupIdentification()
        {
            SwSmiPort = 0xB2;

            // Clear cached data
            SmartFanGroupNumber = 0ul;
            LedGroupNumber = 0ul;
        }

        #endregion

        #region Singleton

        /// <summary>
        /// Lazy singleton without locking; concurrent first calls can create separate instances
        /// with separate caches.
        /// </summary>
        public static SMIGroupIdentification Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SMIGroupIdentification();
                }

                return m_instance;
            }
        }
        #endregion

        #region Properties
        
        // For catching groupd number of the service
        public UInt64 SmartFanGroupNumber { get; set; }
        public UInt64 LedGroupNumber { get; set; }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Retrieve SMI group number for smart fan software
        /// </summary>
        /// <param name="pGroupNumber">Out parameter to contain the group number</param>
        /// <returns>Return execution status, true - success, false - fail</returns>
        public bool GetSmartFanGroupNumber(out UInt64 pGroupNumber)
        {
            bool bRet = false;
            UInt32 groupNumber = 0u;

            pGroupNumber = 0ul;

            // Check if this function has processed.
            if (SmartFanGroupNumber > 0)
            {
                bRet = true;
                pGroupNumber = SmartFanGroupNumber;
                return bRet;
            }

            try
            {
                bRet = RetrieveGroupNumber(
                                CMD_INDEX_EZSMARTFAN,
                                SwSmiPort,
                                out groupNumber);
                pGroupNumber = groupNumber;
                SmartFanGroupNumber = groupNumber;
            }
            catch
            {
                bRet = false;
                pGroupNumber = 0ul;
            }

            return bRet;
        }

        /// <summary>
        /// Retrieve SMI group number for LED
        /// </summary>
        /// <param name="pGroupNumber">Out parameter to contain the group number</param>
        /// <returns>Return execution status, true - success, false - faile</returns>
        public bool GetLedGroupNumber(out UInt64 pGroupNumber)
        {
            bool bRet = false;
            UInt32 groupNumber = 0u;

            pGroupNumber = 0ul;

            // Check if this function has processed.
            if (LedGroupNumber > 0)
            {
                bRet = true;
                pGroupNumber = LedGroupNumber;
                return bRet;
            }

            try
            {
                bRet = RetrieveGroupNumber(CMD_INDEX_LED,
                                            SwSmiPort,
                                            out groupNumber);
                pGroupNumber = groupNumber;
                LedGroupNumber = groupNumber;
            }
            catch
            {
                bRet = false;
                pGroupNumber = 0ul;
            }

            return bRet;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Retrieve SMI group number
        /// </summary>
        /// <param name="functionIndex">SMI command of the service</param>
        /// <param name="smiPort">I/O port number</param>
        /// <param name="pGroupNumber">Out parameter to contain group number</param>
        /// <returns>Return execution status, true - success, false - fail</returns>
        private bool RetrieveGroupNumber(uint functionIndex, int smiPort, out uint pGroupNumber)
        {
            bool bRet = false;
            uint cmd = 0u, esi = 0u, edi = 0u, ecx = 0u, edx = 0u, ebx = 0u, flag = 0u;

            pGroupNumber = 0u;

            if (smiPort == 0)
            {
                return bRet;
            }

            try
            {
                // Command is 0xB300 plus the index, e.g. the LED service gives 0xB365; the port
                // number travels in edx.
                cmd = 0xB300u +
                       functionIndex;

                flag = esi = edi = ecx = ebx = 0u;
                edx = (uint)smiPort;

                if (!NativeYccV2Methods.SMICmd(ref cmd,
                                                ref ebx,
                                                ref ecx,
                                                ref edx,
                                                ref esi,
                                                ref edi,
                                                ref flag))
                {
                    return bRet;
                }

                // The firmware signals success by clearing eax; the group number is then returned
                // in ebx.
                if (cmd != 0)
                {
                    return bRet;
                }

                pGroupNumber = ebx;

                bRet = true;
            }
            catch
            {
                bRet = false;
            }

            return bRet;
        }
        #endregion
    }
}
