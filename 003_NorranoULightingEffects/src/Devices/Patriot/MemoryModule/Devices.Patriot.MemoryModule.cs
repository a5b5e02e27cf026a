namespace Norrano.ULightingEffects.Devices.Patriot.MemoryModule
{
}
