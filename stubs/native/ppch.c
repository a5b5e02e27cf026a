/* Stand-in for ppch.dll, the PCH driver that LedLib2.condition.InvokePpch imports (Initial,
 * GetPchMode). The SATA mode of the simulated chipset is the environment variable PPCH_SATA_MODE
 * (e.g. "AHCI", "RAID"), set by a test; unset means the machine reports no mode (""). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

uint32_t Initial(void)
{
    return 0;
}

uint32_t GetPchMode(char *buf, int len)
{
    const char *mode = getenv("PPCH_SATA_MODE");
    if (buf == 0 || len < 1)
        return 4317;
    strncpy(buf, mode ? mode : "", (size_t)len - 1);
    buf[len - 1] = 0;
    return 0;
}
