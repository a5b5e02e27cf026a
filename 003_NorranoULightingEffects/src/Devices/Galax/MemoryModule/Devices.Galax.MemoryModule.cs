namespace Norrano.ULightingEffects.Devices.Galax.MemoryModule
{
}
