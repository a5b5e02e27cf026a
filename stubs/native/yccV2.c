/* Stand-in for yccV2.dll, the port I/O driver that LedLib2.H2Ram.NativeYccV2Methods imports: only
 * the dword port calls the ISA bridge makes (gb_outpd, gb_inpd). It simulates the PCI configuration
 * mechanism: a dword written to port 0xCF8 selects a register, port 0xCFC reads or writes that
 * register of a simulated configuration space that starts all zero. Other ports read 0xFFFFFFFF. */
#include <stdint.h>

#define CFG_ADDR 0xCF8u
#define CFG_DATA 0xCFCu
#define MAX_REGS 256

static uint32_t cfg_addr;
static uint32_t reg_addr[MAX_REGS];
static uint32_t reg_val[MAX_REGS];
static int reg_count;

static uint32_t *cfg_reg(int create)
{
    uint32_t a = cfg_addr & ~3u;
    for (int i = 0; i < reg_count; i++)
        if (reg_addr[i] == a)
            return &reg_val[i];
    if (!create || reg_count == MAX_REGS)
        return 0;
    reg_addr[reg_count] = a;
    reg_val[reg_count] = 0;
    return &reg_val[reg_count++];
}

void gb_outpd(uint32_t port, uint32_t value)
{
    if (port == CFG_ADDR)
        cfg_addr = value;
    else if (port == CFG_DATA && (cfg_addr & 0x80000000u))
        *cfg_reg(1) = value;
}

uint32_t gb_inpd(uint32_t port)
{
    if (port == CFG_ADDR)
        return cfg_addr;
    if (port == CFG_DATA && (cfg_addr & 0x80000000u)) {
        uint32_t *r = cfg_reg(0);
        return r ? *r : 0;
    }
    return 0xFFFFFFFFu;
}
