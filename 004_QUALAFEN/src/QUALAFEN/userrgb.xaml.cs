/*
 * Reads three one-byte settings from a connected device, shows them in the window's controls, and
 * writes each later control change back to the device. VIA_Realtek picks the transport for every
 * exchange: 1 uses RtHIDLib I2C calls on HID index dev_realtek, 0 uses VIALib control transfers on
 * dev, and 2 uses GenLib calls on hub index dev_genesys. The caller must set these public fields
 * before the window loads, because Window_Loaded reads through them at once; left at their
 * defaults, the VIALib path is used with a zero handle. program_start_flag keeps the initial
 * loading from being written back. Writes go through the static SetOSD, which MainWindow also
 * calls.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace QUALAFEN
{
    /// <summary>
    /// Interaction logic for UserRGB.xaml
    /// </summary>
    public partial class UserRGB : Window
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public extern static bool SetDllDirectory(string PathName);
        /// <summary>
        /// All native entry points use the Cdecl convention. Each buffer is passed as an unmanaged
        /// block filled from a managed array with Marshal.Copy.
        /// </summary>
        [DllImport("RtHIDLib.dll", EntryPoint = "Open_HID", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool Open_HID(UInt16 vendor_id, UInt16 product_id);
        [DllImport("RtHIDLib.dll", EntryPoint = "HID_i2cread", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int HID_i2cread(UInt32 dwRegAddr, byte byRegAddrLen, IntPtr pBuffer, byte byBufferLen, byte bySlaveAddr, byte bySpeed, UInt32 dwTimeout);
        [DllImport("RtHIDLib.dll", EntryPoint = "HID_i2cwrite", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int HID_i2cwrite(IntPtr pBuffer, byte byBufferLen, byte bySlaveAddr, byte bySpeed);
        [DllImport("RtHIDLib.dll", EntryPoint = "Close_HID", CallingConvention = CallingConvention.Cdecl)]
        private static extern void Close_HID();
        [DllImport("RtHIDLib.dll", EntryPoint = "Get_mutiHID", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int Get_mutiHID(UInt16 vendor_id, UInt16 product_id);
        [DllImport("RtHIDLib.dll", EntryPoint = "Open_mutiHID", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int Open_mutiHID(int mutiHIDindex);
        [DllImport("VIALib.dll", EntryPoint = "G_usb_init", CallingConvention = CallingConvention.Cdecl)]
        private static extern void G_usb_init();
        [DllImport("VIALib.dll", EntryPoint = "G_usb_find_busses", CallingConvention = CallingConvention.Cdecl)]
        private static extern int G_usb_find_busses();
        [DllImport("VIALib.dll", EntryPoint = "G_usb_find_devices", CallingConvention = CallingConvention.Cdecl)]
        private static extern int G_usb_find_devices();
        [DllImport("VIALib.dll", EntryPoint = "G_Check_Device", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe IntPtr* G_Check_Device(UInt16 VID, UInt16 PID);
        [DllImport("VIALib.dll", EntryPoint = "G_usb_control_msg", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern int G_usb_control_msg(IntPtr dev, int requesttype, int request, int value, int index, IntPtr bytes, int size, int timeout);
        [DllImport("VIALib.dll", EntryPoint = "G_usb_close", CallingConvention = CallingConvention.Cdecl)]
        private static extern int G_usb_close(IntPtr dev);
        [DllImport("GenLib.dll", EntryPoint = "Gen_NovaFlash", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int Gen_NovaFlash(int iHubIndex, string filename, int ISPFlash, int Model);
        [DllImport("GenLib.dll", EntryPoint = "Gen_init", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int Gen_init();
        [DllImport("GenLib.dll", EntryPoint = "Gen_SetOSD", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern bool Gen_SetOSD(int iHubIndex, IntPtr bytes, int size);
        [DllImport("GenLib.dll", EntryPoint = "Gen_GetOSD", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern bool Gen_GetOSD(int iHubIndex, IntPtr bytes, int size, IntPtr return_value, int rtn_length);
        [DllImport("GenLib.dll", EntryPoint = "Gen_Close", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool Gen_Close();

        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        /// <summary>
        /// Device handle passed to every VIALib control transfer when VIA_Realtek is 0.
        /// </summary>
        public IntPtr dev;
        /// <summary>
        /// Set to 1 only by Close_Click, so an owner can see after closing whether the window's
        /// close button was used.
        /// </summary>
        public int RGBSetOK;
        /// <summary>
        /// Stays 0 until Window_Loaded has read and shown all three values. The value-changed
        /// handlers send nothing while it is 0.
        /// </summary>
        private Int32 program_start_flag = 0;
        /// <summary>
        /// HID index handed to Open_mutiHID before a retry. When it is -1, reads return 0 and
        /// writes do nothing on the HID path.
        /// </summary>
        public int dev_realtek;
        public int dev_genesys;
        /// <summary>
        /// Transport selector for all reads and writes. Values other than 0, 1 and 2 take the
        /// non-HID branches, but neither call is made: reads return 0 and writes only sleep.
        /// </summary>
        public int VIA_Realtek;

        public UserRGB()
        {
            InitializeComponent();
        }
        /// <summary>
        /// XORs the first dwSize bytes together. For example, 51 83 01 E0 04 gives D2, D3, 33 and
        /// then 37, so 0x37 is the checksum of the read request in GetCurrentR. A dwSize larger
        /// than the buffer throws IndexOutOfRangeException. XOR of bytes never exceeds 0xFF, so the
        /// final cast loses nothing.
        /// </summary>
        internal static byte Calculate_XOR_CheckSum(byte[] buffer, UInt32 dwSize)
        {
            UInt16 XOR_Val = 0;
            UInt32 index;
            for (index = 0; index < dwSize; index++)
            {
                XOR_Val ^= buffer[index];
            }
            return (byte)XOR_Val;
        }

        /// <summary>
        /// Reads the value for command 0x04. On HID it builds a request with a checksum, writes and
        /// reads it back, and repeats until the reply looks valid. On the other transports it sends
        /// a 6-byte request and reads a 12-byte reply. The two paths decode different reply bytes.
        /// </summary>
        public byte GetCurrentR()
        {
            byte[] buffer_out = new byte[36];
            byte[] buffer_in = new byte[36];
            UInt16 return_code = 0x00;
            buffer_in = new byte[36];
            Array.Clear(buffer_out, 0, 0 + 36);
            Array.Clear(buffer_in, 0, 0 + 36);
            if (VIA_Realtek == 1)
            {
                if (dev_realtek != -1)
                {
                    var HIDbuf = new byte[12];
                    Int32 exit_flag = 1;

                    // The loop has no retry limit. Each pass sleeps at least 300 ms, and a pass
                    // that succeeds adds another 150 ms.
                    while (exit_flag == 1)
                    {
                        buffer_out[0] = 0x51;   // Write report ID
                        buffer_out[1] = 0x83;   // Function command
                        buffer_out[2] = 0x01;   // Write length
                        buffer_out[3] = 0xE0;   // Command type always 0xE0
                        buffer_out[4] = 0x04;   // Command 
                        buffer_out[5] = Calculate_XOR_CheckSum(buffer_out, 5);   // XOR 
                        // Marshal.SizeOf of a byte is 1, so size_out is 36. The whole 36-byte
                        // buffer is written, including the zero bytes after the checksum.
                        int size_out = System.Runtime.InteropServices.Marshal.SizeOf(buffer_out[0]) * buffer_out.Length;
                        IntPtr pnt_out = System.Runtime.InteropServices.Marshal.AllocHGlobal(size_out);//Non-blocking write:<-get function directly
                        System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt_out, size_out);
                        return_code = (UInt16)HID_i2cwrite(pnt_out, Convert.ToByte(size_out), 0x6E, 0x00);
                        // A nonzero return selects HID index dev_realtek again and retries once.
                        // The retry result is not checked, and the loop carries on either way.
                        if (return_code != 0)
                        { //allcase:switch the target HID index 
                            Open_mutiHID(dev_realtek);
                            return_code = (UInt16)HID_i2cwrite(pnt_out, Convert.ToByte(size_out), 0x6E, 0x00);
                        }


                        System.Threading.Thread.Sleep(150);

                        // The reply is read into the same unmanaged block as the request. The
                        // request is rebuilt and copied into a new block on every pass.
                        return_code = (UInt16)HID_i2cread(0x51, 1, pnt_out, Convert.ToByte(size_out), 0x6E, 0x00, 100);

                        System.Threading.Thread.Sleep(150);
                        System.Runtime.InteropServices.Marshal.Copy(pnt_out, HIDbuf, 0, 12);
                        // Leaves the loop only when byte 0 of the reply is nonzero and byte 3 is
                        // not 0x50. Any other reply starts a new write and read.
                        if ((HIDbuf[3] != 0x50) && (HIDbuf[0] != 0))
                        {
                            exit_flag = 0;
                            System.Threading.Thread.Sleep(150);
                        }
                       

                    }
                    var xx = BitConverter.ToString(HIDbuf);
                    // Combines (HIDbuf[8] << 8) + HIDbuf[9], but the byte cast keeps only the low
                    // byte. For example, 00 and 64 give 0x0064, which returns 100. Byte 8 never
                    // changes the result.
                    return_code = HIDbuf[8];
                    return_code <<= 8;
                    return_code += HIDbuf[9];
                    return (byte)return_code;
                }
                else
                {
                    // With no HID index the device is not touched, and return_code is still 0.
                    return (byte)return_code;
                }
            }
            else
            {
                // On these transports the frame starts with 0x6E, the same value the HID path
                // passes as the I2C slave address. Only the first 6 bytes are copied and sent.
                buffer_out[0] = 0x6E;   // Start Write , report ID must in index 0
                buffer_out[1] = 0x51;   // Func Command
                buffer_out[2] = 0x83;   // CheckSum, 0x80(FlashWrite)|0x02(Flash addoffset - byte num)=0x82
                buffer_out[3] = 0x01;   // Res
                buffer_out[4] = 0xE0;   // Func Command
                buffer_out[5] = 0x04;   //Addr
                int size_out = System.Runtime.InteropServices.Marshal.SizeOf(buffer_out[0]) * buffer_out.Length;
                IntPtr pnt_out = System.Runtime.InteropServices.Marshal.AllocHGlobal(size_out);

                IntPtr pnt_in = System.Runtime.InteropServices.Marshal.AllocHGlobal(36);
                System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt_out, 6);

                if (VIA_Realtek == 0)
                {
                    // Control-out request 0xB2 sends the 6-byte frame. After 100 ms, control-in
                    // request 0xA2 with index 0x6F reads 12 bytes.
                    G_usb_control_msg(dev, 0x40, 0xB2, 0, 0, pnt_out, 6, 1000);
                    System.Threading.Thread.Sleep(100);
                    // The 12-byte receive area is filled with zeros first, so bytes the device
                    // does not return read as 0.
                    Array.Clear(buffer_out, 0, 0 + 32);
                    System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt_out, 12);
                    G_usb_control_msg(dev, 0xC0, 0xA2, 0, 0x6F, pnt_out, 12, 1000);
                    System.Runtime.InteropServices.Marshal.Copy(pnt_out, buffer_in, 0, 12);
                }
                if (VIA_Realtek == 2)
                {
                    System.Threading.Thread.Sleep(150);
                    // GenLib takes the 6-byte request and fills the separate 36-byte pnt_in block,
                    // of which 12 bytes are copied back. The calls are spaced 150 ms on each side.
                    Gen_GetOSD(dev_genesys, pnt_out, 6, pnt_in, 12);
                    System.Threading.Thread.Sleep(150);
                    System.Runtime.InteropServices.Marshal.Copy(pnt_in, buffer_in, 0, 12);
                }
                // Computes (buffer_in[9] << 4) + buffer_in[10] and keeps the low byte. For
                // example, 00 and 80 give 128, and 01 and 02 give 0x12.
                return_code = buffer_in[9];
                BitConverter.ToString(buffer_in);
                return_code <<= 4;
                return_code += buffer_in[10];
                return (byte)return_code;
            }
        }
        /// <summary>
        /// Same exchange as GetCurrentR with command byte 0x05, so the HID checksum is 0x33 ^ 0x05
        /// = 0x36. The retry loop and the result decoding are identical.
        /// </summary>
        public byte GetCurrentG()
        {
            byte[] buffer_out = new byte[36];
            byte[] buffer_in = new byte[36];
            UInt16 return_code = 0x00;
            buffer_in = new byte[36];
            Array.Clear(buffer_out, 0, 0 + 36);
            Array.Clear(buffer_in, 0, 0 + 36);
            if (VIA_Realtek == 1)
            {
                if (dev_realtek != -1)
                {
                    var HIDbuf = new byte[12];

                    Int32 exit_flag = 1;

                    while (exit_flag == 1)
                    {
                        buffer_out[0] = 0x51;   // Write report ID
                        buffer_out[1] = 0x83;   // Function command
                        buffer_out[2] = 0x01;   // Write length
                        buffer_out[3] = 0xE0;   // Command type always 0xE0
                        buffer_out[4] = 0x05;   // Command 
                        buffer_out[5] = Calculate_XOR_CheckSum(buffer_out, 5);   // XOR 
                        int size_out = System.Runtime.InteropServices.Marshal.SizeOf(buffer_out[0]) * buffer_out.Length;
                        IntPtr pnt_out = System.Runtime.InteropServices.Marshal.AllocHGlobal(size_out);//Non-blocking write:<-get function directly
                        System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt_out, size_out);
                        return_code = (UInt16)HID_i2cwrite(pnt_out, Convert.ToByte(size_out), 0x6E, 0x00);
                        if (return_code != 0)
                        { //allcase:switch the target HID index 
                            Open_mutiHID(dev_realtek);
                            return_code = (UInt16)HID_i2cwrite(pnt_out, Convert.ToByte(size_out), 0x6E, 0x00);
                        }

                        System.Threading.Thread.Sleep(150);

                        return_code = (UInt16)HID_i2cread(0x51, 1, pnt_out, Convert.ToByte(size_out), 0x6E, 0x00, 100);

                        System.Threading.Thread.Sleep(150);
                        System.Runtime.InteropServices.Marshal.Copy(pnt_out, HIDbuf, 0, 12);
                        if ((HIDbuf[3] != 0x50) && (HIDbuf[0] != 0))
                        {
                            exit_flag = 0;
                            System.Threading.Thread.Sleep(150);
                        }
                      

                    }
                    BitConverter.ToString(HIDbuf);
                    return_code = HIDbuf[8];
                    return_code <<= 8;
                    return_code += HIDbuf[9];
                    return (byte)return_code;
                }
                else
                {
                    return (byte)return_code;
                }
            }
            else
            {
                buffer_out[0] = 0x6E;   // Start Write , report ID must in index 0
                buffer_out[1] = 0x51;   // Func Command
                buffer_out[2] = 0x83;   // CheckSum, 0x80(FlashWrite)|0x02(Flash addoffset - byte num)=0x82
                buffer_out[3] = 0x01;   // Res
                buffer_out[4] = 0xE0;   // Func Command
                buffer_out[5] = 0x05;   //Addr
                int size_out = System.Runtime.InteropServices.Marshal.SizeOf(buffer_out[0]) * buffer_out.Length;
                IntPtr pnt_out = System.Runtime.InteropServices.Marshal.AllocHGlobal(size_out);

                IntPtr pnt_in = System.Runtime.InteropServices.Marshal.AllocHGlobal(36);
                System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt_out, 6);

                if (VIA_Realtek == 0)
                {
                    G_usb_control_msg(dev, 0x40, 0xB2, 0, 0, pnt_out, 6, 1000);
                    System.Threading.Thread.Sleep(100);
                    Array.Clear(buffer_out, 0, 0 + 32);
                    System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt_out, 12);
                    G_usb_control_msg(dev, 0xC0, 0xA2, 0, 0x6F, pnt_out, 12, 1000);
                    System.Runtime.InteropServices.Marshal.Copy(pnt_out, buffer_in, 0, 12);
                }
                if (VIA_Realtek == 2)
                {
                    System.Threading.Thread.Sleep(150);
                    Gen_GetOSD(dev_genesys, pnt_out, 6, pnt_in, 12);
                    System.Threading.Thread.Sleep(150);
                    System.Runtime.InteropServices.Marshal.Copy(pnt_in, buffer_in, 0, 12);
                }
                return_code = buffer_in[9];
                BitConverter.ToString(buffer_in);
                return_code <<= 4;
                return_code += buffer_in[10];
                return (byte)return_code;
            }
        }
        /// <summary>
        /// Same exchange as GetCurrentR with command byte 0x06, so the HID checksum is 0x33 ^ 0x06
        /// = 0x35. The retry loop and the result decoding are identical.
        /// </summary>
        public byte GetCurrentB()
        {
            byte[] buffer_out = new byte[36];
            byte[] buffer_in = new byte[36];
            UInt16 return_code = 0x00;

            buffer_in = new byte[36];
            Array.Clear(buffer_out, 0, 0 + 36);
            Array.Clear(buffer_in, 0, 0 + 36);
            if (VIA_Realtek == 1)
            {
                if (dev_realtek != -1)
                {
                    var HIDbuf = new byte[12];

                    Int32 exit_flag = 1;

                    while (exit_flag == 1)
                    {
                        buffer_out[0] = 0x51;   // Write report ID
                        buffer_out[1] = 0x83;   // Function command
                        buffer_out[2] = 0x01;   // Write length
                        buffer_out[3] = 0xE0;   // Command type always 0xE0
                        buffer_out[4] = 0x06;   // Command 
                        buffer_out[5] = Calculate_XOR_CheckSum(buffer_out, 5);   // XOR 
                        int size_out = System.Runtime.InteropServices.Marshal.SizeOf(buffer_out[0]) * buffer_out.Length;
                        IntPtr pnt_out = System.Runtime.InteropServices.Marshal.AllocHGlobal(size_out);//Non-blocking write:<-get function directly
                        System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt_out, size_out);
                        return_code = (UInt16)HID_i2cwrite(pnt_out, Convert.ToByte(size_out), 0x6E, 0x00);
                        if (return_code != 0)
                        { //allcase:switch the target HID index 
                            Open_mutiHID(dev_realtek);
                            return_code = (UInt16)HID_i2cwrite(pnt_out, Convert.ToByte(size_out), 0x6E, 0x00);
                        }

                        System.Threading.Thread.Sleep(150);

                        return_code = (UInt16)HID_i2cread(0x51, 1, pnt_out, Convert.ToByte(size_out), 0x6E, 0x00, 100);

                        System.Threading.Thread.Sleep(150);
                        System.Runtime.InteropServices.Marshal.Copy(pnt_out, HIDbuf, 0, 12);
                        if ((HIDbuf[3] != 0x50) && (HIDbuf[0] != 0))
                        {
                            exit_flag = 0;
                            System.Threading.Thread.Sleep(150);
                        }
                       

                    }
                    BitConverter.ToString(HIDbuf);
                    return_code = HIDbuf[8];
                    return_code <<= 8;
                    return_code += HIDbuf[9];
                    return (byte)return_code;
                }
                else
                {
                    return (byte)return_code;
                }
            }
            else
            {
                buffer_out[0] = 0x6E;   // Start Write , report ID must in index 0
                buffer_out[1] = 0x51;   // Func Command
                buffer_out[2] = 0x83;   // CheckSum, 0x80(FlashWrite)|0x02(Flash addoffset - byte num)=0x82
                buffer_out[3] = 0x01;   // Res
                buffer_out[4] = 0xE0;   // Func Command
                buffer_out[5] = 0x06;   //Addr
                int size_out = System.Runtime.InteropServices.Marshal.SizeOf(buffer_out[0]) * buffer_out.Length;
                IntPtr pnt_out = System.Runtime.InteropServices.Marshal.AllocHGlobal(size_out);

                IntPtr pnt_in = System.Runtime.InteropServices.Marshal.AllocHGlobal(36);
                System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt_out, 6);

                if (VIA_Realtek == 0)
                {
                    G_usb_control_msg(dev, 0x40, 0xB2, 0, 0, pnt_out, 6, 1000);
                    System.Threading.Thread.Sleep(100);
                    Array.Clear(buffer_out, 0, 0 + 32);
                    System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt_out, 12);
                    G_usb_control_msg(dev, 0xC0, 0xA2, 0, 0x6F, pnt_out, 12, 1000);
                    System.Runtime.InteropServices.Marshal.Copy(pnt_out, buffer_in, 0, 12);
                }
                if (VIA_Realtek == 2)
                {
                    System.Threading.Thread.Sleep(150);
                    Gen_GetOSD(dev_genesys, pnt_out, 6, pnt_in, 12);
                    System.Threading.Thread.Sleep(150);
                    System.Runtime.InteropServices.Marshal.Copy(pnt_in, buffer_in, 0, 12);
                }
                return_code = buffer_in[9];
                BitConverter.ToString(buffer_in);
                return_code <<= 4;
                return_code += buffer_in[10];
                return (byte)return_code;
            }
        }
        /// <summary>
        /// Sends through the shared static frame code, using this window's transport selector and
        /// handles.
        /// </summary>
        public void SetOSD(Int32 count, byte[] ary)
        {
            SetOSD(count, ary, VIA_Realtek, dev, dev_realtek, dev_genesys);
        }

        /// <summary>
        /// Sends count bytes of ary, which must hold at least count bytes, and at least 3 on the
        /// HID path. A count of 0 makes Convert.ToByte(-1) throw OverflowException. The 32-byte
        /// frame caps count at 29 on HID and 28 otherwise. MainWindow sends through this same
        /// frame code with its own bridge and handles.
        /// </summary>
        internal static void SetOSD(Int32 count, byte[] ary, int VIA_Realtek, IntPtr dev, int dev_realtek, int dev_genesys)
        {
            byte[] buffer_out = new byte[32];
            byte cmd = 0x82;
            // Length-coded command for the raw HID frame: 0x82 + (count - 1). For example, count 3
            // gives 0x84, the same value the non-HID frame computes as 0x80 + count + 1.
            cmd += Convert.ToByte(count - 1);
            Array.Clear(buffer_out, 0, 0 + 32);
            if (VIA_Realtek == 1)
            {
                // Three HID frame forms exist. If the first byte is not 0xE0, a fixed 0x84 frame
                // carries three bytes with a checksum at index 6. If it is 0xE0 with count 3, a
                // 0x85 frame puts a zero before the third byte and the checksum at index 7.
                // Anything else copies count bytes raw after cmd, with no checksum.
                if (dev_realtek != -1) {
                if (ary[0] != 0xE0)
                {
                    buffer_out[0] = 0x51;   // Start Write , report ID must in index 0
                    buffer_out[1] = 0x84;   // Func Command
                    buffer_out[2] = 0x03;   // CheckSum, 0x80(FlashWrite)|0x02(Flash addoffset - byte num)=0x82
                    buffer_out[3] = ary[0];   // Res
                    buffer_out[4] = ary[1];   // Func Command
                    buffer_out[5] = ary[2];   //Addr
                    buffer_out[6] = Calculate_XOR_CheckSum(buffer_out, 6);
                }
                else if (count == 3)
                {
                    // Slider changes always arrive here. For example, E0 04 with value 200 gives
                    // 51 85 03 E0 04 00 C8, which XORs through D4, D7, 37, 33, 33 to a checksum of
                    // 0xFB.
                    buffer_out[0] = 0x51;   // Write report ID
                    buffer_out[1] = 0x85;   // Function command
                    buffer_out[2] = 0x03;   // Write length
                    buffer_out[3] = ary[0];   // Command type always 0xE0
                    buffer_out[4] = ary[1];   // Command 
                    buffer_out[5] = 0x00;   //Command
                    buffer_out[6] = ary[2];   // XOR 
                    buffer_out[7] = Calculate_XOR_CheckSum(buffer_out, 7);   // XOR 
                }
                else
                {
                    buffer_out[0] = 0x51;   // Start Write , report ID must in index 0 
                    buffer_out[1] = cmd;   // Func Command
                    buffer_out[2] = 0x03;   // CheckSum ,not included report ID
                    for (Int32 i = 0; i < count; i++)
                    {
                        buffer_out[3 + i] = ary[i];   //Addr   
                    }

                }
                // len is always 32, so the full zero-padded frame is written whatever count is.
                Byte len = Convert.ToByte(System.Runtime.InteropServices.Marshal.SizeOf(buffer_out[0]) * buffer_out.Length);
                IntPtr pnt = System.Runtime.InteropServices.Marshal.AllocHGlobal(len);
                System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt, buffer_out.Length);//* copy report ID in index 0 (allcase)*//
                Int32 return_code = (UInt16)HID_i2cwrite(pnt, len, 0x6E, 0x00);
                // After a failed write, the HID index is selected again and the write is retried
                // once. Either way, the HID path ends without the 50 ms pause that the other
                // transports get.
                if (return_code != 0)
                {
                    Open_mutiHID(dev_realtek);
                    return_code = (UInt16)HID_i2cwrite(pnt, len, 0x6E, 0x00);
                    return;
                    }
                }
            }
            else
            {
            buffer_out[0] = 0x6E;   // Start Write , report ID must in index 0
            buffer_out[1] = 0x51;   // Func Command
            // For count 3 this is 0x84. The frame is 4 header bytes plus the payload, so 7 bytes
            // are copied and sent.
            buffer_out[2] = (byte)(0x80 + count + 1); // CheckSum, 0x80(FlashWrite)|0x02(Flash addoffset - byte num)=0x82
            buffer_out[3] = 0x03;   // Res
            for (Int32 i = 0; i < count; i++)
            {
                buffer_out[4 + i] = ary[i];   //Addr
            }
            int size_out = System.Runtime.InteropServices.Marshal.SizeOf(buffer_out[0]) * buffer_out.Length;
            IntPtr pnt_out = System.Runtime.InteropServices.Marshal.AllocHGlobal(size_out);
            try
            {
                System.Runtime.InteropServices.Marshal.Copy(buffer_out, 0, pnt_out, count + 4);

                if (VIA_Realtek == 0)
                {
                    // Control-out request 0xB2 sends exactly count + 4 bytes.
                    G_usb_control_msg(dev, 0x40, 0xB2, 0, 0, pnt_out, count + 4, 1000);
                }
                if (VIA_Realtek == 2)
                {
                    // GenLib writes are spaced by 200 ms on each side, so each write on this path
                    // takes at least 450 ms counting the final pause.
                    System.Threading.Thread.Sleep(200);
                    Gen_SetOSD(dev_genesys, pnt_out, count + 4);
                    System.Threading.Thread.Sleep(200);
                }
                

            }
            finally
            {
                // The finally block frees the unmanaged frame even when a native call throws.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pnt_out);
            }
                // Runs after every non-HID write, including selector values that send nothing.
                System.Threading.Thread.Sleep(50);
            }
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before Close, so it already holds 1 when the window's Closing and
            // Closed events run.
            RGBSetOK = 1;
            base.Close();
        }

        /// <summary>
        /// Each button swaps Col_Sel's foreground for a brush looked up by key. FindResource throws
        /// if the key is missing from the resources in scope.
        /// </summary>
        private void Button_Click_0(object sender, RoutedEventArgs e)
        {
            Col_Sel.Foreground = ( System.Windows.Media.Brush)FindResource("ComboBoxItemHighlightBrush0");
        }

        /// <summary>
        /// The button number and the brush suffix differ here and in the next two handlers: 1 uses
        /// Brush2, 2 uses Brush3 and 3 uses Brush1.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Col_Sel.Foreground = (System.Windows.Media.Brush)FindResource("ComboBoxItemHighlightBrush2");
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Col_Sel.Foreground = (System.Windows.Media.Brush)FindResource("ComboBoxItemHighlightBrush3");
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Col_Sel.Foreground = (System.Windows.Media.Brush)FindResource("ComboBoxItemHighlightBrush1");
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Pressing the left button anywhere not handled by a child drags the whole window.
            // DragMove needs that button to be down, which this handler guarantees.
            this.DragMove();
        }

        /// <summary>
        /// The three reads run one after another on the UI thread. On the HID path each takes at
        /// least 450 ms, so the window is unresponsive while loading.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            R = this.GetCurrentR();
            G = this.GetCurrentG();
            B = this.GetCurrentB();
            // program_start_flag is still 0 here, so any value-changed handler fired by these
            // assignments sends nothing back to the device.
            RX.Value = R;
            GX.Value = G;
            BX.Value = B;
            program_start_flag = 1;
            // Applies the Brush3 highlight at startup. The handler ignores its arguments, so
            // passing nulls is harmless.
            Button_Click_2(null, null);
        }

        /// <summary>
        /// Sends E0 04 and the slider value as a 3-byte payload, which SetOSD turns into its 0x85
        /// HID frame. The write is synchronous on the UI thread for every value change.
        /// </summary>
        private void RX_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (program_start_flag == 1)
            {
                Slider slider = sender as Slider;
                double sliderValue = slider.Value;
                // The double-to-byte cast drops the fraction, so a value of 127.8 sends 127.
                byte[] Ary = new byte[3] { 0xE0, 0x04, (byte)sliderValue };
                this.SetOSD(3, Ary);
            }
        }

        /// <summary>
        /// Same as RX_ValueChanged with command byte 0x05, which matches what GetCurrentG reads.
        /// </summary>
        private void GX_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (program_start_flag == 1)
            {
                Slider slider = sender as Slider;
                double sliderValue = slider.Value;
                byte[] Ary = new byte[3] { 0xE0, 0x05, (byte)sliderValue };
                this.SetOSD(3, Ary);
            }
        }

        /// <summary>
        /// Same as RX_ValueChanged with command byte 0x06, which matches what GetCurrentB reads.
        /// </summary>
        private void BX_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (program_start_flag == 1)
            {
                Slider slider = sender as Slider;
                double sliderValue = slider.Value;
                byte[] Ary = new byte[3] { 0xE0, 0x06, (byte)sliderValue };
                this.SetOSD(3, Ary);
            }
        }
    }
}
