/* Stand-in for MSIO32.dll, the SMBus driver through which PatriotMemoryDevice drives the LED
   controller of Patriot memory modules. A simulated controller: InitializeSMB succeeds only when a
   test has attached modules; RGBI2CMode(3, mode, interval, 0) selects an effect (0..8, the
   PatriotLedMode numbers) with its interval, while the control bytes (0xAA, 0xFA) leave it as it
   is; SetRGB keeps the colour. A test attaches modules and reads this state with the PatriotSim
   calls. */

static int present, mode = -1, interval;
static unsigned int color;

int InitializeSMB(void *hwnd) { return present; }

void SetRGB(unsigned char Channel_Cnt, unsigned char value_R, unsigned char value_G, unsigned char value_B)
{
    if (!present) return;
    color = (unsigned int)value_R << 16 | (unsigned int)value_G << 8 | value_B;
}

void RGBI2CMode(unsigned char Data0, unsigned char Data1, unsigned char Data2, unsigned char Data3)
{
    if (!present || Data0 != 0x03 || Data1 > 8) return;
    mode = Data1;
    interval = Data2;
}

/* simulation */
void PatriotSimAttach(int bPresent)
{
    present = bPresent;
    mode = -1;
    interval = 0;
    color = 0;
}
int PatriotSimMode(void) { return mode; }
int PatriotSimInterval(void) { return interval; }
unsigned int PatriotSimColor(void) { return color; }
