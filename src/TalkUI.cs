/*
 * Shows a scripted conversation overlay. OnInitUI resets the visuals, loads the shared talk data
 * once, picks the event list for a TalkEnum value and shows its first event. Each call to
 * OnAdvanceTutorialEvent applies the next event's string-valued settings: mask target and
 * visibility, tap hint, which input may advance, animation, message text and an optional running
 * callback. Advancing comes from the screen button or from an animation event. Once the list is
 * exhausted, the after callback is invoked once and then cleared.
 */
using Coffee.UIExtensions;
using Brimelin.Base;
using Brimelin.Class;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Resource;
using Brimelin.Manager.Sound;
using Brimelin.Utility;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ColorUtility = Brimelin.Utility.ColorUtility;

public class TalkUI : MonoBehaviour
{
    /// <summary>
    /// アニメーション
    /// </summary>
    private Animation uiAnim;


    #region インスペクタ参照

    /// <summary>
    /// マスク用イメージのRect
    /// </summary>
    [Header("UnMask")]
    [SerializeField]
    private RectTransform unmaskImageRTf;

    /// <summary>
    /// マスクスクリプト
    /// </summary>
    [SerializeField]
    private Unmask unmask;

    /// <summary>
    /// マスク用画像
    /// </summary>
    [SerializeField]
    private Image unmaskImage;

    /// <summary>
    /// マスクのレイキャストフィルター
    /// </summary>
    [SerializeField]
    private UnmaskRaycastFilter unmaskRaycast;

    /// <summary>
    /// BKGのイメージRectTransform
    /// </summary>
    [Header("UI")]
    [SerializeField]
    private RectTransform bkgRTf;

    /// <summary>
    /// BKGのイメージ
    /// </summary>
    [SerializeField]
    private Image bkgImage;

    /// <summary>
    /// キャラクターのイメージ
    /// </summary>
    [SerializeField]
    private Image characterIamge;

    /// <summary>
    /// メッセージ吹き出し
    /// </summary>
    [SerializeField]
    private Transform messageBalloonTf;

    /// <summary>
    /// メッセージのテキスト
    /// </summary>
    [SerializeField]
    private Text messageText;

    /// <summary>
    /// スクリーンボタン
    /// </summary>
    [SerializeField]
    private Button screenButton;

    /// <summary>
    /// タップメッセージのテキスト
    /// </summary>
    [SerializeField]
    private Text tapMessageText;

    #endregion


    /// <summary>
    /// 現在の会話イベントリスト
    /// </summary>
    private TalkEventClass[] currentTalkEventList;

    /// <summary>
    /// 現在の会話イベント番号
    /// </summary>
    private int currentTalkEventNumber = 0;

    /// <summary>
    /// 会話イベントの実行中に呼ばれる
    /// </summary>
    private RunningUIFunc _runningUIOutFunc;

    /// <summary>
    /// 全ての会話イベントが終了したら呼ばれる
    /// </summary>
    private AfterUIOutFunc _afterUIOutFunc;

    /// <summary>
    /// 全体の会話データ
    /// </summary>
    private static TalkClass talkData;

    /// <summary>
    /// 置き換えワード
    /// </summary>
    private string _replaceWord = "";


    #region public

    /// <summary>
    /// TalkUIを初期化する
    /// </summary>
    public IEnumerator OnInitUI(TalkEnum talkType, AfterUIOutFunc afterUIOutFunc, RunningUIFunc runningUIOutFunc, string replaceWord)
    {
        // The class defines no Awake, so the Animation component is fetched on the first init and
        // reused afterwards.
        if (uiAnim == null) uiAnim = GetComponent<Animation>();

        // イベント
        _afterUIOutFunc = afterUIOutFunc;
        _runningUIOutFunc = runningUIOutFunc;
        // The replace word is substituted for every {replaceWord} placeholder in this
        // conversation's messages.
        _replaceWord = replaceWord;

        // マスク初期化
        SwitchUnmaskUIEnable(false);

        // 最初は何も表示しない
        unmaskRaycast.enabled = false;
        // Both input paths start disabled; the first event's raycast setting decides which one, if
        // any, becomes active.
        screenButton.interactable = false;

        // キャラ画像初期化
        characterIamge.sprite = ResourceManager.OnLoadResurce<Sprite>(ResourceManager.ResurceEnum.SPRITE_CHARACTER, "chara_single_1");

        // 最初は透明
        bkgImage.color = Color.clear;
        characterIamge.color = ColorUtility.Alpha;
        messageBalloonTf.localScale = Vector3.zero;
        tapMessageText.color = ColorUtility.Alpha;
        tapMessageText.enabled = false;


        // default
        currentTalkEventNumber = 0;

        // データ取得
        if(talkData == null) talkData = ResourceManager.OnLoadResurce<TalkClass>(ResourceManager.ResurceEnum.JSON, "talk");

        // イベントリスト取得
        currentTalkEventList = talkData.taskList[(int)talkType].eventList;

        // init
        OnAdvanceTutorialEvent();

        // se
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_CHARA_FALLING, 1.0f);

        // All work above runs synchronously on the coroutine's first step, so the method spans no
        // frames.
        yield break;
    }

    /// <summary>
    /// 会話を一つ進める
    /// </summary>
    public void OnAdvanceTutorialEvent()
    {
        // 存在チェック
        if (currentTalkEventList.Length > currentTalkEventNumber)
        {
            // 更新
            currentTalkEventNumber++;

            // データ取得
            TalkEventClass currentTalkEvent = currentTalkEventList[currentTalkEventNumber - 1];

            // マスクターゲット
            if(GetRTfByFitTraget(currentTalkEvent.fitTarget) != null) unmask.fitTarget = GetRTfByFitTraget(currentTalkEvent.fitTarget);

            // マスク
            if (!string.IsNullOrEmpty(currentTalkEvent.unmaskEnabled))
            {
                // Event flags are strings. Only a case-insensitive "true" enables a feature; any
                // other value, or a missing one, disables it.
                SwitchUnmaskUIEnable(string.Equals(currentTalkEvent.unmaskEnabled.ToLower(), "true"));
            }
            else
            {
                SwitchUnmaskUIEnable(false);
            }

            // タップメッセージ有効
            tapMessageText.color = ColorUtility.Alpha;

            if (!string.IsNullOrEmpty(currentTalkEvent.tapMessageEnabled))
            {
                tapMessageText.enabled = string.Equals(currentTalkEvent.tapMessageEnabled.ToLower(), "true");
            }
            else
            {
                tapMessageText.enabled = false;
            }

            // レイキャスト
            if (!string.IsNullOrEmpty(currentTalkEvent.raycastTarget))
            {
                // "unmask" enables the unmask raycast filter with the screen button off, "screen"
                // enables only the screen button, and any other value leaves both off. In that
                // last case, only the animation-event path in this class can advance the
                // conversation.
                if (string.Equals(currentTalkEvent.raycastTarget.ToLower(), "unmask"))
                {
                    unmaskRaycast.enabled = true;
                    screenButton.interactable = false;
                }
                else if (string.Equals(currentTalkEvent.raycastTarget.ToLower(), "screen"))
                {
                    unmaskRaycast.enabled = false;
                    screenButton.interactable = true;
                }
                else
                {
                    unmaskRaycast.enabled = false;
                    screenButton.interactable = false;
                }
            }
            else
            {
                unmaskRaycast.enabled = false;
                screenButton.interactable = false;
            }

            // コールバック
            if (!string.IsNullOrEmpty(currentTalkEvent.runningEventEnabled) && string.Equals(currentTalkEvent.runningEventEnabled.ToLower(), "true")) _runningUIOutFunc?.Invoke();

            // アニメーション
            if (uiAnim.isPlaying) uiAnim.Stop();
            // Stopping first lets a clip restart from its beginning when consecutive events name
            // the same one; an empty name leaves the animation stopped.
            if (!string.IsNullOrEmpty(currentTalkEvent.animation)) uiAnim.Play(currentTalkEvent.animation);

            // メッセージ
            if (!string.IsNullOrEmpty(currentTalkEvent.message))
            {
                // An empty message keeps the previous event's text on screen.
                if (currentTalkEvent.message.Contains("{replaceWord}"))
                {
                    messageText.text = currentTalkEvent.message.Replace("{replaceWord}", _replaceWord);
                }
                else
                {
                    messageText.text = currentTalkEvent.message;
                }
            }
        }
        else
        {
            // 終了処理
            AllTutorialEventEnd();
        }
    }
    #endregion


    #region private

    /// <summary>
    /// あんますくのUIを操作する
    /// </summary>
    /// <param name="isEnabled"></param>
    private void SwitchUnmaskUIEnable(bool isEnabled)
    {
        // The mask image and the Unmask component are always switched together.
        unmaskImage.enabled = isEnabled;

        // スクロールビュー無効などを防ぐ
        unmask.enabled = isEnabled;
    }


    /// <summary>
    /// Fitターゲットから　rectTransformを取得するぜ
    /// </summary>
    /// <param name="fitTarget"></param>
    /// <returns></returns>
    private RectTransform GetRTfByFitTraget(string fitTarget)
    {
        // Unknown or empty target names return null, and the caller then keeps the previous
        // fitTarget.
        RectTransform fitRtf = null;

        switch (fitTarget)
        {
            case "homeGoldContent":
                // Uses the third child of the home screen's status header, so this target depends
                // on that header keeping its child order.
                fitRtf = HomeSceneMaker.I.homeCanvas.statusHeaderUI.transform.GetChild(2).GetComponent<RectTransform>();
                break;

            case "homeLevelUpButton":
                fitRtf = HomeSceneMaker.I.homeCanvas.levelUpButtonRTf;
                break; 
        }

        return fitRtf;
    }

    /// <summary>
    /// 会話の終了処理です
    /// </summary>
    private void AllTutorialEventEnd()
    {
        // コールバック
        if(_afterUIOutFunc != null)
        {
            // Reached when currentTalkEventNumber equals the list length. With three events, calls
            // one to three show indexes 0 to 2, and the fourth call lands here.
            _afterUIOutFunc();
            // Clearing the callback makes later advances, such as a stray tap or animation event,
            // do nothing instead of invoking it again.
            _afterUIOutFunc = null;
        }
    }
    #endregion


    #region Button

    /// <summary>
    /// 画面をクリックした時
    /// </summary>
    public void OnClickScreen()
    {
        // SE
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON, 1.0f);

        // 遅延ボタン対策
        screenButton.interactable = false;

        // next
        OnAdvanceTutorialEvent();
    }


    /// <summary>
    /// アニメーションイベントから呼んで強制的に進める
    /// </summary>
    private void AnimForceAdvanceTutorialEvent()
    {
        // Private and reached by name from an animation event, so renaming it breaks that hookup.
        OnAdvanceTutorialEvent();
    }
    #endregion

    /// <summary>
    /// 全ての会話が終了した時のコールバック
    /// </summary>
    public delegate void AfterUIOutFunc();

    /// <summary>
    /// 会話の実行中のコールバック
    /// </summary>
    public delegate void RunningUIFunc();

    /// <summary>
    /// 会話の種類
    /// </summary>
    public enum TalkEnum
    {
        /// <summary>
        /// The numeric values index taskList in the talk data, so their order must match the
        /// entries there.
        /// </summary>
        BAITO_FAILURE = 0,
        NEXT_CITY = 1,
        JAPAN_MAP_CLEARED = 2,
    }
}
