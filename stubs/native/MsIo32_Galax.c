/* Stand-in for MsIo32_Galax.dll, the SMBus driver through which GalaxRamLedObject drives the LED
   controller of Galax / HT Micron memory modules. A simulated controller: InitializeSMB succeeds
   only when a test has attached modules; SetGalaxEffect keeps the mode, speed and colour
   (0xAARRGGBB) last sent. A test attaches modules and reads this state with the GalaxSim calls. */

static int present, mode = -1, speed;
static unsigned int color;

int InitializeSMB(void *hwnd) { return present; }

/* the simulated bus holds nothing to release */
void ShutdownSMB(void) { }

void SetGalaxEffect(unsigned char LedMode, unsigned short Speed, unsigned char ColorIndex, unsigned int dwColor)
{
    if (!present) return;
    mode = LedMode;
    speed = Speed;
    color = dwColor;
}

/* simulation */
void GalaxSimAttach(int bPresent)
{
    present = bPresent;
    mode = -1;
    speed = 0;
    color = 0;
}
int GalaxSimMode(void) { return mode; }
int GalaxSimSpeed(void) { return speed; }
unsigned int GalaxSimColor(void) { return color; }
