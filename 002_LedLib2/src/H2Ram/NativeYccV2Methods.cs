/*
 * Declares Cdecl imports from yccV2.dll for physical memory mapping, SMI calls, model-specific
 * register access and port I/O in three widths. ExactSpelling means each export must carry exactly
 * the method's name. The class holds no state, and each call goes straight to the native library.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace LedLib2.H2Ram
{
    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each native call.
    /// </summary>
    [Serializable]
    [SuppressUnmanagedCodeSecurity]
    public static class NativeYccV2Methods
    {
        [NonSerialized]
        public const String ModuleName = "yccV2.dll";

        // --DLL API-- "yccV2.dll"
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr MapMem(uint phyAddr, uint memSize);

        /// <summary>
        /// Needs the size passed alongside the pointer, unlike UnMapMemEx.
        /// </summary>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnMapMem(IntPtr pVirAddr, uint memSize);
        

        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr MapMemEx(UInt64 Address, UInt64 Length);

        /// <summary>
        /// The bool return is marshalled by default as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool UnMapMemEx(IntPtr ptr);       
        
        /// <summary>
        /// Each register is passed by reference, so values the native side writes back land in the
        /// caller's variables.
        /// </summary>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SMICmd(ref uint eax, ref uint ebx, ref uint ecx, ref uint edx, ref uint esi, ref uint edi, ref uint flag);  
        
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SMICmd64(ref UInt64 eax, ref UInt64 ebx, ref UInt64 ecx, ref UInt64 edx, ref UInt64 esi, ref UInt64 edi, ref UInt64 flag);
        
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ReadMSR(uint idx, out UInt64 data);
    
        /// <summary>
        /// Unlike ReadMSR, the result goes into memory the caller points to, so the caller
        /// allocates and reads it.
        /// </summary>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ReadMSR64(UInt64 idx, IntPtr data);
    
        /// <summary>
        /// The value travels by reference as a pointer to a 64-bit word.
        /// </summary>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint WriteMSR(uint idx, ref UInt64 data);
    
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint WriteMSR64(UInt64 idx, IntPtr data);  
        
        /// <summary>
        /// The three output calls write 8, 16 and 32 bits to a port, matching their value types.
        /// </summary>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void gb_outp(uint Port, byte DataValue);             
        
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void gb_outpw(uint Port, ushort DataValue);

        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void gb_outpd(uint Port, uint DataValue);

        /// <summary>
        /// Reads return the port value directly, at the width of the return type.
        /// </summary>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte gb_inp(uint Port);

        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern ushort gb_inpw(uint Port);

        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint gb_inpd(uint Port);
    }
}
