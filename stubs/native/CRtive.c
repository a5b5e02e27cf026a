/* Stand-in for CRtive.dll, the keyboard/mouse LED driver that BrinoNo.InvkCRtive imports: two
   simulated devices (0 the K08 keyboard, 1 the M04 mouse). SetControlDevice answers -1 for a
   device that is not attached; SetMode keeps the mode, colour and cycle time a device was given.
   A test attaches devices and reads their state with the CrSim calls. */

static int attached[2], mode[2];
static unsigned int color[2], cycle[2];

int SetControlDevice(int x) { return x >= 0 && x < 2 && attached[x] ? x : -1; }

int SetMode(int Dev_K_M, int m, unsigned int c, unsigned int cycle_time)
{
    if (SetControlDevice(Dev_K_M) == -1) return -1;
    mode[Dev_K_M] = m;
    color[Dev_K_M] = c;
    cycle[Dev_K_M] = cycle_time;
    return 0;
}

/* simulation */
void CrSimAttach(int dev, int bAttached)
{
    if (dev < 0 || dev >= 2) return;
    attached[dev] = bAttached;
    mode[dev] = -1;
    color[dev] = cycle[dev] = 0;
}
int CrSimMode(int dev) { return dev >= 0 && dev < 2 ? mode[dev] : -1; }
unsigned int CrSimColor(int dev) { return dev >= 0 && dev < 2 ? color[dev] : 0; }
