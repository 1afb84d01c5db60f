/*
 * Sends the player to the store page for a review and shares text and an image through the
 * SocialConnector share sheet. IsCanReviewInApp is true only on iOS or Android, and OnAppReview
 * opens the iOS store address on iOS and a formatted store address everywhere else.
 */
using UnityEngine;

namespace Brimelin.Utility
{
    /// <summary>
    /// SNSの種類
    /// </summary>
    public enum SocialType
    {
        TWITTER,
    }

    /// <summary>
    /// ストア・SNS のプラグイン連携の共通処理
    /// </summary>
    public static class PluginUtility
    {
        /// <summary>
        /// アプリからレビューを依頼できるか（端末でのみ可能）
        /// </summary>
        public static bool IsCanReviewInApp
        {
            get { return SystemUtility.IsIOS || SystemUtility.IsAndroid; }
        }

        /// <summary>
        /// ストアのアプリページを開いてレビューを依頼する
        /// </summary>
        public static void OnAppReview()
        {
            if (SystemUtility.IsIOS)
            {
                Application.OpenURL(Config.IOS_STORE_URL);
            }
            else
            {
                Application.OpenURL(string.Format(Config.APP_STOR_URL_FORMAT, Config.APP_STOR_BUNDLE_ID));
            }
        }

        /// <summary>
        /// SNS投稿（共有画面で投稿先を選ぶため、投稿先ごとの処理の違いはない）
        /// </summary>
        /// <param name="type">投稿先のSNS</param>
        /// <param name="nameValuePairs">名前と値を交互に並べた投稿内容（"message" と "imagePath" を使う）</param>
        public static void OnSocialPost(SocialType type, object[] nameValuePairs)
        {
            string message = "";
            string imagePath = "";
            // Pairs are read two at a time. A trailing name without a value is ignored, unknown
            // names are skipped, and a later pair overrides an earlier one with the same name:
            // {"message", "Hi", "imagePath", "a.png"} shares "Hi" with a.png.
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                switch ((string)nameValuePairs[i])
                {
                    case "message":
                        message = (string)nameValuePairs[i + 1];
                        break;
                    case "imagePath":
                        imagePath = (string)nameValuePairs[i + 1];
                        break;
                }
            }

            SocialConnector.SocialConnector.Share(message, "", imagePath);
        }
    }
}
