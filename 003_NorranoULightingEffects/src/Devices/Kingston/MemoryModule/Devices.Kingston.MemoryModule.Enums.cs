/*
 * Lighting-mode codes for one memory module family; -1 marks an unknown mode, 0 keeps the current
 * one.
 */
using System.Security;

namespace Norrano.ULightingEffects.Devices.Kingston.MemoryModule
{
    enum KingstonLedMode
    {
        Unknown = -1,
        KeepCurrentMode = 0,
        Off = 1,
        Running = 2,
        Breath = 3,
        ColorCycle = 4,
        Rainbow = 5,
        Blink = 6,
        DBlink = 7,
        Meteor = 8,
        Static = 9
    };
}
