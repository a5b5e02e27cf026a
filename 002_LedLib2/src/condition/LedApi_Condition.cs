/*
 * Names the system measures an LED condition can follow and three memory states, with None as
 * zero.
 */
using LedLib2;
using LedLib2.condition;

namespace LedLib2.condition
{
    public enum ConditionMode
    {
        None      = 0,
        CpuUsage  = 1,
        CpuTemp   = 2,
        SysTemp   = 3,
        CpuFanSpeed = 4,
        LanSpeed  = 5,
        MemoryState = 6,
        SataState = 7,
   	    TimeState = 8,
    }

    public enum MEMORY_STATE
    {
        Normal = 0,// 1066-1700
        Overclock = 1,
        XmpOn = 2//1702-Unqlim
    };

}
