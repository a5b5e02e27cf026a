/*
 * Finds HID devices by fixed identifiers, keeps the ones that report themselves as a monitor, and
 * wraps each in a MonitorLED. EnumrateDevices must run first, because SetLedEffect returns 4317
 * while DevicesCount is below 1. An effect goes either to every monitor at once or to a single
 * strip picked by a division number. Apply then forwards the given apply bits to every monitor in
 * the list.
 */
using LedLib2.IT8297;
using System.Collections.Generic;

namespace LedLib2.LedDevsUseIT8295
{
	public class SelteviaMonitorCollection
	{
		internal const uint ERROR_SUCCESS = 0u;

		internal const uint ERROR_INVALID_OPERATION = 4317u;

		private Connected_Devices[] cDevs;

		public int DevicesCount
		{
			get;
			private set;
		}

		public List<MonitorLED> lstMonitor = new List<MonitorLED>();

		private ushort m_vid = 1165;

		private ushort m_pid = 33429;

		private ushort devUp = 65417;

		private byte m_reportId = 204;

		private string CurrentPath = "";

		/// <summary>
		/// Filled by ConnectDevice; entry i supplies the feature report length for the i-th
		/// connected device.
		/// </summary>
		private HID_ReportByteLengt[] MyReportLength = new HID_ReportByteLengt[256];

		public SelteviaMonitorCollection(string _cur_path)
		{
			DevicesCount = 0;
			CurrentPath = _cur_path;
		}

		public void EnumrateDevices()
		{
			// DevicesCount restarts at 0 on every call, but the list is cleared and rebuilt only
			// when at least one device is found.
			int num = InvkGHidApi.ConnectDevice(m_vid, m_pid, devUp, m_reportId, MyReportLength);
			DevicesCount = 0;
			if (num > 0)
			{
				if (lstMonitor.Count > 0)
				{
					lstMonitor.Clear();
				}
				cDevs = new Connected_Devices[num];
				InvkGHidApi.GetConnectedList(m_vid, m_pid, cDevs);
				for (int i = 0; i < num; i++)
				{
					// Only devices reporting as Monitor are kept, so a monitor's list position can
					// be lower than its connected index i.
					int monitorHandle = GetMonitorHandle(i);
					if (monitorHandle != -1)
					{
						MonitorLED item = new MonitorLED((byte)monitorHandle, MyReportLength[i].FeatureLength, CurrentPath);
						lstMonitor.Add(item);
						DevicesCount++;
					}
				}
			}
		}

		public uint SetLedEffect(LMode_8297 mode, int iColor, int speed, int Brightness, int Divisions = -1, bool bApplyNow = false)
		{
			uint num = 0u;
			if (DevicesCount < 1)
			{
				return 4317u;
			}
			// A value of -1 sends the effect to every monitor and applies it right away, returning
			// the last monitor's status. Otherwise each monitor has two strips, so 5 selects
			// monitor 2, strip 1, and that change waits for Apply.
			if (Divisions == -1)
			{
				foreach (MonitorLED item in lstMonitor)
				{
					num = item.SetLedEffect(mode, iColor, speed, Brightness, -1, bApplyNow: true);
				}
				return num;
			}
			int deviceIndex = Divisions / 2;
			int stripNum = Divisions % 2;
			return lstMonitor[deviceIndex].SetLedEffect(mode, iColor, speed, Brightness, stripNum, false);
		}

		public uint Apply(int iApplyBit)
		{
			uint num = 0u;
			// Returns the last monitor's status, or 0 when the list is empty.
			foreach (MonitorLED item in lstMonitor)
			{
				num = item.Apply(iApplyBit);
			}
			return num;
		}

		private int GetMonitorHandle(int idx)
		{
			string empty = string.Empty;
			switch (cDevs[idx].device)
			{
			case McuOnDevice.Demo:
				empty = $"[msg_744]: idx = {idx}, device = Demo.";
				break;
			case McuOnDevice.Motherboard:
				empty = $"[msg_744]: idx = {idx}, device = Motherboard.";
				break;
			case McuOnDevice.LEDBox:
				empty = $"[msg_744]: idx = {idx}, device = LEDBox.";
				break;
			case McuOnDevice.Monitor:
				empty = $"[msg_744]: idx = {idx}, device = Monitor.";
				break;
			case McuOnDevice.Others:
				empty = $"[msg_744]: idx = {idx}, device = Others.";
				break;
			default:
				empty = $"[msg_744]: idx = {idx}, device = Unknown IT8295 device.";
				break;
			}
			// Every entry's device type is logged before the monitor check.
			LogFile.wrLog(empty, true);
			// A monitor's devNum becomes its handle, and anything else yields -1 so the caller
			// skips it.
			if (cDevs[idx].device == McuOnDevice.Monitor)
			{
				return cDevs[idx].devNum;
			}
			return -1;
		}
	}
}
