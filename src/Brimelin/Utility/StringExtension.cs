/*
 * Turns an upper snake-case event name into a scene name by capitalizing each underscore-separated
 * word.
 */
namespace Brimelin.Utility
{
    /// <summary>
    /// string の拡張メソッド
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// ゲームイベント名をシーン名の書式に変換する（"TEAM_SELECT" → "TeamSelect"）
        /// </summary>
        /// <param name="eventName">ゲームイベント名</param>
        /// <returns>シーン名</returns>
        public static string ToSceneFormat(this string eventName)
        {
            string sceneName = "";
            foreach (string word in eventName.Split('_'))
            {
                // Each word keeps an upper first letter and lowers the rest. An empty word, from a
                // doubled or edge underscore or an empty name, makes Substring(0, 1) throw.
                sceneName += word.Substring(0, 1).ToUpperInvariant() + word.Substring(1).ToLowerInvariant();
            }
            return sceneName;
        }
    }
}
