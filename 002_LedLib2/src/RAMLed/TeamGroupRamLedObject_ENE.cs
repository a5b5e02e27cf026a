/*
 * Drives the LEDs of memory modules through the native DramTest_tmgrp.dll. The constructor runs
 * IsTeamGroupLedRamModule, which accepts the module list only when every entry carries the
 * expected manufacturer string and a part number starting with "tea". It then enumerates DIMM
 * handles, reads the LED count of the first handle, sizes the shared color buffer and puts each
 * DIMM in mode 1. bCanControl records that outcome. TurnOff and SetColor return
 * ERROR_INVALID_OPERATION while it is false, and otherwise send one color to every enumerated
 * DIMM.
 */
using System;
using System.Runtime.InteropServices;

using System.Collections.Generic;

namespace LedLib2.RAMLed
{
    public class TeamGroupRamLedObject_ENE
    {
        /// <summary>
        /// Called twice: first with a null array and size 0 to get the number of DIMMs, then with
        /// an array of that size so the library fills in their handles.
        /// </summary>
        [DllImport("DramTest_tmgrp.dll", ExactSpelling = true, EntryPoint = "EnumerateDram", CallingConvention = CallingConvention.StdCall)]
        public static extern uint EnumerateDram(uint[] handles, uint size);

        [DllImport("DramTest_tmgrp.dll", ExactSpelling = true, EntryPoint = "SetDramMode", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SetDramMode(uint handle, uint mode);

        /// <summary>
        /// The buffer holds three bytes per LED, and size is the byte count, not the LED count.
        /// </summary>
        [DllImport("DramTest_tmgrp.dll", ExactSpelling = true, EntryPoint = "SetDramColor", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SetDramColor(uint handle, byte[] color, uint size);

        [DllImport("DramTest_tmgrp.dll", ExactSpelling = true, EntryPoint = "GetDramColor", CallingConvention = CallingConvention.StdCall)]
        public static extern uint GetDramColor(uint handle, byte[] color, uint size);

        [DllImport("DramTest_tmgrp.dll", ExactSpelling = true, EntryPoint = "GetDramLedCount", CallingConvention = CallingConvention.StdCall)]
        public static extern uint GetDramLedCount(uint handle);

        const string ModuleName = "DramTest_tmgrp.dll";

        public const uint ERROR_INVALID_OPERATION = 0x10dd;
        public const uint ERROR_SUCCESS = 0;

        /// <summary>
        /// Set only in the constructor from IsTeamGroupLedRamModule; TurnOff and SetColor refuse to
        /// touch hardware while it is false.
        /// </summary>
        public bool bCanControl { get; private set; }

        private byte pNull = 0;
        private bool bSkxCpu1 = false;

        private uint DimmCount;
        private uint[] DimmLightControl;
        private uint LedCount;
        private byte[] color;

        /// <summary>
        /// Cleared in the constructor when fewer modules are listed than 8 (bIsSkx true) or 4
        /// (otherwise).
        /// </summary>
        private bool bPlugFullDimm = true;

        public TeamGroupRamLedObject_ENE(List<RamModuleInfo> lstRamInfos, bool bIsSkx = false)
        {
            bCanControl = false;
            bSkxCpu1 = bIsSkx;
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

            bCanControl = IsTeamGroupLedRamModule(lstRamInfos);
            if (bCanControl)
                LogFile.wrLog("[dbg_826]: TeamGroupRamLedObject_ENE.bCanControl is true.", false);
            else
                LogFile.wrLog("[dbg_826]: TeamGroupRamLedObject_ENE.bCanControl is false.", false);
        }

        /// <summary>
        /// Turns the LEDs off by writing black to every LED; before a successful check it logs and
        /// returns ERROR_INVALID_OPERATION instead.
        /// </summary>
        public uint TurnOff()
        {
            uint ret = 0;
            if (bCanControl == false)
            {
                LogFile.wrLog("[warr_415]: TeamGroupRamLedObjectV2.TurnOff() - bCanControl is false.", true);
                return ERROR_INVALID_OPERATION;
            }

            SetColor(0x00, 0x00, 0x00);
            return ret;
        }

        /// <summary>
        /// Fills the buffer with one color for every LED and sends that same buffer to each DIMM
        /// handle. Values outside 0 to 255 make Convert.ToByte throw OverflowException, which this
        /// method does not catch.
        /// </summary>
        public uint SetColor(Int32 R, Int32 G, Int32 B)
        {
            uint ret = 0;
            if (bCanControl == false)
            {
                return ERROR_INVALID_OPERATION;
            }

            // Each LED takes three bytes in the order red, blue, green; with LedCount 4 the loop
            // writes at offsets 0, 3, 6 and 9, filling all 12 bytes.
            for (uint i = 0; i < LedCount * 3; i += 3)
            {
                color[i] = Convert.ToByte(R);
                color[i + 1] = Convert.ToByte(B);
                color[i + 2] = Convert.ToByte(G);
            }
            for (uint i = 0; i < DimmCount; i++)
            {
                SetDramColor(DimmLightControl[i], color, LedCount * 3);
            }

            return ret;
        }

        public uint SetPattern(Int32 iPattn)
        {
            return 0;
        }


        /// <summary>
        /// Returns true only when every listed module matches and native enumeration yields at
        /// least one DIMM with at least one LED. On true it has also left DimmCount,
        /// DimmLightControl, LedCount and color ready for SetColor and switched every DIMM to mode
        /// 1.
        /// </summary>
        private bool IsTeamGroupLedRamModule(List<RamModuleInfo> lstRam)
        {
            bool bRet = true;
            string strManufact;
            string strPartNumber;
            string strPrefix;
            uint index = 0;

            List<byte> availableSlots = new List<byte>();
            availableSlots.Add(0x40);
            availableSlots.Add(0x42);
            availableSlots.Add(0x44);
            availableSlots.Add(0x46);

            // [3.9.2.25] Ram没有的话直接返回false
            if (lstRam.Count < 1)
            {
                return false;
            }

            try
            {

                // A single non-matching module rejects the whole set. A null manufacturer string
                // or a part number shorter than three characters throws here, and the catch below
                // turns that into false.
                foreach (RamModuleInfo info in lstRam)
                {
                    strManufact = info.mManufacture.ToLower().Trim();

                    if (strManufact != "team group inc")
                    {
                        return false;
                    }

                    if (String.IsNullOrEmpty(info.mPartNumber))
                    {
                        return false;
                    }

                    strPartNumber = info.mPartNumber.ToLower().Trim();

                    strPrefix = strPartNumber.Substring(0, 3);
                    if (strPrefix != "tea")
                    {
                        return false;
                    }
                }

                DimmCount = EnumerateDram(null, 0);
                LogFile.wrLog(String.Format("[dbg_482]: TeamGroupRamLedObject_ENE, DimmCount = {0}", DimmCount), false);

                if (DimmCount <= 0)
                {
                    return false;
                }
                DimmLightControl = new uint[DimmCount];

                EnumerateDram(DimmLightControl, DimmCount);

                // The LED count of the first DIMM is used for all of them, so one buffer size and
                // one size argument serve every handle.
                LedCount = GetDramLedCount(DimmLightControl[0]);
                LogFile.wrLog(String.Format("[dbg_483]: TeamGroupRamLedObject_ENE, LedCount = {0}", LedCount), false);
                if (LedCount <= 0)
                {
                    return false;
                }
                color = new byte[LedCount * 3];

                for (index = 0; index < DimmCount; index++)
                {
                    SetDramMode(DimmLightControl[index], 1);
                }
            }
            catch (Exception)
            {
                // Any exception, including a failure to load the native library, makes the check
                // fail, so bCanControl stays false.
                bRet = false;
            }

            return bRet;
        }
    }

}
