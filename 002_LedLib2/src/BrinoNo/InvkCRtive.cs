/*
 * Binds two cdecl functions of CRtive.dll: one selects a device by index, and the other sets its
 * mode, color and cycle time.
 */
using System.Runtime.InteropServices;

namespace LedLib2.BrinoNo
{
    public class InvkCRtive
    {
        private const string ModuleName = "CRtive.dll";
        // (CRLedDevices)
        //      |- Devcie_0 (CR_LED_DEV_CONNT.DEV_CONNT_K08)
        //      |- Devcie_1 (CR_LED_DEV_CONNT.DEV_CONNT_M04)

        // (for control each device)

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetMode(int Dev_K_M, int mode, uint color, uint cycle_time);

        /// <summary>
        /// Callers treat a return of -1 as a device that is absent.
        /// </summary>
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetControlDevice(int x);        
    }
}
