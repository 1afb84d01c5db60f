/*
 * Plays a dialog's entrance and exit. On entrance the backdrop fades up to a target alpha and the
 * frame then slides up from one canvas height below. On exit the frame slides back down faster,
 * the backdrop fades out and the GameObject is destroyed. OnFadeInStart and OnFadeOutStart only
 * raise flags that Update acts on, and any callback assigned before a phase runs once when that
 * phase completes.
 */
using Brimelin;
using UnityEngine;
using UnityEngine.UI;

public class DialogAnimation : MonoBehaviour
{
    public delegate void AfterFadeInFunc();
    public delegate void AfterFadeOutFunc();

    [Header("Background")]
    [SerializeField]
    private Image backgroundImage = null;
    [Range(0, 1)]
    [SerializeField]
    private float alpha = 0.25f;
    [SerializeField]
    private float backgroundFadeTime = 0.5f;

    [Header("Frame")]
    [SerializeField]
    private RectTransform frameRtf = null;

    [SerializeField]
    private AnimationCurve frameFadeAnimCurve = null;

    private bool isFadeUpFrame;
    /// <summary>
    /// Shared slide progress from 0 to 1; the exit counts down from wherever the entrance left it.
    /// </summary>
    private float fadeUpdateDeltaTime;
    private bool isFadeDownFrame;
    private bool isFadeOutBkg;

    public AfterFadeInFunc _afterFadeInFunc;
    public AfterFadeOutFunc _afterFadeOutFunc;

    private void Awake()
    {
        isFadeUpFrame = false;
        isFadeDownFrame = false;
        isFadeOutBkg = false;
        fadeUpdateDeltaTime = 0;

        backgroundImage.raycastTarget = true;
        // Subtracting alpha times black zeroes only the alpha and keeps the tint, while the
        // backdrop blocks raycasts behind the dialog from the start.
        backgroundImage.color -= (backgroundImage.color.a * Color.black);

        // Parks the frame one canvas height below its anchor until the slide begins.
        frameRtf.anchoredPosition = Vector2.down * Config.CANVAS_RERATIVE_HEIGHT;
    }

    void Update()
    {
        if (isFadeUpFrame)
        {
            if (backgroundImage.color.a < alpha)
            {
                // With alpha 0.25 and fade time 0.5, alpha rises 2 per second and reaches the
                // target in about 0.125 s; the last step can pass the target slightly.
                backgroundImage.color = backgroundImage.color + Color.black * Time.deltaTime / backgroundFadeTime;
            }
            else
            {
                // The slide lasts about 0.5 s, and the frame sits curve(t) canvas heights below
                // its anchor.
                fadeUpdateDeltaTime += Time.deltaTime * 2;
                if (fadeUpdateDeltaTime > 1f)
                {
                    fadeUpdateDeltaTime = 1f;
                }
                frameRtf.anchoredPosition = Vector2.down * frameFadeAnimCurve.Evaluate(fadeUpdateDeltaTime) * Config.CANVAS_RERATIVE_HEIGHT;

                if (fadeUpdateDeltaTime >= 1)
                {
                    FadeInCompleted();
                }
            }
        }

        if (isFadeDownFrame)
        {
            // The exit slide runs three times as fast, about 0.33 s from a full slide, and the
            // backdrop starts fading only once t is back at 0.
            fadeUpdateDeltaTime -= Time.deltaTime * 3;
            if (fadeUpdateDeltaTime < 0f)
            {
                fadeUpdateDeltaTime = 0f;
            }
            frameRtf.anchoredPosition = Vector2.down * frameFadeAnimCurve.Evaluate(fadeUpdateDeltaTime) * Config.CANVAS_RERATIVE_HEIGHT;

            if (fadeUpdateDeltaTime <= 0)
            {
                isFadeDownFrame = false;
                isFadeOutBkg = true;
            }
        }

        if (isFadeOutBkg)
        {
            if (backgroundImage.color.a > 0)
            {
                // Fades 1.5 times faster than the entrance; completion fires on the frame after
                // alpha reaches 0 or below.
                backgroundImage.color -= Color.black * (Time.deltaTime / backgroundFadeTime) * 1.5f;
            }
            else
            {
                FadeOutCompleted();
            }
        }
    }

    public void OnFadeInStart()
    {
        isFadeUpFrame = true;
    }

    public void OnFadeOutStart()
    {
        isFadeDownFrame = true;
    }

    private void FadeInCompleted()
    {
        isFadeUpFrame = false;

        if (_afterFadeInFunc != null)
        {

            _afterFadeInFunc();
            _afterFadeInFunc = null;
        }
    }

    private void FadeOutCompleted()
    {
        isFadeOutBkg = false;

        if (_afterFadeOutFunc != null)
        {
            _afterFadeOutFunc();
            _afterFadeOutFunc = null;
        }

        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
