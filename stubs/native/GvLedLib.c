/* Stand-in for GvLedLib.dll, the peripherals LED SDK, for the one entry the library imports
   itself: dllexp_GvLedSetDeviceStateChangeCallbackFunc (GBPeripheralsLedAPI.GBLedPeripherals).
   The SDK's other calls are the managed stand-in GBPeripheralsLedAPI.InvkGvLedApi; when a test
   plugs or unplugs one of its simulated devices it calls GvLedSimDeviceStateChanged, which tells
   the registered callback, as the SDK does when a device comes or goes. */

typedef void (*GvDeviceStateChanged)(int iConntState, int iDeviceID);

static GvDeviceStateChanged state_changed;

unsigned int dllexp_GvLedSetDeviceStateChangeCallbackFunc(GvDeviceStateChanged cb)
{
    state_changed = cb;
    return 0;
}

/* simulation: a device changed (1 connected, 2 disconnected) */
void GvLedSimDeviceStateChanged(int iConntState, int iDeviceID)
{
    if (state_changed)
        state_changed(iConntState, iDeviceID);
}
