/*
 * Declares P/Invoke entry points of CUESDK_2015.dll using the cdecl convention, covering device
 * enumeration, LED colour reads and writes, access control and property queries. For calls that
 * take an IntPtr buffer, the caller supplies unmanaged memory holding size entries. Calls that
 * return IntPtr hand back native pointers for the caller to marshal. Bool results are marshalled
 * as a 4-byte Win32 BOOL. When one is false, CorsairGetLastError gives the reason as a
 * CorsairError.
 */
using Norrano.ULightingEffects.Devices.Corsair.Enumeration;
using Norrano.ULightingEffects.Devices.Corsair.Structure;
using System;
using System.Runtime.InteropServices;
using System.Security;


namespace Norrano.ULightingEffects.Devices.Corsair
{
    [Serializable]
    [SuppressUnmanagedCodeSecurity()]
    public static class NativeCueMethods
    {
        [NonSerialized]
        public const string ModuleName = "CUESDK_2015.dll";

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CorsairSetLedsColors(int size, IntPtr ledsColors);

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CorsairSetLedsColorsBufferByDeviceIndex(int size, IntPtr ledsColors);

        /// <summary>
        /// Applies the colours queued by CorsairSetLedsColorsBufferByDeviceIndex; the buffered call
        /// on its own does not apply them.
        /// </summary>
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CorsairSetLedsColorsFlushBuffer();

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CorsairGetLedsColors(int size, IntPtr ledsColors);

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CorsairGetLedsColorsByDeviceIndex(int deviceIndex, int size, IntPtr ledsColors);

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CorsairGetDeviceCount();

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CorsairGetDeviceInfo(int deviceIndex);

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CorsairGetLedPositions();

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CorsairGetLedPositionsByDeviceIndex(int deviceIndex);

        /// <summary>
        /// Under the default ANSI marshalling, the char is passed as a single byte.
        /// </summary>
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern CorsairLedId CorsairGetLedIdForKeyName(char keyName);

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CorsairRequestControl(CorsairAccessMode accessMode);

        /// <summary>
        /// CorsairError includes CE_ProtocolHandshakeMissing, so this handshake is expected to run
        /// before the other calls.
        /// </summary>
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern CorsairProtocolDetails CorsairPerformProtocolHandshake();

        /// <summary>
        /// Returns the error from the most recent SDK call as a CorsairError value.
        /// </summary>
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern CorsairError CorsairGetLastError();

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CorsairReleaseControl(CorsairAccessMode accessMode);

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CorsairSetLayerPriority(Int32 priority);

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CorsairGetBoolPropertyValue(int deviceIndex, CorsairDevicePropertyId propertyId, out bool propertyValue);

        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CorsairGetInt32PropertyValue(int deviceIndex, CorsairDevicePropertyId propertyId, out int propertyValue);
    }
}
