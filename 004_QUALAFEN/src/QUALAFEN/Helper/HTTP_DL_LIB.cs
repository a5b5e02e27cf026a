/*
 * Downloads files over HTTP with WebClient and reports progress and completion to the UI through
 * two delegates given to the constructor. The constructor reads the server base address from the
 * registry and sets initOK. DL_File builds a URL from that base, while Get_File_By_HTTP_Request
 * takes a full URL; both start an asynchronous download. WebClient then drives ProgressChanged and
 * Completed, which share the Temp_St status, the stopwatch and the speed buffer, so one instance
 * serves one download at a time. GetDisplayName separately lists active monitor IDs through the
 * Win32 EnumDisplayDevices call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Win32;

namespace HTTP_LIB
{
    public class HTTP_DL_LIB
    {
        /// <summary>
        /// Win32 StateFlags bits tested in GetDisplayName: device active, and mirroring driver.
        /// </summary>
        private const int DISPLAY_DEVICE_ACTIVE = 1; 
        private const int DISPLAY_DEVICE_MIRRORING_DRIVER = 8; 
        private const string LIVEUPDATE4_SERVER = "http://mb.download.norrano.com/FileList/Swhttp/LiveUpdate4/";
        private const string LIVEUPDATE4_TEST = "http://Software-server/LiveUpdate4/";


        /// <summary>
        /// Win32 call that enumerates display adapters when lpDevice is null, or the monitors of
        /// the named adapter otherwise; it returns false once iDevNum runs past the last device.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum,
            ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        public long Recv_byte = 0;
        public long File_length = 0;
        public string Default_Server_Addr = "";

        private string tHttpAddr = "";
        private string dl_server = "";

        /// <summary>
        /// Running status shared by ProgressChanged and Completed; it holds the current download's
        /// values and is reset to DL_Wait when the download ends.
        /// </summary>
        DL_Status_str Temp_St = new DL_Status_str();
        /// <summary>
        /// Times the gap between progress updates; it is restarted at each update, so each speed
        /// sample covers one interval.
        /// </summary>
        Stopwatch speedtimer = new Stopwatch();
        /// <summary>
        /// The five most recent speed samples, used as a ring buffer indexed by measurements modulo
        /// maxDataPoints.
        /// </summary>
        double[] dataPoints = new double[5];  // speed stablizing buffer
        int maxDataPoints = 5;
        
        /// <summary>
        /// Collects every monitor ID found by GetDisplayName; each call appends to it.
        /// </summary>
        List<string> monitor_list = new List<string>();

        /// <summary>
        /// Stored as int in DL_Status_str.DL_Status: DL_Process while running, then DL_Cancel,
        /// DL_OK or DL_Fail at the end, and DL_Wait after the reset.
        /// </summary>
        public enum DL_Status_Flag
        {
            DL_Fail = 0,
            DL_OK,
            DL_Cancel,
            DL_Process,
            DL_Wait
        }

        public struct DL_Status_str
        {
            public long BytesReceived;//檔案下載到目前大小
            public int ProgressPercentage;//目前下載進度
            public long TotalBytesToReceive;//要下載總大小
            public string DLSpeed;
            public int DL_Status;
        }

        /// <summary>
        /// Managed mirror of the Win32 DISPLAY_DEVICE structure; field order and fixed string sizes
        /// must match it, and cb must hold the marshalled size before each EnumDisplayDevices call.
        /// </summary>
        public struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;

            public DISPLAY_DEVICE(int flags)
            {
                cb = 0;
                StateFlags = flags;
                DeviceName = new string(' ', 32);
                DeviceString = new string(' ', 128);
                DeviceID = new string(' ', 128);
                DeviceKey = new string(' ', 128);
                // cb is set last because Marshal.SizeOf(this) may only be used once every field of
                // the struct has been assigned.
                cb = Marshal.SizeOf(this);
            }
        }

        public delegate void DLProgressChange(DL_Status_str Status);
        public DLProgressChange UI_DLProgressChange = null;
        public WebClient Web_Obj = null;

        public delegate void DLCompleted(DL_Status_str Status);
        public DLCompleted UI_DLCompleted = null;

        /// <summary>
        /// Byte count at the previous progress update, used to get the bytes received since then.
        /// </summary>
        int lastBytesDownloaded = 0;
        int measurements = 0;
        public bool initOK = false;
        

        /// <summary>
        /// Both WebClient events are subscribed before any download can start; initOK records
        /// whether a server address was found, and DL_File refuses to run without it.
        /// </summary>
        public HTTP_DL_LIB(DLProgressChange DLProgressCallBack, DLCompleted DLCompletedCallBack, int AP_FW = 0)
        {
            UI_DLProgressChange = DLProgressCallBack;
            UI_DLCompleted = DLCompletedCallBack;
            Web_Obj = new WebClient();
            Web_Obj.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Completed);
            Web_Obj.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
            initOK = GetTestHttpAddr(AP_FW);
        }

        /// <summary>
        /// AP_FW 0 reads the application's subkey and any other value reads the firmware subkey;
        /// when tHttp is non-empty it is used instead of dl_server.
        /// </summary>
        private bool GetTestHttpAddr(int AP_FW)
        {
            string strKey = "";
            //OSD Sidekick
            if (AP_FW == 0)
            {
                strKey = @"Software\Norrano\AppCenter\APinfo\OSDSidekick";
            }
            else
            {
                strKey = @"Software\Norrano\AppCenter\APinfo\OSDSidekickFW";
            }
            RegistryKey tRegKey = Microsoft.Win32.Registry.LocalMachine;

            bool rst = false;
            try
            {
                tRegKey = tRegKey.OpenSubKey(strKey);
                if (tRegKey != null)
                {
                    tHttpAddr = (string)tRegKey.GetValue("tHttp", "");
                    dl_server = (string)tRegKey.GetValue("dl_server", "");
                    if (tHttpAddr != "")
                    {
                        Default_Server_Addr = tHttpAddr;
                    }
                    else
                    {
                        Default_Server_Addr = dl_server;
                    }

                    rst = true;
                }
                else
                {
                    // Thrown only to reach the shared catch, which logs the error and returns
                    // false.
                    throw new ArgumentException("Registry sub key can't open !!");
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("HTTP_DL_LIB :" + ex.Message, "Error");
                rst = false;
            }
            finally
            {
                if (tRegKey != null)
                    tRegKey.Close();
            }

            // Even with the key open, an empty address makes the result false, since every DL_File
            // URL is built on Default_Server_Addr.
            if ((Default_Server_Addr == "") || (Default_Server_Addr == null))
                return false;

            return rst;
        }

        /// <summary>
        /// Walks each adapter, then each monitor on it, and keeps the active, non-mirroring
        /// monitors. Returns the ID of the last one found, or null if none; any exception ends the
        /// scan and returns whatever was found so far.
        /// </summary>
        public string GetDisplayName()
        {
            string devID = null;
            try
            {
                DISPLAY_DEVICE d = new DISPLAY_DEVICE();
                d.cb = Marshal.SizeOf(d);

                for (uint j = 0; EnumDisplayDevices(null, j, ref d, 0); j++)
                {
                    bool bTest1 = false, bTest2 = false;
                    DISPLAY_DEVICE dd = new DISPLAY_DEVICE();
                    dd.cb = Marshal.SizeOf(dd);

                    uint i = 0;
                    // The inner enumeration passes the adapter name to list the monitors attached
                    // to that adapter.
                    while (EnumDisplayDevices(d.DeviceName, i, ref dd, 0))
                    {
                        string strDeviceID;
                        bTest1 = Convert.ToBoolean(dd.StateFlags & DISPLAY_DEVICE_ACTIVE);
                        bTest2 = Convert.ToBoolean(dd.StateFlags & DISPLAY_DEVICE_MIRRORING_DRIVER);
                        if (bTest1 && !bTest2)
                        {
                            strDeviceID = dd.DeviceID;
                            int cut = 0;
                            // Drops the first 8 characters and cuts at the next backslash.
                            // Example: "MONITOR\ABC1234\{...}\0001" gives "ABC1234".
                            strDeviceID = strDeviceID.Substring(8);
                            cut = strDeviceID.IndexOf("\\");
                            strDeviceID = strDeviceID.Remove(cut, strDeviceID.Length - cut);
                            devID = strDeviceID;

                            monitor_list.Add(devID);
                        }
                        i++;
                        // cb is reset before the next call, because EnumDisplayDevices reads it to
                        // learn the structure size.
                        dd.cb = Marshal.SizeOf(dd);
                    }
                    d.cb = Marshal.SizeOf(d);
                }
            }
            catch
            {
            }
            return devID;
        }


        #region Bios Iversion File Download
        /// <summary>
        /// Runs when the async download ends: it builds the final status from the last progress
        /// values, passes it to UI_DLCompleted, then clears the shared status for the next
        /// download.
        /// </summary>
        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // Copied first because Temp_St is a struct, so the callback keeps the final values
            // after the fields are reset below.
            DL_Status_str st = Temp_St;
            speedtimer.Stop();
            //有無正常執行完成
            if (e.Cancelled == true)
            {
                // Cancellation is checked first, so it takes precedence over any error.
                st.DL_Status = (int)DL_Status_Flag.DL_Cancel;
            }
            else
            {
                if (e.Error == null)
                {
                    st.DL_Status = (int)DL_Status_Flag.DL_OK;
                }
                else
                {
                    st.DL_Status = (int)DL_Status_Flag.DL_Fail;
                }
            }
            //執行完成的Call Back Function
            UI_DLCompleted(st);
            //下完清空
            Temp_St.BytesReceived = 0;
            // After the reset, the next download starts from zero values in the DL_Wait state.
            Temp_St.DLSpeed = "";
            Temp_St.ProgressPercentage = 0;
            Temp_St.TotalBytesToReceive = 0;
            Temp_St.DL_Status = (int)DL_Status_Flag.DL_Wait;
        }

        /// <summary>
        /// Acts only when the whole percentage changes, so the UI callback fires at most once per
        /// percent rather than on every received chunk.
        /// </summary>
        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (Temp_St.ProgressPercentage != e.ProgressPercentage)
            {
                Temp_St.BytesReceived = e.BytesReceived;
                Temp_St.ProgressPercentage = e.ProgressPercentage;
                Temp_St.TotalBytesToReceive = e.TotalBytesToReceive;
                Temp_St.DL_Status = (int)DL_Status_Flag.DL_Process;

                speedtimer.Stop();

                // A speed sample is the bytes since the last update divided by the seconds since
                // the timer was restarted. Example: 512000 bytes in 500 ms gives 1024000 B/s,
                // which FormatDLSpeed shows as 1000 KBps.
                double timeChange = speedtimer.Elapsed.TotalMilliseconds;
                int fileSizeChange = (int)e.BytesReceived - lastBytesDownloaded;
                lastBytesDownloaded = (int)e.BytesReceived;

                double bps = fileSizeChange / (timeChange / 1000);
                dataPoints[(measurements++) % maxDataPoints] = bps;

                // Averages all five slots, including ones not yet filled; after the first sample
                // in a new instance, the shown speed is a fifth of that sample.
                double filteredBps = dataPoints.Average();
                File_length = e.TotalBytesToReceive;

                Temp_St.DLSpeed = FormatDLSpeed(filteredBps);
                //執行ProgressBar顯示的Call Back Function
                if (UI_DLProgressChange != null)
                {
                    UI_DLProgressChange(Temp_St);
                }

                // Restarted only after the callback, so time spent in the callback counts toward
                // the next interval.
                speedtimer.Restart();
            }
        }

        /// <summary>
        /// Picks the largest unit whose power of 1024 the value reaches and rounds to two decimals;
        /// below 1024 the raw value is shown unrounded.
        /// </summary>
        private string FormatDLSpeed(double bytes) 
	    {
            if (bytes >= Math.Pow(1024, 3)) //GByte
            {
                return String.Concat(Math.Round(bytes / Math.Pow(1024, 3), 2), " GBps");
            }
		    else if (bytes >= Math.Pow(1024, 2)) //MByte
            {
                return String.Concat(Math.Round(bytes / Math.Pow(1024, 2), 2), " MBps");	  		
            }
            else if (bytes >= 1024) //KByte
            {
                return String.Concat(Math.Round(bytes / 1024, 2), " KBps");
            }
		     else 
            {
                return String.Concat(bytes, " Bps");
            }
        }

        public string Get_DL_Server_Addr()
        {
            return Default_Server_Addr;
        }

        /// <summary>
        /// Starts downloading url into localPath; UI_DLProgressChange and UI_DLCompleted report it.
        /// </summary>
        public bool Get_File_By_HTTP_Request(string url, string localPath)
        {
            try
            {
                string dir = Path.GetDirectoryName(localPath);
                // An empty directory part means a bare file name relative to the working
                // directory, so no folder is created.
                if ((dir != "") && (Directory.Exists(dir) == false))
                {
                    Directory.CreateDirectory(dir);
                }
                if (File.Exists(localPath) == true)
                {
                    File.Delete(localPath);
                }
                // Resets the speed state so the first progress sample counts bytes from zero.
                measurements = 0;
                lastBytesDownloaded = 0;
                speedtimer.Restart();
                Web_Obj.DownloadFileAsync(new Uri(url), localPath);
                // true only means the download started; the outcome arrives later through
                // UI_DLCompleted, and any error before the start returns false.
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("HTTP_DL_LIB :" + ex.Message, "Error");
                return false;
            }
        }

        /// <summary>
        /// Downloads url into file and waits until it is there: 1 when done, 0 on failure.
        /// </summary>
        public static int Get_File_By_HTTP_Request_2(string url, string file)
        {
            try
            {
                // Uses its own WebClient, so it neither touches this instance's status nor fires
                // its callbacks.
                using (WebClient wc = new WebClient())
                {
                    wc.DownloadFile(url, file);
                }
                return 1;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("HTTP_DL_LIB :" + ex.Message, "Error");
                return 0;
            }
        }

        /// <summary>
        /// Builds the URL from Default_Server_Addr and starts an asynchronous download into
        /// Target_file_path. Returns false when no server was found, when the URL lacks the
        /// required marker, or on any exception; true only means the download began.
        /// </summary>
        public bool DL_File(string AP_name, string Target_File_name, string Target_file_path, int AP_FW, string monitor_name)
        {
            bool rst = true;
            string strMonitorPath = "";
            if ((Web_Obj != null) && initOK)
            {
                try
                {
                    //OSD FW
                    if (AP_FW == 0)
                    {
                        strMonitorPath = "";
                    }
                    else
                    {
                        strMonitorPath = "/" + monitor_name;
                    }

                    string Target_File_URL;
                    if ((AP_name != "") && (AP_name != null))
                    {
                        // The parts are joined as they are, so Default_Server_Addr must end with a
                        // slash. Example: base "S/", AP_name "App", AP_FW 1, monitor "M1" and file
                        // "f.bin" give "S/App/M1/f.bin".
                        Target_File_URL = Default_Server_Addr + AP_name + strMonitorPath + "/" + Target_File_name;
                    }
                    else
                    {
                        Target_File_URL = Default_Server_Addr + Target_File_name;
                    }

                    //判斷要下載檔案的路徑是否存在？不存在開啟新檔案 : 刪檔舊檔
                    string Target_File_Path = @Target_file_path + "/" + Target_File_name;
                    // A missing folder is created; otherwise an existing file with the same name
                    // is deleted, so the download writes a fresh copy.
                    if (Directory.Exists(Target_file_path) == false)
                    {
                        Directory.CreateDirectory(Target_file_path);

                    }
                    else
                    {
                        if (File.Exists(Target_File_Path) == true)
                        {
                            File.Delete(Target_File_Path);
                        }
                    }

                    measurements = 0;
                    lastBytesDownloaded = 0;
                    speedtimer.Start();
                    // The download only starts when the URL contains the exact lowercase text
                    // "software-server", because IndexOf here is case-sensitive; any other URL
                    // returns false.
                    if (Target_File_URL.IndexOf("software-server") != -1)
                    {
                        Web_Obj.DownloadFileAsync(new Uri(Target_File_URL), Target_File_Path);
                    }
                    else
                    {
                        rst = false;
                        return rst;
                    }
                }
                catch (Exception)
                {
                    rst = false;
                    return rst;
                }
            }
            else
            {
                rst = false;
            }

            return rst;
        }
        #endregion
    }
}
