// Stands in for the host program (the control centre) that loads the ucMonitor plug-in: it does
// the host's part only. It creates Sidekick, hands it this window's handle for the monitor
// hotkeys, forwards WM_HOTKEY, opens the first monitor the plug-in publishes and shows the page.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Interop;
using GBT_Comm_Fun;

namespace ucMonitor.Host
{
    public partial class MainWindow : Window
    {
        private const int WM_HOTKEY = 0x0312;

        private readonly Sidekick sidekick;
        private bool pageShown = false;

        public MainWindow()
        {
            InitializeComponent();
            sidekick = new Sidekick();
            // The plug-in publishes its monitors from a worker thread once the OSD has found them.
            sidekick.UI_Event += Sidekick_UI_Event;
            Content = sidekick;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(WndProc);
            // The OSD registers the monitor hotkeys on this window, so WM_HOTKEY arrives here.
            sidekick.Register_Hotkey(handle);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY)
            {
                sidekick.Message_handler(msg, wParam, lParam);
                handled = true;
            }
            return IntPtr.Zero;
        }

        private void Sidekick_UI_Event(List<Device_Capability_Desp> devices)
        {
            _ = Dispatcher.BeginInvoke(new Action(() =>
            {
                if (pageShown || devices.Count == 0)
                {
                    return;
                }
                pageShown = true;
                sidekick.UICulture(CultureInfo.CurrentUICulture.Name);
                sidekick.SyncUI(new UI_Ini_Device_Args_Class
                {
                    FunctionPage = Capability_Keys.Keys_Monitor_Page,
                    Device_ID = devices[0].Device_ID
                });
            }));
        }
    }
}
