/// <summary>
/// LOADINGのUIの機能を持つクラス
/// </summary>

using UnityEngine;
using UnityEngine.UI;

using Brimelin.Manager.Resource;
using Brimelin.Utility;
using System;
using ColorUtility = Brimelin.Utility.ColorUtility;

/// <summary>
/// Loading overlay that fades in a dimmed black background and a running character and animates the
/// loading text with dots. Once every OnInit or OnAddInit has been matched by an OnEnd, it fades
/// out, runs the stored callbacks and destroys itself.
/// </summary>
public class LoadingUI : MonoBehaviour
{
    readonly string defLoadingMessage = "ろ〜でぃんぐ中";
    /// <summary>
    /// Duration of the character and text fades, in seconds.
    /// </summary>
    readonly float charaFadeSec = 0.2f;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Transform charaParentTf;

    [SerializeField]
    private Text messageText;

    private Action afterFadeInFunc, afterFadeOutFunc;

    private bool isFadeInBackground;
    private bool isFadeInCharaImages;
    private float charaAlpha;

    private bool isFadeOutBackground;
    private bool isFadeOutCharaImages;

    private bool isTextLoading;

    /// <summary>
    /// Request counts: OnInit sets initCount to 1, each OnAddInit adds one, and each OnEnd adds one
    /// to endCount. The fade-out starts only when the two counts are equal.
    /// </summary>
    private int initCount, endCount;

    private Image[] charaImages;

    private void Awake()
    {
        GameObject charaObj = Instantiate(ResourceManager.OnLoadResurce<GameObject>(ResourceManager.ResurceEnum.UI_CHARACTER, "chara_multi_ui_1"), charaParentTf, false);
        charaObj.transform.localScale = Vector3.one;
        // Collected once so the fades can change just the character's alpha.
        charaImages = charaObj.GetComponentsInChildren<Image>();
        charaObj.GetComponent<Animation>().Play("RunLoop");

        foreach (Image image in GetComponentsInChildren<Image>())
        {
            // Subtracting alpha times black zeroes only the alpha and keeps RGB, so every image
            // under this object starts invisible.
            image.color -= image.color.a * Color.black;
        }

        messageText.color = ColorUtility.Alpha;
        messageText.text = defLoadingMessage;
    }

    private float loadingTextDeltaTime;

    private void Update()
    {
        if (isTextLoading) LoadingTextUpdate();

        //フェードイン
        if (isFadeInBackground)
        {
            // Only the alpha channel of black is nonzero, so alpha rises by about 1 per second and
            // reaches the 0.5 cap in about half a second.
            if (backgroundImage.color.a < 0.5f)
            { backgroundImage.color += Color.black * Time.deltaTime; }
            else
            {
                backgroundImage.color = Color.black * 0.5f;
                isFadeInBackground = false;
            }
        }
        if (isFadeInCharaImages)
        {
            if (charaAlpha < 1f)
            {
                // With charaFadeSec at 0.2, a frame at 60 fps adds about 0.083, so the fade takes
                // about 12 frames. The callback fires on the frame after alpha reaches 1.
                charaAlpha += Time.deltaTime / charaFadeSec;
                charaAlpha = charaAlpha > 1f ? 1f : charaAlpha;
            }
            else {
                charaAlpha = 1f;
                isFadeInCharaImages = false;
                if (afterFadeInFunc != null)
                {
                    afterFadeInFunc();
                    // Cleared after the call so the same callbacks cannot run a second time.
                    afterFadeInFunc = null;
                }
            }

            foreach (Image image in charaImages)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, charaAlpha);
            }
            // The text alpha follows the character alpha, added on top of ColorUtility.Alpha.
            messageText.color = ColorUtility.Alpha + Color.black * charaAlpha;
            // Returning here skips the fade-out handling while the character fade-in is still
            // running.
            return;
        }

        //フェードアウト
        if (isFadeOutCharaImages)
        {
            if (charaAlpha > 0)
            {
                // Falls at the same 0.2 second rate and is clamped at 0.
                charaAlpha -= Time.deltaTime / charaFadeSec;
                charaAlpha = charaAlpha < 0f ? 0f : charaAlpha;
                foreach (Image image in charaImages)
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, charaAlpha);
                }
            }
            else
            {
                charaAlpha = 0;
                foreach (Image image in charaImages)
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, charaAlpha);
                }
                isFadeOutCharaImages = false;
            }
        }
        if (isFadeOutBackground)
        {
            if (backgroundImage.color.a > 0)
            {
                // Alpha can dip just below zero here; the next frame then takes the else branch
                // and sets it to exactly zero.
                backgroundImage.color -= Color.black * Time.deltaTime;
            }
            else
            {
                // The fade-out ends when the background reaches zero, not the character. Starting
                // from 0.5, the background takes longer than the 0.2 second character fade.
                backgroundImage.color = Vector4.zero;
                isFadeOutBackground = false;
                if (afterFadeOutFunc != null)
                {
                    afterFadeOutFunc();
                    afterFadeOutFunc = null;
                }
                // The overlay removes itself, so each new loading screen needs a new instance.
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// ロード画面の開始処理
    /// </summary>
    public void OnInit(Action afterFadeInFunction = null, Action afterFadeOutFunction = null)
    {
        // Resets both counts and replaces the callbacks left from any earlier request.
        initCount = 1;
        endCount = 0;
        this.afterFadeInFunc = afterFadeInFunction;
        this.afterFadeOutFunc = afterFadeOutFunction;

        FadeInStart();
    }

    /// <summary>
    /// ロード画面の追加開始処理
    /// </summary>
    public void OnAddInit(Action afterFadeInFunction = null, Action afterFadeOutFunction = null)
    {
        initCount++;
        // While the character fade-in is running, the callback is queued onto the delegate;
        // otherwise it runs at once. Fade-out callbacks are always added to the delegate.
        if (isFadeInCharaImages)
            afterFadeInFunc += afterFadeInFunction;
        else if (afterFadeInFunction != null)
            afterFadeInFunction();
        this.afterFadeOutFunc += afterFadeOutFunction;
    }

    /// <summary>
    /// ロード画面の終了処理
    /// </summary>
    public bool OnEnd()
    {
        // After OnInit and one OnAddInit, initCount is 2, so the first OnEnd returns false and the
        // second returns true and starts the fade-out. Any further call pushes endCount past
        // initCount and returns false.
        endCount++;

        if (initCount == endCount)
        {
            FadeOutStart();
            return true;
        }

        return false;
    }

    /// <summary>
    /// フェードイン処理
    /// </summary>
    private void FadeInStart()
    {
        charaAlpha = 0;

        // Vector4.zero converts to fully transparent black, which is the starting point of the
        // background fade.
        backgroundImage.color = Vector4.zero;

        isFadeInBackground = true;
        isFadeInCharaImages = true;

        isTextLoading = true;
    }

    /// <summary>
    /// フェードアウト処理
    /// </summary>
    private void FadeOutStart()
    {
        charaAlpha = 1f;

        // Starts from the fade-in's 0.5 cap, so the background fade-out takes about half a second.
        backgroundImage.color = Color.black * 0.5f;

        isFadeOutBackground = true;
        isFadeOutCharaImages = true;

        isTextLoading = false;
        // The text is cleared at once instead of being faded.
        messageText.text = "";
    }

    /// <summary>
    /// ロード文字を.で繰り返す処理
    /// </summary>
    private void LoadingTextUpdate() {

        // Not reset by FadeInStart, so the dot cycle continues from where it stopped.
        loadingTextDeltaTime += Time.deltaTime;

        // Steps of 0.3 seconds show no dots, then one, two and three. Past 1.2 the timer resets
        // and the text keeps its last value for that frame.
        if (loadingTextDeltaTime <= 0.3f)
        {
            messageText.text = defLoadingMessage;
        }

        else if (loadingTextDeltaTime <= 0.6f)
        {
            messageText.text = defLoadingMessage + ".";
        }

        else if (loadingTextDeltaTime <= 0.9f)
        {
            messageText.text = defLoadingMessage + "..";
        }

        else if (loadingTextDeltaTime <= 1.2f)
        {

            messageText.text = defLoadingMessage + "...";
        }
        else
        {
            loadingTextDeltaTime = 0;
        }

    }
}
