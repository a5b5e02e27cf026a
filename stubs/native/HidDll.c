/* Stand-in for HidDll.dll, the KM780 keyboard's LED library that ZalleRaLedDevice.InvkHidDll
   imports: one simulated keyboard with 8 profiles, each keeping the LED mode, colour and
   breathing colour sent to it. The library looks for the keyboard through WMI, which Mono does
   not have, so here only FENROTORLedDevCtrlObject's finalizer reaches it (UnIntialDllInfo). */

#define PROFILES 8

static int inited;
static unsigned int mode[PROFILES], color[PROFILES], breathing[PROFILES];

int InitialDllInfo(void *hWnd) { (void)hWnd; inited = 1; return 1; }

void UnIntialDllInfo(void) { inited = 0; }

int SetCurrentProfile(unsigned int ProfileID) { return inited && ProfileID < PROFILES; }

int SendLedMode(unsigned int ProfileID, unsigned int m)
{
    if (!SetCurrentProfile(ProfileID)) return 0;
    mode[ProfileID] = m;
    return 1;
}

int SendLedColor(unsigned int ProfileID, unsigned int c)
{
    if (!SetCurrentProfile(ProfileID)) return 0;
    color[ProfileID] = c;
    return 1;
}

int SendBreathingLedColor(unsigned int ProfileID, unsigned int c)
{
    if (!SetCurrentProfile(ProfileID)) return 0;
    breathing[ProfileID] = c;
    return 1;
}
