/*
 * Lists the scenes with fixed values; Launcher, at 0, is the default.
 */
namespace EvdeNex.NavigationController.Scene
{
    public enum SceneType
    {
        Launcher                = 0,
        InfinitGame             = 1,
        TimeGame                = 2,
    }
}
