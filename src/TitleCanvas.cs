/*
 * Drives the title screen: an Animation sequence, a caution screen that closes on tap or after six
 * seconds, and a quick tap that moves to the home scene. Update polls two flags, counting down
 * while the caution can be closed and reading touches while screen tapping is on. The Anim methods
 * are called by animation events: finishing CautionOut plays TitleIn and the title music, and
 * TitleIn's events play the fall sounds. AnimTitleInCmp then starts titleSceneMaker's essential
 * loading, which the error dialog can retry. Screen tapping stays off from Start until
 * OnSwitchScreenTapEnabled(true) is called.
 */
using Brimelin.Controller.Maker;
using Brimelin.Manager.Game;
using Brimelin.Manager.Sound;
using Brimelin.Manager.SceneLoad;
using UnityEngine;
using UnityEngine.UI;

using Brimelin.Utility;
using Brimelin.Manager.UI;
using Brimelin.Base;
using ColorUtility = Brimelin.Utility.ColorUtility;

public class TitleCanvas : MonoBehaviour
{
    private Animation uiAnim;

    [Header("SceneMaker")]
    [SerializeField]
    private TitleSceneMaker titleSceneMaker;

    [Header("UI")]
    [SerializeField]
    private Image OshushiTextImage;
    [SerializeField]
    private Image DayodayoTextImage;
    [SerializeField]
    private Image CharaImage;
    [SerializeField]
    private Image CharaShadowImage;
    [SerializeField]
    private Image TapStartButtonImage;
    [SerializeField]
    private Text TapStartText;

    private bool isScreenTapEnabled = false;
    private bool isCautionTapEnabled = false;

    /// <summary>
    /// Uses unscaled real time, so the tap length is not affected by Time.timeScale.
    /// </summary>
    private float tapRealTime;
    /// <summary>
    /// Seconds left before the caution closes itself.
    /// </summary>
    private float cautionRestTime;

    void Awake()
    {
        uiAnim = GetComponent<Animation>();
        // TapStartLoop sits on its own layer so playing it does not stop TitleIn, since Play stops
        // clips on the same layer.
        uiAnim["TitleIn"].layer = 0;
        uiAnim["TapStartLoop"].layer = 1;
    }

    void Start()
    {
        OshushiTextImage.color = ColorUtility.Alpha;
        CharaImage.color = ColorUtility.Alpha;
        CharaShadowImage.transform.localScale = Vector3.zero;
        DayodayoTextImage.enabled = false;
        // Turns tapping off and stops the tap loop animation at start.
        OnSwitchScreenTapEnabled(false);
    }

    void Update()
    {
        if (isScreenTapEnabled)
        {
            TapUpdate();
        }
        if (isCautionTapEnabled)
        {
            CautionRestTimeUpdate();
        }
    }

    ///<summary>
    /// CautionクリックまでのWAITENABLEDをセットする処理
    ///</summary>
    public void OnSetCautionTapEnabled()
    {
        // Six seconds, reduced by Time.deltaTime each frame in CautionRestTimeUpdate.
        cautionRestTime = 6.0f;
        isCautionTapEnabled = true;
    }

    ///<summary>
    /// Screen押下判定の切り替え処理
    ///</summary>
    public void OnSwitchScreenTapEnabled(bool isEnabled)
    {
        isScreenTapEnabled = isEnabled;
        // Both prompt colours are reset to transparent on every switch, whether tapping is turned
        // on or off.
        TapStartButtonImage.color = Color.clear;
        TapStartText.color = ColorUtility.Alpha;

        if (isScreenTapEnabled)
        {
            if (!uiAnim.IsPlaying("TapStartLoop"))
            {
                uiAnim.Play("TapStartLoop");
            }
        }
        else
        {
            if (uiAnim.IsPlaying("TapStartLoop"))
            {
                uiAnim.Stop("TapStartLoop");
            }
        }
    }

    public void OnInstErrorDialog()
    {
        // The retry button calls OnStartAppEssentialLoading, the same loading AnimTitleInCmp
        // starts.
        UIManager.I.OnInitDialogUI(transform.GetChild(0),
        DialogUI.DialogEnum.SUBMIT,
        "通信に失敗しました",
        "通信状況を\n確認してください。",
        "再接続する",
        "",
        titleSceneMaker.OnStartAppEssentialLoading, null);
    }

    ///<summary>
    /// 画面判定処理
    ///</summary>
    private void TapUpdate()
    {
        switch (TouchUtility.GetTouchInfo)
        {
            case TouchUtility.TouchInfo.Began:
                {
                    tapRealTime = Time.realtimeSinceStartup;
                }
                break;

            case TouchUtility.TouchInfo.Ended:
                {
                    //TAPタイム
                    if (Time.realtimeSinceStartup - tapRealTime <= 0.3f)
                    {
                        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON, 1.0f, -1);
                        // Turning tapping off first stops a second tap from firing another scene
                        // switch.
                        OnSwitchScreenTapEnabled(false);
                        GameManager.OnSwitchEvent(GameManager.GameEventEnum.HOME, SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
                    }
                }
                break;
        }
    }

    ///<summary>
    /// Cautinオート表示RestTimeCount処理
    ///</summary>
    private void CautionRestTimeUpdate()
    {
        cautionRestTime -= Time.deltaTime;
        // When time runs out, the same close path as a tap is used.
        if (cautionRestTime <= 0.0f)
        {
            OnClickCaution();
        }
    }

    ///<summary>
    /// Caution押下時
    ///</summary>
    public void OnClickCaution()
    {
        // Clearing the flag makes CautionOut play only once, whether from a tap or the timer, and
        // stops the countdown in Update.
        if (isCautionTapEnabled)
        {
            isCautionTapEnabled = false;
            uiAnim.Play("CautionOut");
        }
    }

    #region AnimEvent
    ///<summary>
    /// アニメーションイベント-落ちるキャラがタイトルに当たったとき
    ///</summary>
    private void AnimTitleCollideEvent()
    {
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_DROP_SPLIT2, 1.0f, -1);
    }

    ///<summary>
    /// アニメーションイベント-キャラがを落ちるときの音開始
    ///</summary>
    private void AnimFallingStartEvent()
    {//落ちる時の音開始
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_CHARA_FALLING, 1.0f, -1);
    }

    ///<summary>
    /// アニメーションイベント-キャラが落ち切るのを感知するイベント
    ///</summary>
    private void AnimFallingCmpEvent()
    {
        //音止める
        SoundManager.I.OnStopSE(SoundManager.SoundEnum.SE_CHARA_FALLING, 0);
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_DROP_SPLIT, 0.0f, -1);
    }

    ///<summary>
    /// アニメーションイベント-キャラが落ち切り画面がタップ可能になったタイミングのイベント
    ///</summary>
    private void AnimTitleInCmp()
    {
        // Fires once TitleIn has finished.
        titleSceneMaker.OnStartAppEssentialLoading();
    }

    ///<summary>
    /// アニメーションイベント-CautionAutoOutCmpEvent
    ///</summary>
    private void AnimCautionOutCmpEvent()
    {
        uiAnim.Play("TitleIn");
        SoundManager.I.OnPlay(SoundManager.SoundEnum.BGM_TITLE, 0.25f, -1);
    }
    #endregion
}
