/*
 * Drives an LED controller over SMBus calls, and IdentifyDevice must succeed first because every
 * other public method returns 4317 until it sets bDevExist. SetLedEffect fills one configuration
 * record that persists across calls and sends it as a 32-byte block through WriteToMCU. Apply then
 * sends a separate command, either right after the write or later from the caller. Each bus call
 * picks its native routine by platform, with the variants ending in 2 used on AMD. A mode, speed
 * or brightness left unspecified carries over from earlier calls through the stored record and
 * fields.
 */
using LedLib2.LED_V4;
using System;
using System.Runtime.InteropServices;

namespace LedLib2.LedDevsUseIT8232
{
	internal class IT8232
	{
		internal const uint ERROR_SUCCESS = 0u;

		internal const uint ERROR_INVALID_OPERATION = 4317u;

		public int McuFwVer;

		protected byte slaveAddr;

		protected ushort chip_id;

		protected PLATFORM m_Platform;

		/// <summary>
		/// Dummy data byte passed by reference to bus calls that carry no payload.
		/// </summary>
		private byte pNull;

		/// <summary>
		/// Set only when the last explicit mode was DFlash; it survives KeepCurrentMode calls and
		/// selects the SSD_DFlashTiming table in the Flash case.
		/// </summary>
		private bool bDFlash;

		/// <summary>
		/// Speed level from the previous SetLedEffect call, starting at 0; it is reused when -1 is
		/// passed.
		/// </summary>
		private int lastSpLv;

		public bool bDevExist
		{
			get;
			private set;
		}

		/// <summary>
		/// Maximum brightness for level indexes 0 to 9; SetLedEffect clamps any level above 9 to
		/// the last entry.
		/// </summary>
		protected byte[] LedBrightness = new byte[10]
		{
			15,
			20,
			30,
			40,
			50,
			60,
			70,
			80,
			90,
			100
		};

		protected string CurrentPath = "";

		protected string spXml = "sp.xml";

		/// <summary>
		/// Kept between calls, so any field a call does not set is marshalled and written with its
		/// earlier value.
		/// </summary>
		private DataFormat_8232 cfg_8232 = default(DataFormat_8232);

		public IT8232()
		{
			bDevExist = false;
		}

		public bool IdentifyDevice()
		{
			// Sends command 225 with no data, then reads the word at register 237 as the chip id,
			// and only the status of that read is tested. The id must be 12930 or 12802, and on a
			// match the firmware version is read too.
			uint num;
			if (m_Platform == PLATFORM.AMD)
			{
				num = InvkSMBCtrl.MCU_Rw2(slaveAddr, 225, 1, ref pNull, 0, 0u);
				num = InvkSMBCtrl.SMB_Word_RW2(slaveAddr, 237, 1, 0, ref chip_id);
			}
			else
			{
				num = InvkSMBCtrl.MCU_Rw(slaveAddr, 225, 1, ref pNull, 0, 0u);
				num = InvkSMBCtrl.SMB_Word_RW(slaveAddr, 237, 1, 0, ref chip_id);
			}
			if (num == 0 && (chip_id == 12930 || chip_id == 12802))
			{
				bDevExist = true;
				GetFwVersoin();
			}
			else
			{
				LogFile.wrLog($"[warr_400]: slaveAddr = 0x{slaveAddr:X2}, chip_id = 0x{chip_id:X4}, IT8232.IdentifyDevice() failed.", false);
			}
			return bDevExist;
		}

		public uint SetLedEffect(IT8232_LedMode _LMode, int ledColor, int _sp_Lv, int _bri_Lv, bool bApply = false)
		{
			uint num = 0u;
			if (!bDevExist)
			{
				return 4317u;
			}
			// A given mode clears bDFlash. DFlash is stored under Mode_Sel 3, the Flash value, so
			// it takes the Flash case below with the flag set, while other modes are stored as
			// their enum value.
			if (_LMode != IT8232_LedMode.KeepCurrentMode)
			{
				bDFlash = false;
				if (_LMode == IT8232_LedMode.DFlash)
				{
					bDFlash = true;
					cfg_8232.Mode_Sel = 3;
				}
				else if (_LMode == IT8232_LedMode.Pulse_ColorCycle)
				{
					cfg_8232.Mode_Sel = 2;
				}
				else
				{
					cfg_8232.Mode_Sel = (byte)_LMode;
				}
			}
			// Only the low 24 bits are kept, so 0x12FF8000 becomes 0xFF8000.
			cfg_8232.dwColor0 = (uint)(ledColor & 0xFFFFFF);
			// A value of -1 keeps the previous MaxBrightness; otherwise level 3 gives 40, and
			// level 12 is clamped to 9 and gives 100.
			if (_bri_Lv != -1)
			{
				if (_bri_Lv > 9)
				{
					_bri_Lv = 9;
				}
				cfg_8232.MaxBrightness = LedBrightness[_bri_Lv];
			}
			// Speed is capped at 5; -1 reuses the last speed level given.
			if (_sp_Lv == -1)
			{
				_sp_Lv = lastSpLv;
			}
			if (_sp_Lv != -1 && _sp_Lv > 5)
			{
				_sp_Lv = 5;
			}
			lastSpLv = _sp_Lv;
			// The switch works from the stored Mode_Sel, so a KeepCurrentMode call rebuilds the
			// earlier mode's timings at the new speed.
			switch ((IT8232_LedMode)cfg_8232.Mode_Sel)
			{
			case IT8232_LedMode.Static:
				cfg_8232.wTime_base0 = 0;
				cfg_8232.wTime_base1 = 0;
				cfg_8232.wTime_base2 = 0;
				cfg_8232.wTime_base3 = 0;
				cfg_8232.CtrlVal0 = 0;
				cfg_8232.CtrlVal1 = 0;
				break;
			case IT8232_LedMode.Pulse:
			{
				// num2 is t0 minus half of t0 rounded down, and num3 is t1 minus that half. With
				// t0 = 1000 and t1 = 1500 at levels 0 to 7, num2 = 500, num3 = 1000 and num4 =
				// 280, so the bases become 500, 720 and 640.
				ushort num2 = (ushort)(LEDTiming.SSD_PluseTiming[_sp_Lv, 0] - LEDTiming.SSD_PluseTiming[_sp_Lv, 0] / 2);
				ushort num3 = (ushort)(LEDTiming.SSD_PluseTiming[_sp_Lv, 1] - LEDTiming.SSD_PluseTiming[_sp_Lv, 0] / 2);
				ushort num4 = 0;
				cfg_8232.MinBrightness = 0;
				// Levels 0 to 7 take an offset of 220 with minimum brightness 0, while level 8
				// uses 120 and any other value uses 100, both with minimum brightness 1.
				switch (_sp_Lv)
				{
				case 0:
					num4 = (ushort)(num2 - 220);
					break;
				case 1:
					num4 = (ushort)(num2 - 220);
					break;
				case 2:
					num4 = (ushort)(num2 - 220);
					break;
				case 3:
					num4 = (ushort)(num2 - 220);
					break;
				case 4:
					num4 = (ushort)(num2 - 220);
					break;
				case 5:
					num4 = (ushort)(num2 - 220);
					break;
				case 6:
					num4 = (ushort)(num2 - 220);
					break;
				case 7:
					num4 = (ushort)(num2 - 220);
					break;
				case 8:
					num4 = (ushort)(num2 - 120);
					cfg_8232.MinBrightness = 1;
					break;
				default:
					num4 = (ushort)(num2 - 100);
					cfg_8232.MinBrightness = 1;
					break;
				}
				cfg_8232.wTime_base0 = num2;
				cfg_8232.wTime_base1 = (ushort)(num3 - num4);
				cfg_8232.wTime_base2 = (ushort)(num2 + num4 / 2);
				cfg_8232.wTime_base3 = 0;
				// The colour-cycle bits are set when the caller asked for Pulse_ColorCycle, and kept with the current mode.
				cfg_8232.CtrlVal0 = ((_LMode == IT8232_LedMode.Pulse_ColorCycle || (_LMode == IT8232_LedMode.KeepCurrentMode && cfg_8232.CtrlVal0 == 7)) ? ((byte)7) : ((byte)0));
				cfg_8232.CtrlVal1 = 0;
				break;
			}
			case IT8232_LedMode.Flash:
				// Both flash variants set CtrlVal1 to 1. They differ in timing table and in
				// CtrlOem0, which is 2 for DFlash and 1 for Flash, and other modes leave CtrlOem0
				// as it was.
				if (bDFlash)
				{
					cfg_8232.wTime_base0 = (ushort)LEDTiming.SSD_DFlashTiming[_sp_Lv, 0];
					cfg_8232.wTime_base1 = (ushort)LEDTiming.SSD_DFlashTiming[_sp_Lv, 1];
					cfg_8232.wTime_base2 = (ushort)LEDTiming.SSD_DFlashTiming[_sp_Lv, 2];
					cfg_8232.wTime_base3 = 0;
					cfg_8232.CtrlVal0 = 0;
					cfg_8232.CtrlVal1 = 1;
					cfg_8232.CtrlOem0 = 2;
				}
				else
				{
					cfg_8232.wTime_base0 = (ushort)LEDTiming.SSD_FlashTiming[_sp_Lv, 0];
					cfg_8232.wTime_base1 = (ushort)LEDTiming.SSD_FlashTiming[_sp_Lv, 1];
					cfg_8232.wTime_base2 = (ushort)LEDTiming.SSD_FlashTiming[_sp_Lv, 2];
					cfg_8232.wTime_base3 = 0;
					cfg_8232.CtrlVal0 = 0;
					cfg_8232.CtrlVal1 = 1;
					cfg_8232.CtrlOem0 = 1;
				}
				break;
			// CtrlVal1 is not written here, so it keeps whatever an earlier mode left in the
			// record.
			case IT8232_LedMode.ColorCycle:
				cfg_8232.wTime_base0 = (ushort)LEDTiming.SSD_CycleTiming[_sp_Lv, 0];
				cfg_8232.wTime_base1 = (ushort)LEDTiming.SSD_CycleTiming[_sp_Lv, 1];
				cfg_8232.wTime_base2 = 0;
				cfg_8232.wTime_base3 = 0;
				cfg_8232.CtrlVal0 = 7;
				break;
			case IT8232_LedMode.Wave:
				cfg_8232.wTime_base0 = (ushort)LEDTiming.SSD_WaveTiming[_sp_Lv, 0];
				cfg_8232.wTime_base1 = (ushort)LEDTiming.SSD_WaveTiming[_sp_Lv, 1];
				cfg_8232.wTime_base2 = (ushort)LEDTiming.SSD_WaveTiming[_sp_Lv, 2];
				cfg_8232.wTime_base3 = 0;
				cfg_8232.CtrlVal0 = 7;
				cfg_8232.CtrlVal1 = 0;
				break;
			// Any other Mode_Sel returns 4317 without writing anything to the device.
			default:
				return 4317u;
			}
			// When bApply is set, the method returns Apply's status, and the write status is not
			// returned.
			num = WriteToMCU();
			if (bApply)
			{
				num = Apply();
			}
			return num;
		}

		public uint Apply()
		{
			uint result = 0u;
			if (!bDevExist)
			{
				return 4317u;
			}
			result = ((m_Platform != PLATFORM.AMD) ? InvkSMBCtrl.MCU_Rw(slaveAddr, 40, 1, ref pNull, 0, 0u) : InvkSMBCtrl.MCU_Rw2(slaveAddr, 40, 1, ref pNull, 0, 0u));
			return result;
		}

		public uint TurnOff()
		{
			// Static mode with colour 0 and speed 0, applied at once. Brightness level 0 still
			// writes 15 as the maximum, so the darkness comes from the black colour.
			return SetLedEffect(IT8232_LedMode.Static, 0, 0, 0, true);

		}

		private void GetFwVersoin()
		{
			ushort pWord = 0;
			// Reads the word at register 235; if the read fails, McuFwVer keeps its previous
			// value.
			uint num = (m_Platform != PLATFORM.AMD) ? InvkSMBCtrl.SMB_Word_RW(slaveAddr, 235, 1, 0, ref pWord) : InvkSMBCtrl.SMB_Word_RW2(slaveAddr, 235, 1, 0, ref pWord);
			if (num != 0)
			{
				LogFile.wrLog("[err_152]: IT8232.GetFwVersoin() fail.", true);
			}
			else
			{
				McuFwVer = pWord;
			}
		}

		private uint WriteToMCU()
		{
			uint result = 0u;
			byte b = 32;
			byte[] array = new byte[b];
			// The slave address chooses the zone mask, either the low three bits or the low eleven
			// bits set. An address matching neither case returns 4317 before anything is sent.
			switch ((LedDevsUseIT8232)slaveAddr)
			{
			case LedDevsUseIT8232.MDot2_SSD:
				cfg_8232.Zone_Sel0 = 7u;
				break;
			case LedDevsUseIT8232.PCIe_SSD:
				cfg_8232.Zone_Sel0 = 2047u;
				break;
			default:
				return 4317u;
			}
			// The record is marshalled into unmanaged memory, copied into the 32-byte buffer, and
			// the memory is freed before the block goes to register 32 with length 32.
			IntPtr intPtr = Marshal.AllocHGlobal(b);
			Marshal.StructureToPtr(cfg_8232, intPtr, fDeleteOld: true);
			Marshal.Copy(intPtr, array, 0, b);
			Marshal.FreeHGlobal(intPtr);
			result = ((m_Platform != PLATFORM.AMD) ? InvkSMBCtrl.IT8295_Block_RW(slaveAddr, 32, ref b, array, 0, 0u) : InvkSMBCtrl.IT8295_Block_RW2(slaveAddr, 32, ref b, array, 0, 0u));
			return result;
		}
	}
}
