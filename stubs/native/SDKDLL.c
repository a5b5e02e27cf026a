/* Stand-in for SDKDLL.dll, the keyboard/mouse LED SDK that GarleLixLedDevice.Lib_fun imports:
   ten simulated devices (CM_LED_Device 0..9). SetControlDevice picks the device that the next
   calls of the same thread act on; a plugged device keeps whether software controls its LEDs,
   the full colour it was given and its built-in effect. A test plugs devices and reads their
   state with the SdkSim calls. */

#define DEVS 10

static __thread int sel = -1;
static int plugged[DEVS], control[DEVS], effect[DEVS];
static unsigned int color[DEVS];

static int on(void) { return sel >= 0 && sel < DEVS && plugged[sel]; }

void SetControlDevice(int devIndex) { sel = devIndex; }

unsigned char IsDevicePlug(void) { return on() ? 1 : 0; }

unsigned char EnableLedControl(int bEnable)
{
    if (!on()) return 0;
    control[sel] = bEnable != 0;
    return 1;
}

int SetFullLedColor(unsigned char r, unsigned char g, unsigned char b)
{
    if (!on() || !control[sel]) return 0;
    color[sel] = (unsigned int)r << 16 | (unsigned int)g << 8 | b;
    return 1;
}

unsigned char SwitchLedEffect(int iEffectIndex)
{
    if (!on() || control[sel]) return 0;
    effect[sel] = iEffectIndex;
    return 1;
}

/* simulation */
void SdkSimPlug(int dev, int bPlugged)
{
    if (dev < 0 || dev >= DEVS) return;
    plugged[dev] = bPlugged;
    control[dev] = effect[dev] = 0;
    color[dev] = 0;
}
unsigned int SdkSimColor(int dev) { return dev >= 0 && dev < DEVS ? color[dev] : 0; }
int SdkSimEffect(int dev) { return dev >= 0 && dev < DEVS ? effect[dev] : -1; }
