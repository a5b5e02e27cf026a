/*
 * Array-control version codes; zero means none, one means Ver1.
 */
namespace Norrano.ULightingEffects.IT8295
{
    public enum ArrayCtrl
    {
        None = 0,
        Ver1 = 1
    }
}
