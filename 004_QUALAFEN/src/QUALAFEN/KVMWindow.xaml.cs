using System;
using System.Windows;

namespace QUALAFEN
{
    /// <summary>
    /// The floating KVM switch that KVM_Win_on_Click opens: its two buttons move the monitor's
    /// USB upstream to Type-B or Type-C, the same write as MainWindow.SetB and SetC (E0 69 = 0 or
    /// 1). The bridge and handles are copies that the opener sets before Show.
    /// </summary>
    public partial class KVMWindow : Window
    {
        public IntPtr dev = IntPtr.Zero;
        public int dev_realtek = -1;
        public int dev_genesys = -1;
        public int VIA_RealTek = 0;

        public KVMWindow()
        {
            InitializeComponent();
        }

        private void SetBC(byte value)
        {
            byte[] buf = new byte[3];
            buf[0] = 0xe0;
            buf[1] = 0x69;
            buf[2] = value;
            UserRGB.SetOSD(0x3, buf, VIA_RealTek, dev, dev_realtek, dev_genesys);
        }

        private void TypeB_Click(object sender, RoutedEventArgs e)
        {
            SetBC(0x00);
        }

        private void TypeC_Click(object sender, RoutedEventArgs e)
        {
            SetBC(0x01);
        }
    }
}
