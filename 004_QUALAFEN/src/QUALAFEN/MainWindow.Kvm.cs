/*
 * Handles the KVM side of the main window. A native window hook watches for device-change
 * messages, re-detects the USB device through VIALib, and arms timerK and the kvm_e flag so that
 * KVM_show refreshes the B/C side images about a second later. The B/C switch button, the two
 * input combo boxes and TC_Click talk to the device through small helpers. Each helper fills a
 * three-byte buffer, with the first two bytes fixed per setting and the third holding the value
 * for writes, and passes it to GetOSD with 0x2 or to SetOSD with 0x3. The switch and combo
 * handlers return early while BC_Enable is 0, and timer1 is stopped around device changes and side
 * switches and restarted only when timer1_is_running is 1. The remaining handlers are hover and
 * mouse-capture effects that move controls between full and 0.4 opacity and between highlight and
 * grey text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Forms;



namespace QUALAFEN
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Native VIALib entry points, all Cdecl. WndProc calls init, find_busses and find_devices
        /// in that order before G_Check_Device, whose returned pointer is read only at element 0 as
        /// a device handle, zero when nothing matched.
        /// </summary>
        [DllImport("VIALib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void G_usb_init();
        [DllImport("VIALib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 G_usb_find_busses();
        [DllImport("VIALib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 G_usb_find_devices();
        [DllImport("VIALib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IntPtr* G_Check_Device(ushort VID, ushort PID);

        /// <summary>
        /// Windows message id that WndProc compares against; any other message skips the
        /// re-detection work.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;   //on plug devices
        /// <summary>
        /// Handle of the VIA device; IntPtr.Zero means none was found. WndProc sets it and
        /// KVM_Win_on_Click copies it into the floating window.
        /// </summary>
        System.IntPtr dev = IntPtr.Zero;
        /// <summary>
        /// -1 marks "no RealTek device"; both this and the Genesys value are handed unchanged to
        /// the floating window.
        /// </summary>
        int dev_realtek = -1;
        int dev_genesys = -1;
        /// <summary>
        /// Flag, 1 or 0, telling KVM code here whether timer1 must be restarted after a device
        /// change; it is read here but set elsewhere.
        /// </summary>
        int timer1_is_running = 0;
        /// <summary>
        /// Disabled and enabled artwork for the B side, the C side and their connector icons,
        /// swapped as a set whenever the active side changes.
        /// </summary>
        ImageSource TypeB_Dis = null;
        ImageSource TypeB_EN = null;
        ImageSource TypeC_Dis = null;
        ImageSource TypeC_EN = null;
        ImageSource KVM_Dis = null;
        ImageSource KVM_EN = null;
        /// <summary>
        /// Background shown while the pointer is over or released on the switch button, and the
        /// background restored on leave and press.
        /// </summary>
        ImageSource KVMSW_hover_bk_img = null;
        ImageSource Picture_default_bk_img = null;

        /// <summary>
        /// Only its first character is inspected; 'M' is the one value that lets the switch button
        /// change sides.
        /// </summary>
        string Soc_Model = null;
        /// <summary>
        /// 0 selects the VIA branch of WndProc; any other value selects the RealTek branch.
        /// </summary>
        int VIA_RealTek = 0;
        /// <summary>
        /// While this is 0 the switch button and both input combo boxes ignore the mouse and
        /// selection changes.
        /// </summary>
        ushort BC_Enable = 0;
        public System.Windows.Threading.DispatcherTimer timer1;
        /// <summary>
        /// Polls Get_KVM_Status at the interval typed into kvm_sec while kvm_start reads "Stop".
        /// </summary>
        public System.Windows.Threading.DispatcherTimer timer99;
        /// <summary>
        /// The floating KVM window, with kvm_w_active set to 1 while it is open so a second click
        /// cannot open another one.
        /// </summary>
        KVMWindow kvm_w;
        int kvm_w_active = 0;
        /// <summary>
        /// One-second timer armed by WndProc after a device change; KVM_show stops it once it has
        /// updated the images.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer timerK;
        /// <summary>
        /// Set to 1 by WndProc when a device is present after a change; KVM_show does nothing while
        /// it is 0 and clears it after running.
        /// </summary>
        int kvm_e = 0;

        /// <summary>
        /// Hover handlers below raise a control to full opacity on enter and drop it to 0.4 on
        /// leave, using ARGB 255,125,125,125 as the resting grey text.
        /// </summary>
        private void Minute_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Minute.Opacity = 0.4;
        }

        private void Second_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Second.Opacity = 1;
        }

        private void Second_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Second.Opacity = 0.4;
        }

        /// <summary>
        /// Besides opacity, the counter groups colour their label with Col_Sel.Foreground, which
        /// serves as the highlight brush, and switch the cursor to Hand while hovered.
        /// </summary>
        private void counter_grp_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.counter_label.Foreground = this.Col_Sel.Foreground;
            this.counter_grp.Opacity = 1;
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void counter_grp_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.counter_label.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            this.counter_grp.Opacity = 0.4;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void counterlocation_grp_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.counterlocation_label.Foreground = this.Col_Sel.Foreground;
            this.counterlocation_grp.Opacity = 1;
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void counterlocation_grp_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.counterlocation_label.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            this.counterlocation_grp.Opacity = 0.4;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }


        private void Freq_Selection_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Freq.Foreground = Col_Sel.Foreground;
            this.Freq.Opacity = 1;
        }

        private void Freq_Selection_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Freq.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            this.Freq.Opacity = 0.4;
        }

        private void Resolution_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Resolution_label.Foreground = Col_Sel.Foreground;
            this.Resolution.Opacity = 1;
        }

        private void Resolution_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Resolution_label.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            this.Resolution.Opacity = 0.4;
        }


        /// <summary>
        /// LostMouseCapture fires when a drag of the slider ends, so the value label is set to
        /// white once the user lets go.
        /// </summary>
        private void Brightness_Slider_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Brightness_val.Foreground = System.Windows.Media.Brushes.White;
        }

        private void Contrast_Slider_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Contrast_val.Foreground = System.Windows.Media.Brushes.White;

        }

        private void Sharpness_Slider_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Sharpness_val.Foreground = System.Windows.Media.Brushes.White;
        }

        private void BlackeQ_Slider_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BlackeQ_val.Foreground = System.Windows.Media.Brushes.White;
        }

        private void Color_Slider_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Color_val.Foreground = System.Windows.Media.Brushes.White;
        }

        private void LowBlueLight_Slider_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LowBlueLight_val.Foreground = System.Windows.Media.Brushes.White;
        }

        private void SuperResolution_Slider_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            SuperResolution_val.Foreground = System.Windows.Media.Brushes.White;
        }

        /// <summary>
        /// The display-time slider has two labels, the number and its seconds unit, and both are
        /// set to white.
        /// </summary>
        private void display_time_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            display_time_val.Foreground = System.Windows.Media.Brushes.White;
            display_time_sec.Foreground = System.Windows.Media.Brushes.White;
        }
        /// <summary>
        /// The four profile arrow controls use the same 1 / 0.4 opacity hover pattern.
        /// </summary>
        private void up_priofile_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.up_priofile.Opacity = 1;
        }

        private void up_priofile_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.up_priofile.Opacity = 0.4;
        }

        private void left_priofile_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.left_priofile.Opacity = 1;
        }

        private void left_priofile_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.left_priofile.Opacity = 0.4;
        }

        private void down_priofile_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.down_priofile.Opacity = 1;
        }

        private void down_priofile_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.down_priofile.Opacity = 0.4;
        }

        private void right_priofile_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.right_priofile.Opacity = 1;
        }

        private void right_priofile_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.right_priofile.Opacity = 0.4;
        }

        /// <summary>
        /// Timer99 tick: reads the current brightness through GetCurrentBrightness and prints the
        /// number into kvm_get.
        /// </summary>
        public void Get_KVM_Status(object sender, EventArgs e)
        {
            int val = GetCurrentBrightness();
            this.kvm_get.Text = val.ToString();
        }
        /// <summary>
        /// Toggles polling by the button's own caption: "Stop" halts timer99 and "Start" (re)starts
        /// it.
        /// </summary>
        private void kvm_start_Click(object sender, RoutedEventArgs e)
        {
            string Content = this.kvm_start.Content.ToString();
            if (Content == "Stop")
            {
                this.timer99.Stop();
                this.kvm_start.Content = "Start";
            }

            if (Content == "Start")
            {
                try
                {
                    string val = this.kvm_sec.Text;
                    // The interval is parsed as Int16 milliseconds, so "500" gives a 500 ms tick
                    // and 32767 is the largest accepted value; text that fails to parse throws
                    // into the empty catch and timer99 is not started.
                    Int16 value = Int16.Parse(val);

                    // Removing before adding keeps exactly one subscription across repeated
                    // starts, since delegates built from the same method and target compare equal.
                    this.timer99.Tick -= new EventHandler(Get_KVM_Status);
                    this.timer99.Tick += new EventHandler(Get_KVM_Status);
                    this.timer99.Interval = new TimeSpan(0, 0, 0, 0, value);
                    this.timer99.Start();
                }
                catch
                {

                }
                this.kvm_start.Content = "Stop";
            }
        }

        /// <summary>
        /// Col_Sel.Foreground marks the selected button and the brushes are compared by reference;
        /// clicking Off while it is already selected is passed on to On, so the pair acts as a
        /// toggle.
        /// </summary>
        private void KVM_Win_off_Click(object sender, RoutedEventArgs e)
        {
            if (KVM_Win_off.Background == Col_Sel.Foreground)
            {
                KVM_Win_on_Click(null, null);
                return;
            }

            this.KVM_Win_off.Background = Col_Sel.Foreground;
            this.KVM_Win_on.Background = Col_Sel.Background;

            // Close raises Closed, so ChildWindowClosed also resets the buttons and kvm_w_active.
            // Before the floating window was ever opened there is nothing to close.
            if (kvm_w != null)
            {
                kvm_w.Close();
            }
            kvm_w_active = 0;
        }

        /// <summary>
        /// Opens the topmost floating KVM window and marks On as selected; clicking On while
        /// already selected routes to Off and closes it.
        /// </summary>
        private void KVM_Win_on_Click(object sender, RoutedEventArgs e)
        {
            if (KVM_Win_on.Background == Col_Sel.Foreground)
            {
                KVM_Win_off_Click(null, null);
                return;
            }
            // Prevents a second floating window while one is open.
            if (kvm_w_active == 1)
            {
                return;
            }

            kvm_w = new KVMWindow();
            kvm_w_active = 1;

            // Device state is copied once at open time; later changes to these fields in this
            // window do not reach the child.
            kvm_w.dev_genesys = dev_genesys;
            kvm_w.dev_realtek = dev_realtek;
            kvm_w.dev = this.dev;
            kvm_w.VIA_RealTek = VIA_RealTek;

            kvm_w.Topmost = true;
            kvm_w.Closed += ChildWindowClosed;
            kvm_w.Show();
            this.KVM_Win_on.Background = this.Col_Sel.Foreground;
            this.KVM_Win_off.Background = this.Col_Sel.Background;
        }

        private void ChildWindowClosed(object sender, EventArgs e)
        {

            ((Window)sender).Closed -= ChildWindowClosed;
            // Runs on any close of the floating window, whether through the Off button or the
            // window's own close, so the buttons and flag always end up in the "off" state.
            this.KVM_Win_off.Background = this.Col_Sel.Foreground;
            this.KVM_Win_on.Background = this.Col_Sel.Background;
            kvm_w_active = 0;
        }

        /// <summary>
        /// The HWND exists only once the source is initialized, so the hook that lets WndProc see
        /// raw messages such as WM_DEVICECHANGE is added here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Reads the input chosen for the B side. The buffer's third byte stays 0 for reads; B uses
        /// second byte 0x6b and C uses 0x6c, with 0, 1, 2 and 3 meaning HDMI 1, HDMI 2, DP and TYPE
        /// C, as the combo handlers map them.
        /// </summary>
        public UInt16 GetCurrentB_Input()
        {
            byte[] buf = new byte[3];
            buf[0] = 0xe0;
            buf[1] = 0x6b;

            return GetOSD(0x2, buf);
        }


        public UInt16 GetCurrentC_Input()
        {
            byte[] buf = new byte[3];
            buf[0] = 0xe0;
            buf[1] = 0x6c;

            return GetOSD(0x2, buf);
        }

        /// <summary>
        /// Writes the B side input code, 0–3, into the same setting that GetCurrentB_Input reads.
        /// </summary>
        public void SetB_Input(byte value)
        {
            byte[] buf = new byte[3];
            buf[0] = 0xe0;
            buf[1] = 0x6b;
            buf[2] = value;

            SetOSD(0x3, buf);
        }

        public void SetC_Input(byte value)
        {
            byte[] buf = new byte[3];
            buf[0] = 0xe0;
            buf[1] = 0x6c;
            buf[2] = value;

            SetOSD(0x3, buf);
        }

        /// <summary>
        /// Reads setting 0x6a as a 16-bit value.
        /// </summary>
        public UInt16 GetCurrentBC_Enable()
        {
            byte[] buf = new byte[3];
            buf[0] = 0xe0;
            buf[1] = 0x6a;

            return GetOSD(0x2, buf);
        }

        /// <summary>
        /// Reads the active side. KVM_show and the switch button treat 1 as C active and 0 as B
        /// active, and SetB and SetC write 0 and 1 to this same setting.
        /// </summary>
        public UInt16 GetCurrentBC()
        {
            byte[] buf = new byte[3];
            buf[0] = 0xe0;
            buf[1] = 0x69;

            return GetOSD(0x2, buf);
        }

        /// <summary>
        /// Makes B the active side by writing 0; SetC below writes 1.
        /// </summary>
        public void SetB()
        {
            byte[] buf = new byte[3];
            buf[0] = 0xe0;
            buf[1] = 0x69;
            buf[2] = 0x00;

            SetOSD(0x3, buf);
        }

        public void SetC()
        {
            byte[] buf = new byte[3];
            buf[0] = 0xe0;
            buf[1] = 0x69;
            buf[2] = 0x01;

            SetOSD(0x3, buf);
        }

        /// <summary>
        /// Rebuilds both input lists from the device so each side cannot pick the input already
        /// used by the other.
        /// </summary>
        public void Show_KVM_W()
        {
            // Handlers are detached first because clearing, adding and setting SelectedIndex would
            // otherwise raise SelectionChanged, which writes to the device and calls this method
            // again.
            KVMB.SelectionChanged -= KVMB_SelectionChanged;
            KVMC.SelectionChanged -= KVMC_SelectionChanged;

            KVMB.Items.Clear();
            KVMC.Items.Clear();

            KVMB.IsTabStop = false;
            KVMB.Items.Add("HDMI 1");
            KVMB.Items.Add("HDMI 2");
            KVMB.Items.Add("DP");
            KVMB.Items.Add("TYPE C");

            KVMC.IsTabStop = false;
            KVMC.Items.Add("HDMI 1");
            KVMC.Items.Add("HDMI 2");
            KVMC.Items.Add("DP");
            KVMC.Items.Add("TYPE C");

            UInt16 B_Input = GetCurrentB_Input();
            UInt16 C_Input = GetCurrentC_Input();

            // Indices are set before any item is removed, so they equal the device codes 0–3
            // directly.
            KVMB.SelectedIndex = B_Input;
            KVMC.SelectedIndex = C_Input;

            // Example: B_Input 2 selects "DP" in KVMB and removes "DP" from KVMC. B_Input 3 (TYPE
            // C) removes nothing from KVMC but disables it instead.
            KVMC.IsEnabled = true;
            switch (B_Input)
            {
                case 0: KVMC.Items.Remove("HDMI 1"); break;
                case 1: KVMC.Items.Remove("HDMI 2"); break;
                case 2: KVMC.Items.Remove("DP"); break;
                case 3: KVMC.IsEnabled = false; break;
            }


            KVMC.Items.Refresh();
            // The mirror step: the C side's current input is removed from KVMB, including "TYPE C"
            // for code 3.
            switch (C_Input)
            {
                case 0: KVMB.Items.Remove("HDMI 1"); break;
                case 1: KVMB.Items.Remove("HDMI 2"); break;
                case 2: KVMB.Items.Remove("DP"); break;
                case 3: KVMB.Items.Remove("TYPE C"); break;
            }
            KVMB.Items.Refresh();

            // Reattached only after both lists are final, so only user choices reach the device.
            KVMB.SelectionChanged += KVMB_SelectionChanged;
            KVMC.SelectionChanged += KVMC_SelectionChanged;
        }

        /// <summary>
        /// Applies a pending device change to the side images. It runs only when some device is
        /// known and WndProc has set kvm_e.
        /// </summary>
        private void KVM_show(object sender, System.EventArgs e)
        {
            if (dev == IntPtr.Zero && dev_realtek == -1)
            {
                return;
            }

            if (kvm_e == 0)
            {
                return;
            }

            // The active side is read from the device again for the else branch, so a value other
            // than 0 or 1 leaves the images and timerK untouched.
            if (1 == GetCurrentBC())
            {
                this.TypeB_img.Source = TypeB_Dis;
                this.TypeB_cnt_img.Source = KVM_Dis;
                this.TypeC_img.Source = TypeC_EN;
                this.TypeC_cnt_img.Source = KVM_EN;

                // Stopping timerK makes the refresh happen once per device change; the one-second
                // sleep runs on the UI thread before timer1 is resumed.
                timerK.Stop();
                Thread.Sleep(1000);

                // timer1 is restarted, after dpi_support_func, only when it was flagged as
                // running, and the loop retries each second while it stays disabled.
                if (timer1_is_running == 1)
                {
                    dpi_support_func();
                    timer1.Start();
                    while (timer1.IsEnabled == false)
                    {
                        dpi_support_func();
                        Thread.Sleep(1000);
                        timer1.Start();
                    }
                }
            }
            else if (0 == GetCurrentBC())
            {
                this.TypeB_img.Source = TypeB_EN;
                this.TypeB_cnt_img.Source = KVM_EN;
                this.TypeC_img.Source = TypeC_Dis;
                this.TypeC_cnt_img.Source = KVM_Dis;
                timerK.Stop();
                Thread.Sleep(1000);

                if (timer1_is_running == 1)
                {
                    dpi_support_func();
                    timer1.Start();

                    while (timer1.IsEnabled == false)
                    {
                        dpi_support_func();
                        Thread.Sleep(1000);
                        timer1.Start();
                    }
                }
            }

            // Clearing the flag means later timerK ticks return early until WndProc sets it again.
            if (kvm_e == 1)
            {
                kvm_e = 0;
            }

        }

        /// <summary>
        /// Window hook for every message. Only WM_DEVICECHANGE triggers work, and the branch
        /// depends on which chip family was selected.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (VIA_RealTek == 0) //VIA
            {
                // On the VIA branch, any message that arrives while no device handle is held stops
                // timer1.
                if (dev == IntPtr.Zero)
                {
                    this.timer1.Stop();
                }

                // timer1 is stopped before the library is reinitialised so it does not run during
                // enumeration.
                if (msg == WM_DEVICECHANGE)
                {
                    if (timer1_is_running == 1)
                    {
                        this.timer1.Stop();
                        while (timer1.IsEnabled == true)
                        {
                            Thread.Sleep(1000);
                            this.timer1.Stop();
                        }
                    }
                    G_usb_init();	// 资源初始化
                    G_usb_find_busses();	//总线硬件
                    int cnt = G_usb_find_devices();	//设备硬件

                    // If enumeration finds no devices, the library is set up once more after a 300
                    // ms pause. Both paths look up product 0x8883 and fall back to 0x8886.
                    if (cnt == 0)
                    {
                        G_usb_init();
                        Thread.Sleep(300);
                        G_usb_find_busses();	//总线硬件
                        cnt = G_usb_find_devices();
                        // The handle is cleared and replaced by whatever the lookup returns, which
                        // is zero when neither product id matched.
                        this.dev = IntPtr.Zero;

                        unsafe
                        {
                            IntPtr* usb = G_Check_Device(0x2109, 0x8883);
                            if (usb[0] == IntPtr.Zero)
                            {
                                usb = G_Check_Device(0x2109, 0x8886);
                            }
                            this.dev = usb[0];
                        }
                        VIA_RealTek = 0;
                        Thread.Sleep(300);
                        // timerK is armed only when a device was found, so KVM_show runs about a
                        // second after the change.
                        timerK.Interval = new TimeSpan(0, 0, 0, 1);
                        if (dev != IntPtr.Zero)
                        {
                            kvm_e = 1;
                            timerK.Start();
                        }

                    }
                    else
                    {

                        unsafe
                        {
                            dev = IntPtr.Zero;
                            IntPtr* usb = G_Check_Device(0x2109, 0x8883);
                            if (usb[0] == IntPtr.Zero)
                            {
                                usb = G_Check_Device(0x2109, 0x8886);
                            }
                            this.dev = usb[0];
                        }
                        VIA_RealTek = 0;
                        timerK.Interval = new TimeSpan(0, 0, 0, 1);
                        if (dev != IntPtr.Zero)
                        {
                            kvm_e = 1;
                            timerK.Start();
                        }



                    }
                }
            }
            else  //RealTek
            {
                // On the RealTek branch, without a RealTek device, the hook returns at once.
                // Otherwise nothing is re-enumerated; timer1 is paused and timerK is armed the
                // same way as on the VIA branch.
                if (dev_realtek == -1)
                {
                    return IntPtr.Zero;
                }

                if (msg == WM_DEVICECHANGE)
                {
                    if (timer1_is_running == 1)
                    {
                        this.timer1.Stop();
                        while (timer1.IsEnabled == true)
                        {
                            Thread.Sleep(1000);
                            this.timer1.Stop();
                        }
                    }

                    timerK.Interval = new TimeSpan(0, 0, 0, 1);

                    if (dev_realtek != -1)
                    {
                        kvm_e = 1;
                        timerK.Start();
                    }
                }


            }
            // handled is never set, so every message, device changes included, continues to WPF's
            // normal processing.
            return IntPtr.Zero;

        }

        /// <summary>
        /// Hover effects for the side-switch button, all suppressed while BC_Enable is 0.
        /// </summary>
        private void KVMSW_btn_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.BC_Enable == 0)
            {
                return;
            }
            this.KVMSW_img.Source = KVMSW_hover_bk_img;
            this.KVMSW_txt.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));

            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void KVMSW_btn_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.BC_Enable == 0)
            {
                return;
            }
            this.KVMSW_img.Source = Picture_default_bk_img;
            this.KVMSW_txt.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));

            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Pressing shows the default background with darker grey text (96,96,96) as the pressed
        /// look; releasing restores the hover look.
        /// </summary>
        private void KVMSW_btn_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.BC_Enable == 0)
            {
                return;
            }
            this.KVMSW_img.Source = Picture_default_bk_img;
            this.KVMSW_txt.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 96, 96, 96));
        }

        /// <summary>
        /// The release is what performs the switch, flipping the active side between B and C.
        /// </summary>
        private void KVMSW_btn_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.BC_Enable == 0)
            {
                return;
            }
            this.KVMSW_img.Source = KVMSW_hover_bk_img;
            this.KVMSW_txt.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));

            // Switching happens only when Soc_Model starts with 'M'.
            if (Soc_Model[0] == 'M')
            {
                // When C is active, timer1 is paused, B is made active and the images swap to B
                // enabled.
                if (1 == GetCurrentBC())
                {
                    if (timer1_is_running == 1)
                    {
                        timer1.Stop();
                        while (timer1.IsEnabled == true)
                        {
                            Thread.Sleep(1000);
                            timer1.Stop();
                        }
                    }
                    SetB();

                    this.TypeB_img.Source = TypeB_EN;
                    this.TypeB_cnt_img.Source = KVM_EN;
                    this.TypeC_img.Source = TypeC_Dis;
                    this.TypeC_cnt_img.Source = KVM_Dis;
                }
                else if (0 == GetCurrentBC())
                {
                    // When B is active, timer1 is stopped without waiting, C is made active and
                    // the images swap to C enabled.
                    if (timer1_is_running == 1)
                    {
                        timer1.Stop();
                    }
                    SetC();

                    this.TypeB_img.Source = TypeB_Dis;
                    this.TypeB_cnt_img.Source = KVM_Dis;
                    this.TypeC_img.Source = TypeC_EN;
                    this.TypeC_cnt_img.Source = KVM_EN;
                }

            }
        }

        /// <summary>
        /// The input groups light up on hover only while the B/C feature is enabled.
        /// </summary>
        private void KVMB_grp_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.BC_Enable == 0)
            {
                return;
            }
            this.KVMB_grp.Opacity = 1;
        }

        private void KVMB_grp_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void KVMC_grp_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.BC_Enable == 0)
            {
                return;
            }
            this.KVMC_grp.Opacity = 1;
        }

        private void KVMC_grp_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Sends the chosen B input to the device, waits a second, then rebuilds both lists.
        /// </summary>
        private void KVMB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.BC_Enable == 0)
            {
                return;
            }

            string val;
            // The item text is used instead of SelectedIndex because removed entries shift
            // indices. If "HDMI 1" was removed, index 0 is "HDMI 2", which must still be written
            // as 0x01.
            val = KVMB.Items[KVMB.SelectedIndex].ToString();
            switch (val)
            {
                case "HDMI 1": SetB_Input(0x00); break;
                case "HDMI 2": SetB_Input(0x01); break;
                case "DP": SetB_Input(0x02); break;
                case "TYPE C": SetB_Input(0x03); break;
            }

            // The one-second pause blocks the UI thread before the device is read back in
            // Show_KVM_W.
            System.Threading.Thread.Sleep(1000);

            // If the feature is disabled at this point, both combo boxes are disabled instead of
            // rebuilt.
            if (this.BC_Enable == 0)
            {
                KVMB.IsEnabled = false;
                KVMC.IsEnabled = false;
                return;
            }

            // Rebuilding removes the newly chosen input from the C list.
            this.Show_KVM_W();
        }

        /// <summary>
        /// Mirror of KVMB_SelectionChanged for the C side, using SetC_Input and the same
        /// text-to-code mapping.
        /// </summary>
        private void KVMC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.BC_Enable == 0)
            {
                return;
            }

            string val;
            val = KVMC.Items[KVMC.SelectedIndex].ToString();
            switch (val)
            {
                case "HDMI 1": SetC_Input(0x00); break;
                case "HDMI 2": SetC_Input(0x01); break;
                case "DP": SetC_Input(0x02); break;
                case "TYPE C": SetC_Input(0x03); break;
            }

            System.Threading.Thread.Sleep(1000);

            if (this.BC_Enable == 0)
            {
                KVMB.IsEnabled = false;
                KVMC.IsEnabled = false;
                return;
            }

            this.Show_KVM_W();

        }

        /// <summary>
        /// Marks TC as the selected input button and greys out HDMI 1, HDMI 2 and DP.
        /// </summary>
        private void TC_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.TC.Background = Col_Sel.Foreground;
            this.TC.Foreground = System.Windows.Media.Brushes.White;

            this.hdmi2.Background = Col_Sel.Background;
            this.hdmi2.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            this.hdmi1.Background = Col_Sel.Background;
            this.hdmi1.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            this.DP.Background = Col_Sel.Background;
            this.DP.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));

            // The input setting uses second byte 0x2d, and code 0x03 is the value written for Type
            // C.
            byte[] buf = new byte[3];

            buf[0] = 0xe0;
            buf[1] = 0x2d;

            buf[2] = 0x03;//type C

            SetOSD(0x3, buf);
            // The same code written to the device is passed to ShowInput.
            ShowInput(buf[2]);
        }
    }
}
