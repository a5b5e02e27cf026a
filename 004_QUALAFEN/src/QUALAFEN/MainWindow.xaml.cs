/*
 * Finds attached secondary monitors, reads the chip model from one of them and reads its on-screen
 * settings over one of three device paths, then shows those settings in the window.
 * GetWindowsDisplay walks the Windows adapters and their monitors. It keeps non-primary monitors
 * whose hardware ID is in a fixed list and stores their distinct display modes and current mode in
 * the shared MonitorDev list. Set_soc_num binds one entry's handle, the path selector VIA_RealTek
 * and the chip model into shared fields, and GetOSD picks its path and handle from those fields.
 * The readers from GetCurrentBrightness onward each pass a command code to GetOSD, and the paired
 * *_show methods put the result into a slider, combo box or button highlight. Headset and
 * noise-cancelling settings go through native exports and registry string values instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using static QUALAFEN.UserRGB;
using OSDSidekick;

namespace QUALAFEN {
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        /// <summary>
        /// Builds a frozen BitmapImage from filePath and ignores any color profile embedded in the
        /// file. OnLoad caching decodes the whole image during EndInit, so the file is not held
        /// open afterwards. Freeze makes the image immutable, so it can be shared across threads.
        /// filePath must form an absolute URI; new Uri on a relative path throws
        /// UriFormatException, and that exception reaches the caller.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage virtual_sRGBXXX(string filePath) {
            System.Windows.Media.Imaging.BitmapImage virtual_sRGBImg = new System.Windows.Media.Imaging.BitmapImage();

            virtual_sRGBImg.BeginInit();
            // BitmapImage options take effect only when set between BeginInit and EndInit, so this
            // order of steps is required.
            virtual_sRGBImg.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreColorProfile;
            virtual_sRGBImg.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            virtual_sRGBImg.UriSource = new System.Uri(filePath);
            virtual_sRGBImg.EndInit();
            virtual_sRGBImg.Freeze();

            return virtual_sRGBImg;
        }

        /// <summary>
        /// For every display adapter, enumerates the monitors attached to it and adds an
        /// All_Monitor entry to MonitorDev for each attached, non-primary monitor whose hardware ID
        /// is listed below. Nothing here clears MonitorDev, so a second call appends the same
        /// monitors again. The result is the shared Monitor_Model field, set from MonitorDev[0];
        /// when nothing has ever matched, the field keeps its earlier content. Any exception ends
        /// the enumeration at that point, and entries already added stay in the list.
        /// </summary>
        public string GetWindowsDisplay() {
            // Retrieve information about available display devices
            string MonitorNameID = null;
            try {
                string iMonitor_ID;

                // Variable for the display adapter
                DISPLAY_DEVICE Monitor = new DISPLAY_DEVICE();

                // Set the size of the structure
                Monitor.cb = System.Runtime.InteropServices.Marshal.SizeOf(Monitor);

                // Loop through each available display adapter
                for (uint Disp_ID = 0; NativeMethods.EnumDisplayDevices(null, Disp_ID, ref Monitor, 0); Disp_ID++) {
                    // Monitor queries use a separate structure so the adapter's DeviceName, which
                    // the inner call passes in, is not overwritten by monitor data during the
                    // loop.
                    DISPLAY_DEVICE ddMon = new DISPLAY_DEVICE();
                    ddMon.cb = System.Runtime.InteropServices.Marshal.SizeOf(ddMon);

                    // Loop through each available monitor
                    for (uint imonitor = 0; NativeMethods.EnumDisplayDevices(Monitor.DeviceName, imonitor, ref ddMon, 0); imonitor++) {
                        // Masks StateFlags with each flag. Convert.ToBoolean turns any non-zero
                        // masked value into true, so each bool tells whether that bit is set.
                        bool monitor_enabled = Convert.ToBoolean(ddMon.StateFlags & DisplayDeviceStateFlags.AttachedToDesktop);
                        bool monitor_primary = Convert.ToBoolean(ddMon.StateFlags & DisplayDeviceStateFlags.PrimaryDevice);

                        // Only monitors that are attached to the desktop and are not the primary
                        // display go on; a listed monitor that is primary is skipped.
                        if (monitor_enabled && !monitor_primary) {
                            iMonitor_ID = ddMon.DeviceID;
                            int iRemoved = 0;

                            // Keeps the hardware ID segment: drops the first eight characters,
                            // then everything from the next backslash. For
                            // "MONITOR\ABC1234\{guid}\0001", Substring(8) gives
                            // "ABC1234\{guid}\0001", IndexOf returns 7 and Remove leaves
                            // "ABC1234". An ID shorter than eight characters, or one with no later
                            // backslash, throws; the outer catch then ends the whole enumeration.
                            iMonitor_ID = iMonitor_ID.Substring(8);
                            iRemoved = iMonitor_ID.IndexOf("\\");
                            iMonitor_ID = iMonitor_ID.Remove(iRemoved, iMonitor_ID.Length - iRemoved);

                            MonitorNameID = iMonitor_ID;

                            // Check if the monitor ID is valid and map it to a model name
                            switch (MonitorNameID) {
                                // All accepted IDs fall through to the one handler below, and any
                                // other ID is passed over. Each of the 28 IDs here also has a case
                                // in Map_Model, so an added entry always gets a non-empty
                                // ID_Map_model.
                                case "GBT2708":
                                case "GBT271B":
                                case "GBT2709":
                                case "GBT270A":
                                case "GBT270B":
                                case "GBT270C":
                                case "GBT270D":
                                case "GBT270F":
                                case "GBT2715":
                                case "GBT2710":
                                case "GBT2716":
                                case "GBT2711":
                                case "GBT2712":
                                case "GBT2713":
                                case "GBT2714":
                                case "GBT2718":

                                case "GBT271A":

                                case "GBT2402":
                                case "GBT2403":
                                case "GBT3200":
                                case "GBT2800":
                                case "GBT3203":
                                case "GBT3204":
                                case "GBT3205":
                                case "GBT3206":
                                case "GBT3209":
                                case "GBT3402":

                                case "GBT3404":



                                    All_Monitor A_MonitorDev = new All_Monitor();
                                    A_MonitorDev.win_name = MonitorNameID;
                                    A_MonitorDev.ID_Map_model = Map_Model(MonitorNameID);

                                    // Set up the display information
                                    Display_Model_Freq DispFreq = new Display_Model_Freq();
                                    DispFreq.DisplayName = MonitorNameID;
                                    // The adapter's DeviceName, not the monitor ID, is what
                                    // EnumDisplaySettings is called with below.
                                    DispFreq.ddDeviceName = Monitor.DeviceName;
                                    DispFreq.Res_Freq = new List<Resulution_Freq>();

                                    // Retrieve resolution and frequency information
                                    int IModeNum = 0;
                                    // One DEVMODE is reused for every indexed query, and each
                                    // successful call overwrites its fields.
                                    DEVMODE dm = new DEVMODE();
                                    int iModeAvailability = 0;
                                    string szTemp = "";

                                    // Store resolution and frequency options in a list
                                    List<string> szMenuBuffer = new List<string>();


                                    // Walks mode indices 0, 1, 2 and so on until
                                    // EnumDisplaySettings returns 0. The test runs after IModeNum
                                    // is incremented, so at least one call is made and the failing
                                    // index is never stored.
                                    do {
                                        iModeAvailability = NativeMethods.EnumDisplaySettings(Monitor.DeviceName, IModeNum, ref dm);

                                        if (iModeAvailability != 0) {
                                            // Create a string representation of the resolution and frequency
                                            szTemp = string.Format("{0:d} x {1:d}, {2:d} bits {3:d}htz", dm.dmPelsWidth, dm.dmPelsHeight, dm.dmBitsPerPel, dm.dmDisplayFrequency);
                                            int iRepeat = 0;




                                            // Check for duplicate resolution and frequency entries
                                            foreach (string szItem in szMenuBuffer) {
                                                if (szTemp == szItem) {
                                                    iRepeat = 1;
                                                }
                                            }
                                            // Add non-duplicate resolution and frequency entries to the list
                                            if (iRepeat == 0) {
                                                szMenuBuffer.Add(szTemp);


                                                Resulution_Freq BM = new Resulution_Freq();
                                                // iMode records the enumeration index, not the
                                                // position in Res_Freq, and the two drift apart once
                                                // duplicates are dropped. If modes 0 and 1 share a
                                                // key and mode 2 is new, mode 2 sits at position 1
                                                // with iMode 2.
                                                BM.iMode = IModeNum;
                                                BM.width = dm.dmPelsWidth;
                                                BM.height = dm.dmPelsHeight;
                                                BM.bit = dm.dmBitsPerPel;
                                                BM.freq = dm.dmDisplayFrequency;
                                                DispFreq.Res_Freq.Add(BM);
                                            }
                                        }

                                        IModeNum++;
                                    } while (iModeAvailability != 0);

                                    DEVMODE curr_resolution = new DEVMODE();
                                    // Stays -1 when the current-settings query fails or when the
                                    // mode in use has no entry in Res_Freq.
                                    int current_resolution_index = -1;

                                    // Retrieve the current resolution and frequency settings
                                    if (NativeMethods.EnumDisplaySettings(Monitor.DeviceName, NativeMethods.ENUM_CURRENT_SETTINGS, ref curr_resolution) != 0) {

                                        for (int index = 0; index < DispFreq.Res_Freq.Count; index++) {
                                            Resulution_Freq item = new Resulution_Freq();
                                            item = DispFreq.Res_Freq[index];
                                            if ((item.bit == curr_resolution.dmBitsPerPel) && (item.freq == curr_resolution.dmDisplayFrequency) && (item.width == curr_resolution.dmPelsWidth) && (item.height == curr_resolution.dmPelsHeight)) {
                                                item.iMode = index;
                                                // Deduplication on the same four fields means at
                                                // most one entry can match. Its list position
                                                // becomes Resolution_Index on both the display
                                                // record and the monitor entry.
                                                current_resolution_index = index;
                                                break;
                                            }
                                        }
                                    }

                                    DispFreq.Resolution_Index = current_resolution_index;

                                    A_MonitorDev.SELTEVIAMonitorFreq = DispFreq;
                                    A_MonitorDev.Resolution_Index = current_resolution_index;


                                    // When the current-settings call returned 0, this frequency
                                    // comes from the freshly created DEVMODE rather than from the
                                    // device.
                                    A_MonitorDev.Current_Freq = curr_resolution.dmDisplayFrequency;


                                    MonitorDev.Add(A_MonitorDev);



                                    // Reads index 0, not the entry just added, so when several
                                    // monitors match, Monitor_Model keeps the first one in
                                    // MonitorDev.
                                    Monitor_Model = MonitorDev[0].SELTEVIAMonitorFreq.DisplayName;



                                    // Leaves only the switch. Both loops carry on, so every
                                    // matching monitor on every adapter is added.
                                    break;
                            }
                        }
                        // EnumDisplayDevices needs cb to hold the structure size on each call, so
                        // cb is restored before the next monitor query.
                        ddMon.cb = System.Runtime.InteropServices.Marshal.SizeOf(ddMon);
                    }

                    // The same size reset for the adapter structure before the outer loop asks for
                    // the next adapter.
                    Monitor.cb = System.Runtime.InteropServices.Marshal.SizeOf(Monitor);
                }
            } catch {


            }

            return Monitor_Model;
        }

        /// <summary>
        /// Turns a trimmed hardware ID into a model name and returns an empty string for unknown
        /// IDs. Some IDs share a name: GBT270F with GBT2715, and GBT2716 with GBT2710.
        /// </summary>
        public string Map_Model(string display_name) {
            switch (display_name) {
                case "GBT2708":
                    return "G27F";
                case "GBT271B":
                    return "G27F 2";
                case "GBT2709":
                    return "G27Q";
                case "GBT270A":
                    return "G27FC";
                case "GBT270B":
                    return "G27QC";
                case "GBT270C":
                    return "M27F";
                case "GBT270D":
                    return "M27Q";
                case "GBT270F":
                    return "G27FC A";

                case "GBT2711":
                    return "M27FC";
                case "GBT2712":
                    return "M27QC";

                case "GBT2713":
                    return "M27F A";
                case "GBT2714":
                    return "M27Q X";
                case "GBT2715":
                    return "G27FC A";

                case "GBT2716":
                case "GBT2710":


                    return "G27QC A";

                case "GBT271A":
                    return "M27U";
                case "GBT3200":
                    return "G32QC";
                case "GBT3209":
                    return "M32UC";

                case "GBT2402":
                    return "G24F";
                case "GBT2403":
                    return "G24F 2";

                case "GBT3203":
                    return "M32Q";
                case "GBT2800":
                    return "M28U";

                case "GBT3204":
                    return "M32U";

                case "GBT3205":

                    return "M32QC";
                case "GBT3206":
                    return "G32QC A";

                case "GBT3402":
                    return "M34WQ";

                case "GBT3404":
                    return "M34WQ 2";
                case "GBT2718":
                    return "M27Q P";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Binds the shared device state to one monitor entry and reads a value back from it.
        /// via_or_realtek picks the path: 0 uses via_dev_handle, 1 uses realtek_handle and 2 uses
        /// genesys_handle. A zero pointer, a -1 handle or any other selector returns the entry
        /// unchanged. On a usable path, the chip model goes into Soc_model and the shared
        /// Soc_Model, Soc_num comes from GetOSD, and ModelName shows the model.
        /// </summary>
        public All_Monitor Set_soc_num(All_Monitor A_MonitorDev, byte value) {


            if (A_MonitorDev.via_or_realtek == 0) {
                if (A_MonitorDev.via_dev_handle != System.IntPtr.Zero) {
                    // GetSocModel_VIA also assigns the shared dev, so the product-ID read just
                    // below already uses this monitor's handle.
                    A_MonitorDev.Soc_model = GetSocModel_VIA(A_MonitorDev.via_dev_handle);

                    if ((A_MonitorDev.Soc_model == "G27Q") || (A_MonitorDev.Soc_model == "G27F")) {
                        Soc_ProductID = GetProductID_VIA(dev);
                    }
                    Soc_Model = A_MonitorDev.Soc_model;
                    dev = A_MonitorDev.via_dev_handle;

                    // GetOSD chooses its path from VIA_RealTek, so the field is set before the
                    // SetOSD/GetOSD pair.
                    VIA_RealTek = 0;
                    // A three-byte command made of a two-byte code plus the caller's value is
                    // written with SetOSD. The same buffer then goes to GetOSD with count 2, so
                    // only the two code bytes are sent for the read-back.
                    byte[] ary = new byte[3];
                    ary[0] = 0xe0;
                    ary[1] = 0x64;
                    ary[2] = value;
                    SetOSD(3, ary);


                    A_MonitorDev.Soc_num = GetOSD(2, ary);

                    string szOut = A_MonitorDev.Soc_model.ToString();
                    // Shows the model text up to its first underscore: "ABC_12" becomes "ABC", and
                    // text with no underscore is shown whole. ModelName is a WPF control, so this
                    // method must run on the UI thread.
                    int iRemoved = szOut.IndexOf("_");

                    if (iRemoved != -1) {
                        szOut = szOut.Substring(0, iRemoved);
                    }

                    ModelName.Content = szOut;
                }
            }
            else if (A_MonitorDev.via_or_realtek == 1) {
                if (A_MonitorDev.realtek_handle != -1) {
                    // HID_i2cwrite and HID_i2cread take no handle argument, so the device is
                    // opened before the model query and the GetOSD read.
                    Open_mutiHID(A_MonitorDev.realtek_handle);
                    A_MonitorDev.Soc_model = GetSocModel_Realtek(A_MonitorDev.realtek_handle);
                    Soc_Model = A_MonitorDev.Soc_model;

                    VIA_RealTek = 1;
                    byte[] ary = new byte[3];
                    ary[0] = 0xe0;
                    ary[1] = 0x64;
                    ary[2] = value;
                    SetOSD(3, ary);

                    A_MonitorDev.Soc_num = GetOSD(2, ary);

                    string szOut = A_MonitorDev.Soc_model.ToString();
                    int iRemoved = szOut.IndexOf("_");

                    if (iRemoved != -1) {
                        szOut = szOut.Substring(0, iRemoved);
                    }

                    ModelName.Content = szOut;
                }
            }
            else if (A_MonitorDev.via_or_realtek == 2) {//genesys
                if (A_MonitorDev.genesys_handle != -1) {
                    // On this path the handle goes into dev_genesys, which GetOSD passes to
                    // Gen_GetOSD. No SetOSD write comes before the read-back.
                    VIA_RealTek = 2;

                    dev_genesys = A_MonitorDev.genesys_handle;
                    A_MonitorDev.Soc_model = GetSocModel_Genesys(A_MonitorDev.genesys_handle);
                    Soc_Model = A_MonitorDev.Soc_model;

                    byte[] ary = new byte[3];
                    ary[0] = 0xe0;
                    ary[1] = 0x64;
                    ary[2] = 5;

                    A_MonitorDev.Soc_num = GetOSD(2, ary);
                    string szOut = A_MonitorDev.Soc_model.ToString();
                    int iRemoved = szOut.IndexOf("_");

                    if (iRemoved != -1) {
                        szOut = szOut.Substring(0, iRemoved);
                    }

                    ModelName.Content = szOut;
                }
            }
            return A_MonitorDev;
        }

        // Retrieve the SoC model of the monitor
        public string GetSocModel_Genesys(int iHandle) {


            // Six fixed request bytes sit at the front of a zeroed 36-byte buffer. The whole
            // buffer is copied to native memory, but Gen_GetOSD is told to send 6 bytes and reads
            // a 36-byte reply into Readptr.
            byte[] ary = new byte[36];
            byte[] Read_Reg = new byte[36];

            Array.Clear(ary, 0, 36);
            Array.Clear(Read_Reg, 0, 36);

            ary[0] = (byte)0x6e;
            ary[1] = (byte)0x51;
            ary[2] = (byte)0x83;
            ary[3] = (byte)0x01;
            ary[4] = (byte)0xe0;
            ary[5] = (byte)0x5e;

            int size_ntptr = Marshal.SizeOf(ary[0]) * ary.Length;

            IntPtr ptr = Marshal.AllocHGlobal(size_ntptr);
            IntPtr Readptr = Marshal.AllocHGlobal(36);

            byte[] bTmp = new byte[36];
            try {
                Marshal.Copy(ary, 0, ptr, ary.Length);

                // Sleeps 150 ms before and after the exchange, so each call blocks the calling
                // thread for at least 300 ms.
                Thread.Sleep(150);

                Gen_GetOSD(iHandle, ptr, 6, Readptr, 36);

                Thread.Sleep(150);

                Marshal.Copy(Readptr, bTmp, 0, 36);

                byte[] bTmp1 = new byte[50];


                int index = 0;


                // The model text starts at reply byte 7 and runs to the first zero byte; a zero at
                // byte 7 gives an empty string. If bytes 7 through 35 are all non-zero, the index
                // runs past the 36-byte array, and the catch returns "".
                while (bTmp[7 + index] != 0) {
                    bTmp1[index] = bTmp[7 + index];
                    index++;
                }
                bTmp1[index] = 0;

                return System.Text.Encoding.ASCII.GetString(bTmp1, 0, index);
            } catch {

            }
            return "";
        }
        // Retrieve the SoC model of the monitor
        public string GetSocModel_VIA(System.IntPtr via_dev) {
            // Sets the shared dev handle as a side effect, and later path-0 GetOSD calls use that
            // handle.
            dev = via_dev;

            byte[] ary = new byte[36];
            byte[] Read_Reg = new byte[36];

            Array.Clear(ary, 0, 36);
            Array.Clear(Read_Reg, 0, 36);

            ary[0] = (byte)0x6e;
            ary[1] = (byte)0x51;
            ary[2] = (byte)0x83;
            ary[3] = (byte)0x01;
            ary[4] = (byte)0xe0;
            ary[5] = (byte)0x5e;

            int size_ntptr = Marshal.SizeOf(ary[0]) * ary.Length;

            IntPtr ptr = Marshal.AllocHGlobal(size_ntptr);

            try {
                Marshal.Copy(ary, 0, ptr, 6);

                // The first control transfer sends the 6-byte request. After the buffer is zeroed,
                // the second transfer reads 36 bytes into the same native buffer, and the method
                // waits 500 ms before copying them out.
                G_usb_control_msg(dev, 0x40, 0xB2, 0, 0x0, ptr, 6, 1000);
                Thread.Sleep(100);
                Array.Clear(ary, 0, 36);
                // Zeroing the native buffer before the read means bytes the device leaves unfilled
                // stay zero and are not left over from the request.
                Marshal.Copy(ary, 0, ptr, ary.Length);
                byte[] bTmp = new byte[36];
                G_usb_control_msg(dev, 0xc0, MTK_I2C, 0X0, 0X6F, ptr, 36, 1000);
                Thread.Sleep(500);
                Marshal.Copy(ptr, bTmp, 0, 36);

                byte[] bTmp1 = new byte[50];


                int index = 0;
                int H_index = 7;

                // When MTK_I2C is 163, the model text starts one byte earlier, at byte 6. GetOSD
                // shifts its value bytes by one in the same case.
                if (MTK_I2C == 163) {
                    H_index = 6;
                }
                while (bTmp[H_index + index] != 0) {
                    bTmp1[index] = bTmp[H_index + index];
                    index++;
                }
                bTmp1[index] = 0;

                return System.Text.Encoding.ASCII.GetString(bTmp1, 0, index);
            } catch {

            }
            return "";
        }


        // Retrieve the SoC model of the monitor
        public string GetSocModel_Realtek(System.Int32 real_dev) {
            byte[] ary = new byte[36];
            byte[] Read_Reg = new byte[36];

            Array.Clear(ary, 0, 36);
            Array.Clear(Read_Reg, 0, 36);
            byte[] bTmp1 = new byte[50];

            int onoff = 1;
            int tries = 0;
            IntPtr Readptr = Marshal.AllocHGlobal(50);
            try {
                // At most three write/read pairs, as in GetOSD, so an unplugged bridge does not hold
                // the caller.
                while ((onoff == 1) && (tries++ < 3)) {


                    // This frame has no leading address byte; 0x6e goes to HID_i2cwrite as a
                    // separate argument. Byte 5 is the checksum from Calculate_XOR_CheckSum called
                    // with the buffer and length 5.
                    ary[0] = (byte)0x51;
                    ary[1] = (byte)0x83;
                    ary[2] = (byte)0x01;
                    ary[3] = (byte)0xe0;
                    ary[4] = (byte)0x5e;

                    ary[5] = Calculate_XOR_CheckSum(ary, 5);


                    int size_ntptr = Marshal.SizeOf(ary[0]) * ary.Length;

                    IntPtr ptr = Marshal.AllocHGlobal(size_ntptr);

                    // All 36 buffer bytes are copied and written, so the zeros after the checksum
                    // are sent as well.
                    Marshal.Copy(ary, 0, ptr, size_ntptr);
                    int ret_value = HID_i2cwrite(ptr, (byte)size_ntptr, 0x6e, 0x00);

                    // A non-zero return counts as a failed write. The device is looked up again
                    // with the fixed IDs passed to Get_mutiHID, opened if the lookup is non-zero,
                    // and the write is tried once more. The retry's result is not checked; the
                    // reply test below decides whether to loop.
                    if (ret_value != 0) {



                        dev_realtek = Get_mutiHID(0x0bda, 0x1100);

                        if (dev_realtek != 0) {
                            Open_mutiHID(0);

                        }
                        ret_value = HID_i2cwrite(ptr, (byte)size_ntptr, 0x6e, 0x00);

                    }

                    Thread.Sleep(150);

                    // Reads the reply into the 50-byte Readptr and asks for size_ntptr, that is
                    // 36, bytes.
                    ret_value = HID_i2cread(0X51, 1, Readptr, (byte)size_ntptr, 0x6e/*slaveAddr*/, 0x00, 100);

                    Thread.Sleep(150);

                    Marshal.Copy(Readptr, bTmp1, 0, 50);

                    // A reply is accepted when byte 0 is non-zero and byte 3 is not 0x50;
                    // otherwise the write/read pair repeats. After the third try, the last reply
                    // is parsed even if it failed this test.
                    if ((bTmp1[3] != 0x50) && (bTmp1[0] != 0x00)) {
                        onoff = 0;

                    }
                }
                byte[] bTmp2 = new byte[50];

                int index = 0;


                // The text runs from byte 7 until the first byte outside 0x20 to 0x7F, not until a
                // zero byte. A reply whose bytes stay in that range up to the end of the 50-byte
                // array overruns it, and the catch returns "".
                while ((bTmp1[7 + index] >= 0x20) && (bTmp1[7 + index] <= 0x7f)) {
                    bTmp2[index] = bTmp1[7 + index];
                    index++;
                }
                bTmp2[index] = 0;

                return System.Text.Encoding.ASCII.GetString(bTmp2, 0, index);
            } catch {

            }
            return "";
        }



        //=====================================================================================================================================


        //##############################################################################
        //# DPI Initial & Member Function 												   #
        //##############################################################################


        // Check whether the mouse DPI setting is supported
        public unsafe void dpi_support_func() {
            // Initialises the mouse DPI export, then asks about DPI support through a pointer to a
            // local flag, which is why the method is unsafe. Mouse_DPI_Support becomes 1 or 0; if
            // either export throws, it keeps its previous value.
            try {
                dllexp_InitialMouseDPI();
                bool val = false;

                dllexp_SupportMouseDPI(&val);

                if (val) {
                    Mouse_DPI_Support = 1;
                } else {
                    Mouse_DPI_Support = 0;

                }
            } catch {
            }
        }


        //##############################################################################
        //# Registry Path Function 													   #
        //##############################################################################

        public void Set_ENCKey(string x) {


            // Stores x as the ENC string value under a fixed HKLM subkey. OpenSubKey does not
            // create the key, so nothing is written when the key is absent. Failures such as
            // lacking write access to HKLM are caught and dropped, so the caller gets no sign that
            // the value was not saved.
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine;
            string subkey = @"Software\Norrano\AppCenter\Apinfo\OSDSidekick";
            try {
                rk = rk.OpenSubKey(subkey, true);
                if (rk != null) {
                    rk.SetValue("ENC", x);
                }
            } catch (Exception v) {

            } finally {
                if (rk != null)
                    rk.Close();
            }
        }

        /// <summary>
        /// Same pattern as Set_ENCKey for the NC value, which NCLevelKey reads back.
        /// </summary>
        public void Set_NCLevelKey(string x) {
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine;
            string subkey = @"Software\Norrano\AppCenter\Apinfo\OSDSidekick";
            try {
                rk = rk.OpenSubKey(subkey, true);
                if (rk != null) {
                    rk.SetValue("NC", x);
                }
            } catch (Exception v) {

            } finally {
                if (rk != null)
                    rk.Close();
            }
        }

        /// <summary>
        /// Same pattern for the DSP value, which DSPKey reads back.
        /// </summary>
        public void Set_DSPKey(string x) {
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine;
            string subkey = @"Software\Norrano\AppCenter\Apinfo\OSDSidekick";
            try {
                rk = rk.OpenSubKey(subkey, true);
                if (rk != null) {
                    rk.SetValue("DSP", x);
                }
            } catch (Exception v) {

            } finally {
                if (rk != null)
                    rk.Close();
            }
        }

        //##############################################################################
        public string ENCKey() {
            // Opens the subkey read-only and returns "" when the key or the ENC value is absent. A
            // value of another registry type also gives "", because the string cast throws and the
            // catch leaves value unchanged.
            string value = "";
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine;
            string subkey = @"Software\Norrano\AppCenter\Apinfo\OSDSidekick";
            try {
                rk = rk.OpenSubKey(subkey);
                if (rk != null) {
                    value = (string)rk.GetValue("ENC", "");
                }
            } catch (Exception v) {

            } finally {
                if (rk != null)
                    rk.Close();
            }

            return value;
        }


        //##############################################################################
        public string NCLevelKey() {
            // Reads the NC value in the same way as ENCKey, with the same "" results.
            string value = "";
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine;
            string subkey = @"Software\Norrano\AppCenter\Apinfo\OSDSidekick";
            try {
                rk = rk.OpenSubKey(subkey);
                if (rk != null) {
                    value = (string)rk.GetValue("NC", "");
                }
            } catch (Exception v) {

            } finally {
                if (rk != null)
                    rk.Close();
            }

            return value;
        }
        //##############################################################################
        public string DSPKey() {
            // Reads the DSP value in the same way as ENCKey.
            string value = "";
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine;
            string subkey = @"Software\Norrano\AppCenter\Apinfo\OSDSidekick";
            try {
                rk = rk.OpenSubKey(subkey);
                if (rk != null) {
                    value = (string)rk.GetValue("DSP", "");
                }
            } catch (Exception v) {

            } finally {
                if (rk != null)
                    rk.Close();
            }

            return value;
        }



        //##############################################################################
        //# OSD function  															   #
        //##############################################################################

        // Retrieve the value of a specific OSD setting
        public ushort GetOSD(int count, byte[] ary) {
            // Sends a read request made from the first count bytes of ary and returns a 16-bit
            // value built from two reply bytes, high byte first. VIA_RealTek picks the path: 1
            // uses HID I2C on dev_realtek, 0 uses control transfers on dev, 2 uses Gen_GetOSD on
            // dev_genesys. The result is 0 when dev_realtek is -1, dev is zero or the selector has
            // another value. Above a count of 31, the frame no longer fits in 36 bytes.
            byte[] ary1 = new byte[36];
            byte[] Read_Reg;

            ushort result = 0;
            Read_Reg = new byte[36];
            Array.Clear(ary1, 0, 36);
            Array.Clear(Read_Reg, 0, 36);
            int index;

            if (VIA_RealTek == 1) {
                if (dev_realtek != -1) {
                    byte[] bTmp = new byte[12];
                    int onoff = 1;
                    int tries = 0;
                    // Repeats the write/read pair until the reply has a non-zero first byte and
                    // byte 3 is not 0x50, at most three times, so an unplugged device does not
                    // hold the caller; the last reply read is then used.
                    while ((onoff == 1) && (tries++ < 3)) {
                        // Path-1 frame: fixed byte 0x51, then 0x81 + count, then 0x01, then the
                        // command bytes, then a checksum computed with length 3 + count. For count
                        // 2 and ary {0xe0, 0x0b}, the frame starts 51 83 01 e0 0b.
                        ary1[0] = (byte)0x51;
                        ary1[1] = (byte)((byte)0x81 + (byte)count);
                        ary1[2] = 0x01;
                        for (index = 0; index < (count); index++) {
                            ary1[3 + index] = ary[index];
                        }
                        ary1[3 + index] = Calculate_XOR_CheckSum(ary1, (uint)3 + (uint)count);
                        int size_ntptr = Marshal.SizeOf(ary1[0]) * ary1.Length;

                        IntPtr ptr1 = Marshal.AllocHGlobal(size_ntptr);

                        Marshal.Copy(ary1, 0, ptr1, size_ntptr);
                        // Writes the whole 36-byte buffer. On a non-zero return, the handle is
                        // reopened and the write is retried once.
                        int ret_value = HID_i2cwrite(ptr1, (byte)size_ntptr, 0x6e, 0x00);
                        if (ret_value != 0) {
                            Open_mutiHID(dev_realtek);

                            ret_value = HID_i2cwrite(ptr1, (byte)size_ntptr, 0x6e, 0x00);
                        }


                        Thread.Sleep(150);

                        // The reply is read into the same native buffer over the request, and only
                        // its first 12 bytes are examined.
                        ret_value = HID_i2cread(0X51, 1, ptr1, (byte)size_ntptr, 0x6e/*slaveAddr*/, 0x00, 100);

                        Thread.Sleep(150);

                        Marshal.Copy(ptr1, bTmp, 0, 12);



                        if ((bTmp[3] != 0x50) && (bTmp[0] != 0x00)) {
                            onoff = 0;

                        }
                    }
                    BitConverter.ToString(bTmp);
                    // Value is byte 8 × 256 + byte 9; 0x01 and 0x2C there give 300.
                    result = bTmp[8];
                    result = (ushort)(result << 8);
                    result = (ushort)(result + bTmp[9]);
                }
            } else if ((VIA_RealTek == 0) || (VIA_RealTek == 2)) {
                // Paths 0 and 2 put one extra leading byte in the frame, so command bytes start at
                // index 4 and the checksum sits at 4 + count. For count 2, byte 2 becomes 0x83.
                // Only the first count + 4 bytes are copied to native memory and sent.
                ary1[0] = (byte)0x6e;
                ary1[1] = (byte)0x51;
                ary1[2] = (byte)((byte)0x81 + (byte)count);
                ary1[3] = 0x01;
                for (index = 0; index < (count); index++) {
                    ary1[4 + index] = ary[index];
                }
                ary1[4 + index] = Calculate_XOR_CheckSum(ary1, (uint)4 + (uint)count);
                int size_ntptr = Marshal.SizeOf(ary1[0]) * ary1.Length;

                IntPtr ptr1 = Marshal.AllocHGlobal(size_ntptr);

                Marshal.Copy(ary1, 0, ptr1, (count + 4));

                byte[] bTmp = new byte[12];
                if (VIA_RealTek == 0) {
                    // Without a control-transfer handle the method returns 0 at once and does not
                    // touch the device.
                    if (dev == IntPtr.Zero) {
                        return 0;
                    } else {


                        G_usb_control_msg(dev, 0x40, 0xB2, 0, 0x0, ptr1, count + 4, 1000);
                        Thread.Sleep(50);
                        // Clears the first 12 native bytes before the read, so bytes the device
                        // does not return read as zero, and a failed read yields 0 instead of
                        // echoing the request.
                        Array.Clear(ary1, 0, 36);
                        Marshal.Copy(ary1, 0, ptr1, 12);

                        G_usb_control_msg(dev, 0xc0, MTK_I2C, 0X0, 0X6F, ptr1, 12, 1000);
                        Thread.Sleep(150);

                        Marshal.Copy(ptr1, bTmp, 0, 12);

                    }
                }


                if (VIA_RealTek == 2) {
                    // Path 2 reads into its own buffer. It passes count + 4 request bytes and a
                    // 12-byte reply length and pauses 80 ms on each side.
                    IntPtr Readptr_Gen = Marshal.AllocHGlobal(36);
                    Thread.Sleep(80);
                    Gen_GetOSD(dev_genesys, ptr1, count + 4, Readptr_Gen, 12);
                    Thread.Sleep(80);
                    Marshal.Copy(Readptr_Gen, bTmp, 0, 12);
                }

                BitConverter.ToString(bTmp);

                // Paths 0 and 2 take the value from bytes 9 and 10, or from bytes 8 and 9 when
                // MTK_I2C is 163. Bytes 0x00 and 0x64 there give 100.
                int result_index = 9;
                //for m99x hdmi order is diff
                if (MTK_I2C == 163) {
                    result_index = 8;

                }

                result = bTmp[result_index];
                result = (ushort)(result << 8);
                result = (ushort)(result + bTmp[result_index + 1]);
            }


            return result;
        }

        //**********************************************
        //Get Current ENC_MODE
        //**********************************************
        public uint GetCurrentENC_MODE() {
            uint result;

            // Reads the ENC mode from the native register store. The NC and DSP readers below do
            // the same with their own WIN_REG_ID values.
            result = dllexp_GetRegValue((uint)WIN_REG_ID.CMEDIA_VALUE_ENC_MODE);


            return result;
        }


        //**********************************************
        //Get NC Level
        //**********************************************
        public uint GetCurrentNC_LEVEL() {
            uint result;

            result = dllexp_GetRegValue((uint)WIN_REG_ID.CMEDIA_VALUE_NC_LEVEL);

            return result;
        }

        //**********************************************
        //Get Current ANC_MODE
        //**********************************************
        public uint GetCurrentDSP_MODE() {
            uint result;

            result = dllexp_GetRegValue((uint)WIN_REG_ID.CMEDIA_VALUE_DSP_MODE);

            return result;
        }


        //**********************************************
        //Show Current ENC_MODE
        //**********************************************
        public void GetCurrentENC_MODE_show(ushort sel) {
            // Acts only when cmedia_support is 1. All three mode buttons are reset to Col_Sel's
            // Background brush, with white labels and hidden on-markers. The chosen one then gets
            // Col_Sel's Foreground brush and its marker: 0 is Mic_monitor, 1 is Mic_user, 2 is
            // Headset. Any other value leaves all three unselected.
            if ((cmedia_support) == 1) {
                Mic_user.Background = Mic_monitor.Background = Headset.Background = Col_Sel.Background;
                Mic_user.Foreground = Mic_monitor.Foreground = Headset.Foreground = Col_Sel.Background;
                headset_mic1.Foreground = mic2.Foreground = mic3.Foreground = System.Windows.Media.Brushes.White;
                headset_mic1_on.Visibility = mic2_on.Visibility = mic3_on.Visibility = System.Windows.Visibility.Hidden;

                switch (sel) {
                    case 0:
                        Mic_monitor.Background = Col_Sel.Foreground;
                        Mic_monitor.Foreground = Col_Sel.Foreground;
                        mic3.Foreground = Col_Sel.Foreground;
                        mic3_on.Visibility = System.Windows.Visibility.Visible;
                        break;

                    case 1:
                        Mic_user.Background = Col_Sel.Foreground;
                        Mic_user.Foreground = Col_Sel.Foreground;
                        mic2.Foreground = Col_Sel.Foreground;
                        mic2_on.Visibility = System.Windows.Visibility.Visible;
                        break;

                    case 2:
                        Headset.Background = Col_Sel.Foreground;
                        Headset.Foreground = Col_Sel.Foreground;
                        headset_mic1.Foreground = Col_Sel.Foreground;
                        headset_mic1_on.Visibility = System.Windows.Visibility.Visible;
                        break;

                    default:
                        break;
                }
            }
        }

        //**********************************************
        //Show Current NC_LEVEL
        //**********************************************
        public void GetCurrentNC_LEVEL_show(uint sel) {
            // Same reset-then-highlight scheme for the five noise-cancelling levels, keyed by
            // WIN_ENC_NC values; an unmatched value leaves every level unhighlighted.
            if ((cmedia_support) == 1) {
                VeryStrong.Background = Strong.Background = MediumNC.Background = Week.Background = VeryWeek.Background = Col_Sel.Background;
                VeryStrong.Foreground = Strong.Foreground = MediumNC.Foreground = Week.Foreground = VeryWeek.Foreground = Col_Sel.Background;
                Vh.Foreground = H.Foreground = Med.Foreground = Low.Foreground = Vl.Foreground = System.Windows.Media.Brushes.White;

                switch (sel) {
                    case (uint)WIN_ENC_NC.ENC_NC_VERY_WEEK:

                        VeryWeek.Background = Col_Sel.Foreground;
                        VeryWeek.Foreground = Col_Sel.Foreground;
                        Vl.Foreground = Col_Sel.Foreground;
                        break;

                    case (uint)WIN_ENC_NC.ENC_NC_WEEK:
                        Week.Background = Col_Sel.Foreground;
                        Week.Foreground = Col_Sel.Foreground;
                        Low.Foreground = Col_Sel.Foreground;
                        break;

                    case (uint)WIN_ENC_NC.ENC_NC_MEDIUM:
                        MediumNC.Background = Col_Sel.Foreground;
                        MediumNC.Foreground = Col_Sel.Foreground;
                        Med.Foreground = Col_Sel.Foreground;
                        break;

                    case (uint)WIN_ENC_NC.ENC_NC_STRONG:
                        Strong.Background = Col_Sel.Foreground;
                        Strong.Foreground = Col_Sel.Foreground;
                        H.Foreground = Col_Sel.Foreground;
                        break;

                    case (uint)WIN_ENC_NC.ENC_NC_VERY_STRONG:
                        VeryStrong.Background = Col_Sel.Foreground;
                        VeryStrong.Foreground = Col_Sel.Foreground;
                        Vh.Foreground = Col_Sel.Foreground;
                        break;

                    default:
                        break;
                }
            }
        }
        //**********************************************
        //Show Current ANC_MODE
        //**********************************************
        public void GetCurrentDSP_MODE_show(uint sel) {
            if ((cmedia_support) == 1) {
                // Only DSP_MODE_ANC_OFF highlights the off button; every other mode value
                // highlights the on button.
                if (sel == (uint)WIN_DSP_MODE.DSP_MODE_ANC_OFF) {
                    ANC_off.Background = Col_Sel.Foreground;
                    ANC_on.Background = Col_Sel.Background;
                } else {
                    ANC_on.Background = Col_Sel.Foreground;
                    ANC_off.Background = Col_Sel.Background;
                }
            }
        }
        //**********************************************

        //Show Current Brightness
        public void GetCurrentBrightness_show(ushort value) {
            // A slider coerces Value into its Minimum to Maximum range, so a device value outside
            // that range shows at the nearest end.
            Brightness_Slider.Value = value;
        }

        //Get Current Brightness
        public ushort GetCurrentBrightness() {
            // Sends a one-byte command with count 1, so GetOSD's length byte is 0x82. Contrast and
            // sharpness differ only in this code byte.
            byte[] ary = new byte[3];
            ary[0] = (byte)0x10;

            return GetOSD(1, ary);
        }

        //**********************************************
        //Show Current contrast
        public void GetCurrentContrast_show(ushort value) {
            Contrast_Slider.Value = value;
        }

        //Get Current contrast
        public ushort GetCurrentContrast() {
            byte[] ary = new byte[3];
            ary[0] = (byte)0x12;

            return GetOSD(1, ary);
        }
        //**********************************************
        //Show Current Sharpness
        public void GetCurrentSharpness_show(ushort value) {
            Sharpness_Slider.Value = value;
        }

        //Get Current Sharpness
        public ushort GetCurrentSharpness() {
            byte[] ary = new byte[3];
            ary[0] = (byte)0x87;

            return GetOSD(1, ary);
        }

        //**********************************************
        //Show Current SuperResolution
        public void GetCurrentSuperResolution_show(ushort value) {
            SuperResolution_Slider.Value = value;
        }

        //Get Current SuperResolution
        public ushort GetCurrentSuperResolution() {
            byte[] ary = new byte[3];
            // Two-byte command sent with count 2, so the length byte is 0x83. The remaining
            // readers use the same form with a different second byte.
            ary[0] = (byte)0xe0;
            ary[1] = (byte)0x0d;

            return GetOSD(2, ary);
        }
        //**********************************************
        //Show Current LowBlueLight
        public void GetCurrentLowBlueLight_show(ushort value) {
            LowBlueLight_Slider.Value = value;
        }

        //Get Current LowBlueLight
        public ushort GetCurrentLowBlueLight() {
            byte[] ary = new byte[3];
            ary[0] = (byte)0xe0;
            ary[1] = (byte)0x0b;

            return GetOSD(2, ary);
        }
        //**********************************************
        //Show Current BlackEQ
        public void GetCurrentBlackEQ_show(ushort value) {

            BlackeQ_Slider.Value = value;
        }

        //Get Current BlackEQ
        public ushort GetCurrentBlackEQ() {
            byte[] ary = new byte[3];
            ary[0] = (byte)0xe0;
            ary[1] = (byte)0x02;

            return GetOSD(2, ary);
        }

        //**********************************************
        //Show Current Color Temperature
        public void GetCurrentColorTemperature_show(ushort value) {
            // The device value is used directly as the Color_temp item index, so the combo box's
            // item order must match the device's numbering.
            Color_temp.SelectedIndex = value;
        }
        //Get Current ColorTemperature
        public ushort GetCurrentColorTemperature() {
            byte[] ary = new byte[3];
            ary[0] = (byte)0xe0;
            ary[1] = (byte)0x03;

            return GetOSD(2, ary);
        }
        //**********************************************
        //Show Current Gamma
        public void GetCurrentGamma_show(byte value) {
            Gamma.SelectedIndex = value;
        }

        //Get Current Gamma
        public byte GetCurrentGamma() {

            byte[] ary = new byte[3];
            ary[0] = (byte)0xe0;
            ary[1] = (byte)0x07;

            ushort cMD_ID = GetOSD(2, ary);
            // Keeps only the low four bits of the low byte: 0x0123 becomes 0x23 and then 3, which
            // GetCurrentGamma_show uses as the Gamma item index.
            byte value = (byte)cMD_ID;
            value = (byte)(value & 0xf);
            return value;
        }
        //**********************************************
        //Show Current ColorVibrance
        public void GetCurrentColorVibrance_show(ushort value) {

            Color_Slider.Value = value;
        }

        //Get Current ColorVibrance
        public ushort GetCurrentColorVibrance() {
            byte[] ary = new byte[3];
            ary[0] = (byte)0xe0;
            ary[1] = (byte)0x08;
            return GetOSD(2, ary);
        }

        //**********************************************
        //Show Current DyacOn
        public void GetCurrentDyacOn_show(ushort value) {
            // A value of 0 highlights off, hides aim_cover, re-enables Brightness_Slider and greys
            // aim_label. Any non-zero value highlights on, dims off to 40% opacity, shows
            // aim_cover and disables Brightness_Slider, so brightness cannot be dragged while the
            // mode is on.
            if (value == 0) {
                DyAC_OnOff_off.Background = Col_Sel.Foreground;
                DyAC_OnOff_off.Opacity = 1;

                DyAC_OnOff_on.Background = Col_Sel.Background;
                aim_cover.Visibility = System.Windows.Visibility.Hidden;
                Brightness_Slider.IsEnabled = true;
                aim_label.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            } else {
                DyAC_OnOff_on.Background = Col_Sel.Foreground;
                DyAC_OnOff_on.Opacity = 1;

                DyAC_OnOff_off.Background = Col_Sel.Background;
                DyAC_OnOff_off.Opacity = 0.4;
                aim_cover.Visibility = System.Windows.Visibility.Visible;
                Brightness_Slider.IsEnabled = false;
                aim_label.Foreground = Col_Sel.Foreground;
            }
        }

        //Get Current DyacOn
        public ushort GetCurrentDyacOn() {
            // Same two-byte read form; GetCurrentDyacOn_show only tells zero from non-zero.
            byte[] ary = new byte[3];
            ary[0] = (byte)0xe0;
            ary[1] = (byte)0x0a;

            return GetOSD(2, ary);
        }

        //**********************************************
    }
}
