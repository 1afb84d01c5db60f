/*
 * Wraps platform checks, the full-screen flag and the device activity indicator. It adds two
 * helpers: copying a texture into a new one that can be read and written, and writing a number
 * with 億 and 万 units.
 */
using UnityEngine;

namespace Brimelin.Utility
{
    /// <summary>
    /// 端末・システム関連の共通処理
    /// </summary>
    public static class SystemUtility
    {
        /// <summary>
        /// エディタ上で実行中か
        /// </summary>
        public static bool IsEditor
        {
            get { return Application.isEditor; }
        }

        /// <summary>
        /// iOS端末で実行中か
        /// </summary>
        public static bool IsIOS
        {
            get { return Application.platform == RuntimePlatform.IPhonePlayer; }
        }

        /// <summary>
        /// Android端末で実行中か
        /// </summary>
        public static bool IsAndroid
        {
            get { return Application.platform == RuntimePlatform.Android; }
        }

        /// <summary>
        /// フルスクリーン表示
        /// </summary>
        public static bool FullScreenMode
        {
            // Write-only: assigning sets Screen.fullScreen, and there is no way to read it back
            // here.
            set { Screen.fullScreen = value; }
        }

        /// <summary>
        /// 端末のインジケータ（通信中のくるくる）の表示開始
        /// </summary>
        /// <param name="isLarge">大きいインジケータで表示するか</param>
        public static void OnIndicatorStart(bool isLarge)
        {
            // Android はスタイルを設定しないとインジケータが表示されない
            if (IsAndroid)
            {
                Handheld.SetActivityIndicatorStyle(isLarge ? AndroidActivityIndicatorStyle.Large : AndroidActivityIndicatorStyle.Small);
            }

            Handheld.StartActivityIndicator();
        }

        /// <summary>
        /// 端末のインジケータの表示終了
        /// </summary>
        public static void OnIndicatorStop()
        {
            Handheld.StopActivityIndicator();
        }

        /// <summary>
        /// テクスチャをピクセルの読み書きができるテクスチャに複製する
        /// </summary>
        /// <param name="source">複製元のテクスチャ</param>
        /// <returns>読み書き可能なテクスチャ</returns>
        public static Texture2D DeCompress(Texture2D source)
        {
            // The copy is a new texture of the same size. SetPixels only stages the pixels, and
            // Apply uploads them, so it has to come before the texture is returned.
            Texture2D readableTexture = new Texture2D(source.width, source.height);
            readableTexture.SetPixels(source.GetPixels());
            readableTexture.Apply();
            return readableTexture;
        }

        /// <summary>
        /// 数値を「万」「億」の単位付きの文字列に変換する（12000 → 1万2000、150000000 → 1億5000万）
        /// </summary>
        /// <param name="number">数値</param>
        /// <returns>単位付きの文字列</returns>
        public static string ConvertNumberToKanji(int number)
        {
            // The number splits into 億 (10^8), 万 (10^4) and a remainder: 123456789 gives 1, 2345
            // and 6789, which reads "1億2345万6789". Zero parts are left out, so 100000000 gives
            // "1億".
            int oku = number / 100000000;
            int man = number / 10000 % 10000;
            int ichi = number % 10000;

            string result = "";
            if (oku > 0)
            {
                result += oku + "億";
            }
            if (man > 0)
            {
                result += man + "万";
            }
            // 1万未満の端数、または0のとき
            if (ichi > 0 || result == "")
            {
                result += ichi;
            }
            return result;
        }
    }
}
