/*
 * Steps of the loading scene's fade, from fade-in start to fade-out completion.
 */
namespace Brimelin.Controller.Enum
{
    /// <summary>
    /// ローディングシーンの状態
    /// </summary>
    public enum LoadSceneEnum
    {
        FADE_IN_START,
        FADE_IN_COMPLETE,
        FADE_OUT_START,
        FADE_OUT_COMPLETE
    }
}
