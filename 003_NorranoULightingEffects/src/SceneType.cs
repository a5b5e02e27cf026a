/*
 * Names lighting scenes: No is -1 and the rest count up from Still at 0 in order, so Off is 5.
 */
namespace Norrano.ULightingEffects
{
    public enum SceneType
    {
        No = -1,
        Still,
        Breath,
        Beat,
        MixColor,
        Flash, 
        Off,
        DFlash, 
        Wave, 
        StarSlide,
        Meteor,
        Shaking, 
        Explode, 
        Recover,
        DoubleMeteor, 
        ColorStack,
        ColorRain
    };

}
