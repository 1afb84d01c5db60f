/*
 * Sets up a Button that shares a screenshot, a bundled share image or plain text, with a fixed
 * download and hashtag text appended. OnInitUI stores the post type, the screen crop rectangle and
 * two callbacks, then replaces the button's click listener. On click, the SCREEN_SHOT type first
 * runs the ScreenShot coroutine, which saves a cropped capture under a path numbered by a saved
 * counter and then calls Post; the other two types call Post directly. Post chooses the iOS
 * SocialConnector path or the Android plugin path and then runs the after-callback.
 */
using System;
using System.Collections;
using System.IO;
using Brimelin.Base;
using Brimelin.Manager.Data;
using Brimelin.Manager.Sound;
using Brimelin.Manager.Sync;
using Brimelin.Utility;
using SocialConnector;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button + ソーシャル行動クラス
/// </summary>
public class SocialButtonUI : MonoBehaviour
{
    /// <summary>
    /// ポストタイプ
    /// </summary>
    PostEnum PostType;

    /// <summary>
    /// 取得範囲
    /// </summary>
    Vector2 ScreenMin;
    /// <summary>
    /// ScreenMin and ScreenMax are fractions of the screen size: (0,0) is the bottom-left corner
    /// and (1,1) is the top-right corner.
    /// </summary>
    Vector2 ScreenMax;

    /// <summary>
    /// ソーシャルボタン処理実行前デリゲート（主にUIを消す）
    /// </summary>
    BeforeFunc _beforeFunc;

    /// <summary>
    /// 最後まで処理終えた時のデリゲート（主に各UIを復活させる）
    /// </summary>
    AfterFunc _afterFunc;

    /// <summary>
    /// ソーシャル関連初期化
    /// </summary>
    public void OnInitUI(
        PostEnum postEnum,
        Vector2 screenMin = new Vector2(),
        Vector2 screenMax = new Vector2(),
        string message = "",
        BeforeFunc beforeFunc = null,
        AfterFunc afterFunc = null
    )
    {
        // An unset maximum becomes (1,1), so the default min (0,0) and max (1,1) crop the whole
        // screen.
        if (screenMax == Vector2.zero)
            screenMax = Vector2.one;

        PostType = postEnum;
        ScreenMin = screenMin;
        ScreenMax = screenMax;

        _beforeFunc = beforeFunc;
        _afterFunc = afterFunc;

        //ボタン初期化
        var button = GetComponent<Button>();
        // Removing earlier listeners keeps repeated OnInitUI calls from stacking several posts on
        // a single click.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            //音を鳴らす
            SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);

            //必ず実行するデリゲート
            if (_beforeFunc != null)
                _beforeFunc();
            // Clearing the before-callback after its first run means it fires only on the first
            // click after each OnInitUI.
            _beforeFunc = null;

            //Google広告実行ブロック状態
            SyncManager.I.IsBlockAdByRevivalToAdClosed = true;

            //ポストタイプごとに処理
            switch (PostType)
            {
                case PostEnum.SCREEN_SHOT:
                    // A screenshot must finish saving to disk before Post reads its path, so
                    // posting happens in the coroutine's callback.
                    StartCoroutine(ScreenShot(() =>
                    {
                        Post(message);
                    }));
                    break;
                case PostEnum.SHARE_IMAGE:
                case PostEnum.TEXT_ONLY:
                    // SHARE_IMAGE and TEXT_ONLY need no capture; Post handles their difference.
                    Post(message);
                    break;
            }
        });
    }

    /// <summary>
    /// ソーシャル投稿
    /// </summary>
    void Post(string message)
    {
        //画像ファイルパス
        string imagePath = "";
        // For SCREEN_SHOT, imageByte stays null until the Android branch reads the file back.
        byte[] imageByte = null;

        //ポストタイプごとに処理
        switch (PostType)
        {
            case PostEnum.SCREEN_SHOT:
                //スクショのファイルパス取得
                imagePath = ScreenShotFilePath;
                break;
            case PostEnum.SHARE_IMAGE:
                //共有専用画像バイトデータ・画像パス取得
                imageByte = SystemUtility.DeCompress(
                    Resources.Load<Sprite>("Textures/share_image").texture
                ).EncodeToJPG();
                // The bundled sprite texture goes through SystemUtility.DeCompress, is encoded as
                // JPEG and is written to a fixed file name, overwriting the previous share image
                // each time.
                File.WriteAllBytes(Application.persistentDataPath + "/share_image.jpg", imageByte);
                imagePath = Application.persistentDataPath + "/share_image.jpg";
                break;
            case PostEnum.TEXT_ONLY:
                //実行なし
                break;
        }

        //メッセージにURL付加
        message += "↓ダウンロードはこちら↓\niPhone:http://download.example/ios\nAndroid:http://download.example/android\n#おしゅしだよ\n#だょだょ";

        // On a platform that is neither iOS nor Android, neither branch runs and _afterFunc is not
        // called.
        if (SystemUtility.IsIOS)
        {
            // TEXT_ONLY uses the overload without an image path. The other types pass the file
            // written or captured above.
            if (PostType == PostEnum.TEXT_ONLY)
            {
                //画像なしでShare投稿を実行
                SocialConnector.SocialConnector.Share(message, "");
            }
            else
            {
                //画像ありでShare投稿を実行
                SocialConnector.SocialConnector.Share(message, "", imagePath);
            }

            //投稿した後の処理
            if (_afterFunc != null)
                _afterFunc();
        }
        else if (SystemUtility.IsAndroid)
        {
            //画像ファイルパスが有効の場合
            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                // The plugin receives both the image bytes and the path. The bytes are filled only
                // when a non-empty path points to an existing file.
                imageByte = File.ReadAllBytes(imagePath);
            }

            //共有ボタンクリック
            PluginUtility.OnSocialPost(SocialType.TWITTER, new object[]{
                "image", imageByte,
                "imagePath", imagePath,
                "message", message
            });

            //投稿した後の処理
            if (_afterFunc != null)
                _afterFunc();
        }
    }

    /// <summary>
    /// スクリーンショットを撮影して指定のパスに保存
    /// </summary>
    /// <returns></returns>
    IEnumerator ScreenShot(Action callbackAction = null)
    {
        //初期化
        float loopTime = 0f;
        // loopTime is shared by every wait loop below, so the 5-second limit covers the whole
        // coroutine, not each wait separately. Exceeding it ends the coroutine without calling the
        // callback, and nothing is posted.
        float waitLimitTime = 5f;

        //画像保存先ディレクトリパス
        string directoryPath;
        if (SystemUtility.IsEditor)
        {
            directoryPath = "/Users/devuser/Downloads/Gomi/images";
        }
        else
        {
            directoryPath = Application.persistentDataPath + "/images";
        }

        //画像保存先ディレクトリが存在しない場合
        if (!Directory.Exists(directoryPath))
        {
            //ディレクトリを作成
            Directory.CreateDirectory(directoryPath);
            // Waits at least one frame, then polls until the created directory can be seen.
            yield return new WaitForEndOfFrame();

            //生成されるまで無限ループ
            while (!Directory.Exists(directoryPath))
            {
                //十分時間が経過したら終了
                loopTime += Time.deltaTime;
                if (loopTime > waitLimitTime)
                    yield break;

                //1つ飛ばす
                yield return new WaitForEndOfFrame();
            }
        }

        //スクリーンショット有効の場合
        if (File.Exists(ScreenShotFilePath))
        {
            //前のスクリーンショットファイル削除
            File.Delete(ScreenShotFilePath);
            // Deletes the file for the current counter value before the counter moves on.
            yield return new WaitForEndOfFrame();

            //削除されるまで無限ループ
            while (File.Exists(ScreenShotFilePath))
            {
                //十分時間が経過したら終了
                loopTime += Time.deltaTime;
                if (loopTime > waitLimitTime)
                    yield break;

                //1つ飛ばす
                yield return new WaitForEndOfFrame();
            }
        }

        //スクリーンショット保存
        var count = DataManager.OnGet<int>(DataManager.SaveKeyEnum.SCREEN_SHOT_COUNT);
        count += 1;
        // The counter is saved before capture, so ScreenShotFilePath below already names the new
        // file. For example, count 4 becomes 5, and 5.png is expected.
        DataManager.OnSave(DataManager.SaveKeyEnum.SCREEN_SHOT_COUNT, count, false);
        if (SystemUtility.IsEditor)
        {
            // Outside the editor the capture path is passed as a relative "images/<count>.png",
            // while the wait loop below polls ScreenShotFilePath.
            ScreenCapture.CaptureScreenshot(ScreenShotFilePath);
        }
        else
        {
            ScreenCapture.CaptureScreenshot("images/" + count + ".png");
        }

        //スクリーンショットが保存されるまで待ち
        while (!File.Exists(ScreenShotFilePath))
        {
            //十分時間が経過したら強制的に終了
            loopTime += Time.deltaTime;
            if (loopTime > waitLimitTime)
                yield break;

            //1つ飛ばす
            yield return new WaitForEndOfFrame();
        }
        // Worked crop: ScreenMin (0.1,0.2) and ScreenMax (0.9,1.0) on a 1080x1920 screen give
        // origin (108,384) and size 864x1536 pixels.
        yield return new WaitForEndOfFrame();

        //起点座標取得
        float pointX = ScreenMin.x * Screen.width;
        float pointY = ScreenMin.y * Screen.height;

        //高さ取得
        float width = (ScreenMax.x - ScreenMin.x) * Screen.width;
        float height = (ScreenMax.y - ScreenMin.y) * Screen.height;

        //切り取る矩形を生成して切り取り
        //スクリーン情報と同じ白紙生成
        Texture2D tex2D = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // The texture matches the full screen size, so ReadPixels at destination (0,0) always fits
        // inside it.
        yield return new WaitForEndOfFrame();

        //白紙に対してスクリーンショットを焼き付け
        yield return tex2D.LoadImage(File.ReadAllBytes(ScreenShotFilePath));
        yield return new WaitForEndOfFrame();

        //白紙に対して、左下の始点座標、高さを指定して、指定領域を書き出し
        tex2D.ReadPixels(new Rect(pointX, pointY, width, height), 0, 0, false);
        yield return new WaitForEndOfFrame();
        tex2D.Apply();

        //切り取った領域の分だけの白紙を生成
        Texture2D newTex2D = new Texture2D((int)width, (int)height, TextureFormat.RGB24, false);
        yield return new WaitForEndOfFrame();

        //元画像の切り取った領域を全て配列に保存
        Color[] colors = tex2D.GetPixels(0, 0, (int)width, (int)height, 0);
        yield return new WaitForEndOfFrame();

        //切り取った配列をピクセルとして反映
        newTex2D.SetPixels(0, 0, (int)width, (int)height, colors);
        yield return new WaitForEndOfFrame();
        newTex2D.Apply();

        //画像生成
        //切り取った元画像を初期化
        byte[] bytes = newTex2D.EncodeToPNG();
        // Both textures are destroyed after encoding, because Texture2D objects are not freed by
        // garbage collection.
        Destroy(tex2D);
        tex2D = null;

        //切り取ったデータを破壊
        Destroy(newTex2D);
        newTex2D = null;

        //スクショを保存、切り取ったシェア画像を保存
        File.WriteAllBytes(ScreenShotFilePath, bytes);
        while (!File.Exists(ScreenShotFilePath))
        {
            //十分時間が経過したら強制的に終了
            loopTime += Time.deltaTime;
            if (loopTime > waitLimitTime)
                yield break;

            //1つ飛ばす
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();

        //コールバック実行
        if (callbackAction != null)
        {
            // Called only when every wait finished inside the time limit.
            callbackAction();
        }
    }

    /// <summary>
    /// スクリーンショットファイルパス
    /// </summary>
    string ScreenShotFilePath
    {
        get
        {
            var fileName = DataManager.OnGet<int>(DataManager.SaveKeyEnum.SCREEN_SHOT_COUNT) + ".png";
            // The file name is the saved screenshot counter plus ".png". The editor uses a fixed
            // local directory; other builds use images under persistentDataPath.
            return SystemUtility.IsEditor ? "/Users/devuser/Downloads/Gomi/images/"
                    + fileName : Application.persistentDataPath + "/images/" + fileName;
        }
    }

    /// <summary>
    /// Post and the click handler branch on these values.
    /// </summary>
    public enum PostEnum
    {
        SHARE_IMAGE,
        SCREEN_SHOT,
        TEXT_ONLY,
    }

    /// <summary>
    /// 処理実行前に実行するデリゲート（主にUIを消す）
    /// </summary>
    public delegate void BeforeFunc();

    /// <summary>
    /// 処理が最後まで終了した時に実行されるデリゲート（主に各UIを復活させる）
    /// </summary>
    public delegate void AfterFunc();
}
