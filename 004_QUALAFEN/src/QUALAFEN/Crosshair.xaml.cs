using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace QUALAFEN
{
    /// <summary>
    /// The crosshair editor that Cross_Edit_Click opens for Cross1 to Cross3 (StyleNum 0 to 2,
    /// the monitor's crosshairs 2 to 4). The left button draws dots, the right button erases.
    /// Save writes the drawing to current_temp.png in the working folder, where Cross_Edit_Click
    /// picks it up, and sends it to the monitor.
    /// </summary>
    public partial class Crosshair : Window
    {
        // The drawing is SIZE x SIZE dots, the grid of the crosshair editor in ucMonitor.
        public const int SIZE = 72;
        // Pause in milliseconds after each drawing row sent to the monitor.
        public int tm_i = 80;
        public int StyleNum = 0;
        // Bridge and handles as in MainWindow (VIA_RealTek, dev, dev_realtek, dev_genesys,
        // MTK_I2C), copied by the opener.
        public IntPtr dev = IntPtr.Zero;
        public int dev_realtek = -1;
        public int dev_genesys = -1;
        public int VIA_Realtek = 0;
        public int dev_MTK = 0;
        // The dashboard timer stays stopped while the drawing is sent; the opener restarts it.
        public DispatcherTimer timer1;
        public int timer1_is_running = 0;

        private readonly bool[,] dots = new bool[SIZE, SIZE];
        private readonly WriteableBitmap bitmap = new WriteableBitmap(SIZE, SIZE, 96, 96, PixelFormats.Bgra32, null);
        // Opaque green, the default colour of the ucMonitor editor; undrawn dots are transparent.
        private static readonly byte[] DOT = { 0x00, 0xFF, 0x00, 0xFF };
        private static readonly byte[] NO_DOT = { 0x00, 0x00, 0x00, 0x00 };

        public Crosshair()
        {
            InitializeComponent();
            Drawing.Source = bitmap;
        }

        private void Draw(MouseEventArgs e, bool set)
        {
            Point p = e.GetPosition(Drawing);
            int x = (int)(p.X * SIZE / Drawing.ActualWidth);
            int y = (int)(p.Y * SIZE / Drawing.ActualHeight);
            if (x < 0 || y < 0 || x >= SIZE || y >= SIZE)
            {
                return;
            }
            dots[y, x] = set;
            bitmap.WritePixels(new Int32Rect(x, y, 1, 1), set ? DOT : NO_DOT, 4, 0);
        }

        private void Drawing_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Draw(e, e.ChangedButton == MouseButton.Left);
        }

        private void Drawing_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Draw(e, true);
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                Draw(e, false);
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            for (int y = 0; y < SIZE; y++)
            {
                for (int x = 0; x < SIZE; x++)
                {
                    dots[y, x] = false;
                    bitmap.WritePixels(new Int32Rect(x, y, 1, 1), NO_DOT, 4, 0);
                }
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream stream = new FileStream("current_temp.png", FileMode.Create))
            {
                encoder.Save(stream);
            }
            SendToMonitor();
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Sends the drawing to the monitor's crosshair register E0 37 one row per frame:
        /// {0xE0, 0x37, crosshair, row, 9 bytes of dots, 8 a byte from the left, highest bit
        /// first}; a 3-byte write to the same register (as Cross2_MouseDown sends) then shows it.
        /// </summary>
        private void SendToMonitor()
        {
            if (timer1_is_running == 1 && timer1 != null)
            {
                timer1.Stop();
            }
            byte crosshair = (byte)(StyleNum + 2);
            this.Cursor = Cursors.Wait;
            for (int y = 0; y < SIZE; y++)
            {
                byte[] frame = new byte[4 + SIZE / 8];
                frame[0] = 0xe0;
                frame[1] = 0x37;
                frame[2] = crosshair;
                frame[3] = (byte)y;
                for (int x = 0; x < SIZE; x++)
                {
                    if (dots[y, x])
                    {
                        frame[4 + x / 8] |= (byte)(0x80 >> (x % 8));
                    }
                }
                UserRGB.SetOSD(frame.Length, frame, VIA_Realtek, dev, dev_realtek, dev_genesys);
                Thread.Sleep(tm_i);
            }
            UserRGB.SetOSD(3, new byte[] { 0xe0, 0x37, crosshair }, VIA_Realtek, dev, dev_realtek, dev_genesys);
            this.Cursor = Cursors.Arrow;
        }
    }
}
