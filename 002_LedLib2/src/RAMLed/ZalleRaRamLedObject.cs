/*
 * Identifies a set of RAM modules by manufacturer and part-number prefix, then enumerates their
 * lighting handles and sets one color on all of them. The constructor does identification and
 * setup once, leaving in fields the handles, the first module's LED count and a shared buffer of
 * three bytes per LED. SetColor and TurnOff reuse those fields and return an error code when setup
 * failed.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

namespace LedLib2.RAMLed
{
    /// <summary>
    /// Drives G.Skill module lighting through ZalleraSdk.dll with cdecl entry points. Public calls
    /// need bCanControl.
    /// </summary>
    class ZalleRaRamLedObject
    {
        private const string ModuleName = "ZalleraSdk.dll";
        public const uint ERROR_INVALID_OPERATION = 4317;
        public const uint ERROR_SUCCESS = 0;

        private byte pNull = 0;
        public bool bCanControl { get; private set; }
        private bool bSkxCpu1;
        private bool bPlugFullDimm = true;  //for BZ 811

        /// <summary>
        /// Set by IsZalleRaLedRamModule. The buffer length is three times the first module's LED
        /// count, and every handle is written from it.
        /// </summary>
        uint DimmCount;
        uint[] DimmLightControl;
        uint LedCount;
        byte[] color;

        #region PInvoke
        /* ZalleRa function. */
        [DllImport("ZalleraSdk.dll", EntryPoint = "EnumerateZalleRaDramControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint EnumerateZalleraDram(uint[] handles, uint size);
        [DllImport("ZalleraSdk.dll", EntryPoint = "SetZalleRaDramLightMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SetZalleRaDramMode(uint handle, uint mode);
        [DllImport("ZalleraSdk.dll", EntryPoint = "SetZalleRaDramLightColor", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SetZalleRaDramColor(uint handle, byte[] color, uint size);
        [DllImport("ZalleraSdk.dll", EntryPoint = "GetZalleRaDramLightColor", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetZalleRaDramColor(uint handle, byte[] color, uint size);
        [DllImport("ZalleraSdk.dll", EntryPoint = "GetZalleRaDramLightCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetZalleRaDramLedCount(uint handle);
        [DllImport("ZalleraSdk.dll", EntryPoint = "ReleaseZalleRaDramControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ReleaseZalleRaDramControl(uint handle);

        #endregion

        
        public ZalleRaRamLedObject(List<RamModuleInfo> lstRamInfos, bool bIsSkx = false)
        {
            bCanControl = false;
            bSkxCpu1 = bIsSkx;

            // The expected module count is 8 when bIsSkx is set and 4 otherwise; fewer listed
            // modules clear bPlugFullDimm.
            if (bIsSkx)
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

            /* ZalleRa function. */
            bCanControl = IsZalleRaLedRamModule(lstRamInfos);
        }

        public uint TurnOff()
        {
            uint ret = ERROR_SUCCESS;
            if (!bCanControl)
            {
                LogFile.wrLog("[warr_415]: ZalleRaRamLedObject.TurnOff() - bCanControl is false.", true);
                return ERROR_INVALID_OPERATION;
            }

            // Black is written to every module. SetColor's result is discarded, so success is
            // returned whenever control is possible.
            SetColor(0,0,0);
            return ret;
        }

        public uint SetColor(int R, int G, int B)
        {
            uint ret = ERROR_SUCCESS;

            if (!bCanControl)
            {
                return ERROR_INVALID_OPERATION;
            }

            //set color to array
            for (uint i = 0; i < (LedCount * 3); i = i + 3)
            {
                // Bytes go in R, B, G order per LED. Values outside 0 to 255 make Convert.ToByte
                // throw OverflowException.
                color[i] = Convert.ToByte(R);
                color[i + 1] = Convert.ToByte(B);
                color[i + 2] = Convert.ToByte(G);
            }

            //set color to all ram strips
            for (uint i = 0; i < DimmCount; i++)
            {
                // The same buffer goes to each handle; native return codes are not checked.
                SetZalleRaDramColor(DimmLightControl[i], color, LedCount * 3);
            }

            return ret;
        }

        public uint SetPattern(int iPattn)
        {
            // Accepts any pattern and changes nothing.
            return ERROR_SUCCESS;
        }


        private bool IsZalleRaLedRamModule(List<RamModuleInfo> lstRam)
        {
            #region Requirements:
            //  1. Must part number 'F4-' and manufacture 'G Skill Intl' or 'Qidan'

            #endregion

            bool bResult = true;

            List<byte> lstDimmSize = new List<byte>();
            lstDimmSize.Add(0x40);
            lstDimmSize.Add(0x42);
            lstDimmSize.Add(0x44);
            lstDimmSize.Add(0x46);

            // An empty list means no modules to control, so the result is false.
            if (lstRam.Count < 1)
                return false;

            try
            {
                foreach (RamModuleInfo ram in lstRam)
                {
                    string brand = ram.mManufacture.ToLower().Trim();
                    // Compared lower-cased and trimmed; any other manufacturer rejects the whole
                    // set.
                    if ((brand != "g skill intl") && (brand != "qidan"))
                    {
                        return false;
                    }
                    // A null or empty part number rejects the set. A non-empty one shorter than
                    // three characters makes Substring throw, which the catch turns into false.
                    // The prefix test is case-insensitive because the part number is lower-cased
                    // first.
                    if (string.IsNullOrEmpty(ram.mPartNumber))
                    {
                        return false;
                    }

                    string pr = ram.mPartNumber.ToLower().Trim();
                    string pn = pr.Substring(0, 3);
                    if (pn != "f4-")
                    {
                        return false;
                    }
                }

                // Called first with a null array to get the module count, then again to fill an
                // array of that size. Because the count is unsigned, the check below rejects only
                // zero.
                DimmCount = EnumerateZalleraDram(null, 0);
                if (DimmCount <= 0)
                    return false;

                DimmLightControl = new uint[DimmCount];
                EnumerateZalleraDram(DimmLightControl, DimmCount);
                // Only the first module's LED count is read and used for all modules.
                LedCount = GetZalleRaDramLedCount(DimmLightControl[0]);
                if (LedCount <= 0)
                    return false;

                color = new byte[LedCount * 3];
                for (uint i = 0; i < DimmCount; i++)
                {
                    // Each module is put into mode 1 before colors are written.
                    SetZalleRaDramMode(DimmLightControl[i], 1);
                }
                
            }
            catch (Exception)
            {
                // Exceptions from the native calls, such as a failure to load the library, give
                // false, so bCanControl stays false.
                bResult = false;
            }

            return bResult;
        }

    }

}
