/*
 * Passes string, int and float values straight through to UnityEngine.PlayerPrefs and stores long
 * and bool in that same store on top of them; Flush calls Save to write pending changes.
 */
namespace Brimelin.Utility
{
    /// <summary>
    /// UnityEngine.PlayerPrefs に long と bool の保存を加えたもの
    /// long は10進数の文字列、bool は 1 / 0 の int として保存する
    /// </summary>
    public static class PlayerPrefs
    {
        public static void SetString(string key, string value)
        {
            UnityEngine.PlayerPrefs.SetString(key, value);
        }

        public static string GetString(string key, string defaultValue)
        {
            return UnityEngine.PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return UnityEngine.PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            UnityEngine.PlayerPrefs.SetFloat(key, value);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return UnityEngine.PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static void SetLong(string key, long value)
        {
            // Unity's store has no 64-bit integer, so 9000000000 is kept as the string
            // "9000000000" under the same key space as SetString.
            UnityEngine.PlayerPrefs.SetString(key, value.ToString());
        }

        public static long GetLong(string key, long defaultValue)
        {
            // The default takes the same string round trip. A stored string that is not a valid
            // long, such as one written by SetString, makes Parse throw.
            return long.Parse(UnityEngine.PlayerPrefs.GetString(key, defaultValue.ToString()));
        }

        public static void SetBool(string key, bool value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            // Only a stored 1 reads back as true, so any other stored int comes back false.
            return UnityEngine.PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        /// <summary>
        /// 変更された値をディスクに書き込む
        /// </summary>
        public static void Flush()
        {
            UnityEngine.PlayerPrefs.Save();
        }
    }
}
