using System;

namespace LedLib2.H2Ram
{
    /// <summary>
    /// Raises a software SMI through the native helper; 0xB2 is the port the command is sent to.
    /// </summary>
    public class SMICommand
    {
        private const uint CMD_INDEX_EZSMARTFAN = 100u;

        #region Constructors

        public SMICommand()
        {
            SwSmiPort = 0xB2;
        }

        #endregion

        public int SwSmiPort { get; protected set; }

        #region Public Methods

        /// <summary>
        /// Force to raise a SMI action
        /// </summary>
        /// <param name="eax">register eax</param>
        /// <param name="ebx">register ebx</param>
        /// <param name="ecx">register ecx</param>
        /// <param name="edx">register edx</param>
        /// <param name="esi">register esi</param>
        /// <param name="edi">register edi</param>
        /// <param name="flag">flag</param>
        /// <returns>Return entire execution status, true - success, false - fail</returns>
        public bool SMICmd(ref UInt32 eax,
                            ref UInt32 ebx,
                            ref UInt32 ecx,
                            ref UInt32 edx,
                            ref UInt32 esi,
                            ref UInt32 edi,
                            ref UInt32 flag)
        {
            // Register values are passed by reference so the firmware's results replace the
            // inputs; any exception becomes a false return.
            bool bRet = false;

            try
            {
                bRet = NativeYccV2Methods.SMICmd(ref eax,
                                                    ref ebx,
                                                    ref ecx,
                                                    ref edx,
                                                    ref esi,
                                                    ref edi,
                                                    ref flag);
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
