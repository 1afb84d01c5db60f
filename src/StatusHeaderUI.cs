/*
 * Drives the header bar that shows stamina, tea and gold counts and the screen title. It reads
 * every value from DataManager and keeps no copy of its own. Start fills all fields once. Update
 * polls two SyncManager flags each frame, redraws either the cure countdown or the whole stamina
 * block, and clears each flag after use. The three OnGradually coroutines count a number from a
 * caller-supplied old value to the stored one, and a per-kind call counter lets a newer run cancel
 * an older one. Button handlers gray out the current scene's canvas, open a dialog, purchase or
 * menu UI under that canvas's first child, and pass a callback that removes the gray when it
 * closes.
 */
using Brimelin;
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Game;
using Brimelin.Manager.Sound;
using Brimelin.Manager.Sync;
using Brimelin.Manager.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステータスヘッダーUI
/// </summary>
public class StatusHeaderUI : MonoBehaviour
{
    /// <summary>
    /// UIアニメーション
    /// </summary>
    private Animation uiAnim;


    #region インスペクタ参照

    /// <summary>
    /// スタミナテキスト
    /// </summary>
    [Header("Stamina")]
    [SerializeField]
    private Text StanimaText;

    /// <summary>
    /// 回復時間テキスト
    /// </summary>
    [SerializeField]
    private Text CureTimeText;

    /// <summary>
    /// バー画像
    /// </summary>
    public Image BarImage;

    /// <summary>
    /// おちゃテキスト
    /// </summary>
    [Header("Otya")]
    public Text OtyaText;

    /// <summary>
    /// おちゃの通知
    /// </summary>
    [SerializeField]
    private NotificaitonUI notificaitonUI;

    /// <summary>
    /// 画面名テキスト
    /// </summary>
    [Header("ScreenName")]
    [SerializeField]
    private Text screenNameText;

    /// <summary>
    /// 小判テキスト
    /// </summary>
    [Header("Gold")]
    public Text GoldText;

    /// <summary>
    /// 白黒マテリアル
    /// </summary>
    [Header("EnableSwitchCotent")]
    [SerializeField]
    private Material grayScaleMat;

    /// <summary>
    /// スイッチイメージ配列
    /// </summary>
    [SerializeField]
    private Image[] switchImages;

    /// <summary>
    /// スイッチボタン配列
    /// </summary>
    [SerializeField]
    private Button[] switchButtons;

    #endregion


    /// <summary>
    /// スタミナを緩やかに更新している総コール数
    /// </summary>
    private int graduallySetStaminaCallCount = 0;

    /// <summary>
    /// おちゃを緩やかに更新している総コール数
    /// </summary>
    private int graduallySetOtyaCallCount = 0;

    /// <summary>
    /// 小判を緩やかに更新している総コール数
    /// </summary>
    private int graduallySetGoldCallCount = 0;


    #region 生存期間

    /// <summary>
    /// Lifecycle of monobehaviour
    /// </summary>
    private void Awake()
    {
        // set component
        uiAnim = GetComponent<Animation>();
    }

    /// <summary>
    /// ↑の次のやつ
    /// </summary>
    private void Start()
    {
        // update ui
        SetScreenNameUI();
        // Start runs after Awake, so uiAnim is already set. The three value setters return early
        // when their text reference is unassigned, while SetScreenNameUI has no such check.
        SetStaminaUI();
        SetOtyaUI();
        SetGoldUI();
    }

    /// <summary>
    /// 毎フレーム実行される
    /// </summary>
    private void Update()
    {
        // update stamina
        StaminaUpdate();
    }

    /// <summary>
    /// 値に応じて緩やかに更新する時間を取得
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private float GetGraduallyTimeByValue(float value)
    {
        // min - max
        return Mathf.Lerp(0.5f, 2.5f, value / 100);
    }

    /// <summary>
    /// スタミナの同期反映
    /// </summary>
    private void StaminaUpdate()
    {
        // SyncManager raises these flags and this method consumes them. If both are set in one
        // frame, only the per-second branch runs because of the else-if below, and the cure flag
        // is handled on the next frame.
        if (SyncManager.IsStaminaUpdateSec || SyncManager.IsStaminaUpdateCure)
        {
            // get value
            int stamina = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA);
            // All three values are read whenever either flag is set, though the per-second branch
            // uses only the remaining seconds.
            int staminaMax = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_MAX);

            // get value
            int staminaRestSec = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_REST_SEC);

            // calc
            int min = staminaRestSec / 60;
            // Splits the seconds until the next recovery into minutes and a two-digit second
            // field: 125 gives 2 and 5, shown as 2:05.
            int sec = staminaRestSec % 60;

            // update
            if (SyncManager.IsStaminaUpdateSec)
            {
                // A per-second tick refreshes only the countdown; the count and bar stay unchanged
                // until a cure tick.
                CureTimeText.text = $"回復まで {min}:{string.Format("{0:D2}", sec)}";

                // finish
                SyncManager.IsStaminaUpdateSec = false;
            }
            else if (SyncManager.IsStaminaUpdateCure)
            {
                // update ui
                CureTimeText.text = (stamina == staminaMax) ? "" : $"回復まで {min}:{string.Format("{0:D2}", sec)}";
                // A cure tick changes the stored stamina, so the count text and the fill bar are
                // redrawn together with the countdown.
                StanimaText.text = $"{stamina}/{staminaMax}";
                // Fill is current over maximum as a fraction, so 30 of 60 gives 0.5. The float
                // cast avoids integer division, which would give 0 for every value below the
                // maximum.
                BarImage.fillAmount = stamina / (float)staminaMax;

                // finish
                SyncManager.IsStaminaUpdateCure = false;
            }
        }
    }

    /// <summary>
    /// モノクロ
    /// </summary>
    public void OnSwitchGrayScale(bool isEnabled)
    {
        // ボタンイメージを白黒化
        foreach (Button button in switchButtons) button.interactable = !isEnabled;

        // イメージを白黒化
        foreach (Image image in switchImages) image.material = isEnabled ? grayScaleMat : null;
    }

    /// <summary>
    /// スタミナをゆっくり更新してくだされ
    /// </summary>
    /// <param name="prevStamina"></param>
    /// <returns></returns>
    public System.Collections.IEnumerator OnGraduallySetStaminaUI(int prevStamina)
    {
        // 呼び出し回数更新
        graduallySetStaminaCallCount++;

        // calc
        int staminaNow = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA);
        // Target values are read once when the coroutine starts, so the caller must store the new
        // stamina before starting it, as OnClickStamina does.
        int staminaMax = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_MAX);

        // local variable
        float elapsedTime = 0;
        // Captures this run's ticket. Any later call raises the counter past it, and the check in
        // the loop then ends this run on its next frame, so only the newest animation writes to
        // the text.
        int thisProcessNumber = graduallySetStaminaCallCount;
        // Duration grows with the size of the change. A difference of 25 gives Lerp(0.5, 2.5,
        // 0.25) = 1.0 second and 0 gives 0.5 seconds; Mathf.Lerp clamps, so 100 or more gives 2.5
        // seconds.
        float graduallyTime = GetGraduallyTimeByValue(Mathf.Abs(staminaNow - prevStamina));

        // 増加叫んだら
        if(prevStamina < staminaNow)
        {
            // SE
            SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_STAMINA_UP, 0);
        }

        // wait
        while (elapsedTime <= graduallyTime)
        {
            // ui check null for other scene on crash
            if (OtyaText == null) yield break;

            // 別のコールに上書きされてたらreturn
            if (thisProcessNumber < graduallySetStaminaCallCount) yield break;

            // Time is accumulated from scaled frame deltas, so the animation follows
            // Time.timeScale.
            elapsedTime += Time.deltaTime;

            // finish check
            if (elapsedTime >= graduallyTime)
            {
                // 端数最終調整
                StanimaText.text = $"{staminaNow}/{staminaMax}";
                // The last frame writes the exact target, because the truncated interpolated value
                // below can stop one short of it.
                BarImage.fillAmount = staminaNow / (float)staminaMax;

                // Breaking out, rather than returning, lets the SetStaminaUI call after the loop
                // also refresh the cure countdown, which the loop itself never touches.
                break;
            }

            // 更新
            int value = (int)Mathf.Lerp(prevStamina, staminaNow, elapsedTime / graduallyTime);
            // The cast truncates toward zero: going from 10 to 35 at half the duration gives Lerp
            // 22.5, shown as 22.
            StanimaText.text = $"{value}/{staminaMax}";
            BarImage.fillAmount = value / (float)staminaMax;

            // Each step waits one frame. A run cancelled by yield break above skips the final
            // SetStaminaUI and leaves that to the newer run.
            yield return null;
        }

        // updateUI
        SetStaminaUI();
    }

    /// <summary>
    /// おちゃも
    /// </summary>
    /// <param name="prevOtyaCount"></param>
    /// <returns></returns>
    public System.Collections.IEnumerator OnGraduallySetOtyaUI(int prevOtyaCount)
    {
        // 呼び出し回数更新
        graduallySetOtyaCallCount++;

        // calc
        int otyaCountNow = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);

        // local variable
        float elapsedTime = 0;
        // Same ticket scheme as the stamina coroutine, but with its own counter, so tea and
        // stamina animations never cancel each other.
        int thisProcessNumber = graduallySetOtyaCallCount;
        // Duration uses the same 0.5 to 2.5 second scale, keyed on the absolute difference in tea
        // count.
        float graduallyTime = GetGraduallyTimeByValue(Mathf.Abs(otyaCountNow - prevOtyaCount));

        // 増加かどうか
        bool isIncrease = prevOtyaCount < otyaCountNow;

        // 増加叫んだら
        if (isIncrease)
        {
            // SE
            SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_STAMINA_UP, 0);
        }

        // while
        while (elapsedTime <= graduallyTime)
        {
            // ui check null for other scene on crash
            if (OtyaText == null) yield break;

            // 別のコールに上書きされてたらreturn
            if (thisProcessNumber < graduallySetOtyaCallCount) yield break;

            elapsedTime += Time.deltaTime;

            // finish check
            if (elapsedTime >= graduallyTime)
            {
                // 端数最終調整
                OtyaText.text = otyaCountNow.ToString("#,0");

                // After the loop, SetOtyaUI runs, which also re-evaluates the tea notification.
                break;
            }

            // 更新
            int value = (int)Mathf.Lerp(prevOtyaCount, otyaCountNow, elapsedTime / graduallyTime);
            // The "#,0" format inserts group separators, so 12345 is shown as 12,345 in a culture
            // that uses commas.
            OtyaText.text = value.ToString("#,0");

            yield return null;
        }

        // updateUI
        SetOtyaUI();
    }

    /// <summary>
    /// それから小判も
    /// </summary>
    /// <param name="prevGoldCount"></param>
    /// <returns></returns>
    public System.Collections.IEnumerator OnGraduallySetGoldUI(long prevGoldCount)
    {
        // 呼び出し回数更新
        graduallySetGoldCallCount++;

        // calc
        long goldNow = DataManager.OnGet<long>(DataManager.SaveKeyEnum.GOLD);

        // local variable
        float elapsedTime = 0;
        // Ticket for the gold animation, kept apart from the stamina and tea counters.
        int thisProcessNumber = graduallySetGoldCallCount;

        // The long difference is passed into the float parameter; any change of 100 or more
        // reaches the same 2.5 second ceiling.
        float graduallyTime = GetGraduallyTimeByValue(Mathf.Abs(goldNow - prevGoldCount));

        // 増加かどうか
        bool isIncrease = prevGoldCount < goldNow;

        // 増加叫んだら
        if (isIncrease)
        {
            // SE
            SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_KOBAN_GET, 0);
        }

        // while
        while (elapsedTime <= graduallyTime)
        {
            // ui check null for other scene on crash
            if (GoldText == null) yield break;
            
            // 別のコールに上書きされてたらreturn
            if (thisProcessNumber < graduallySetGoldCallCount) yield break;

            elapsedTime += Time.deltaTime;

            // finish check
            if (elapsedTime >= graduallyTime)
            {
                // 端数最終調整
                GoldText.text = goldNow.ToString("#,0");

                break;
            }

            // 更新
            long value = (long)Mathf.Lerp(prevGoldCount, goldNow, elapsedTime / graduallyTime);
            // Interpolation runs in float through Mathf.Lerp and is cast back to long for display;
            // the exact long target is written on the final frame above.
            GoldText.text = value.ToString("#,0");

            yield return null;
        }

        // updateUI
        SetGoldUI();
    }


    /// <summary>
    /// 画面の名前反映
    /// </summary>
    private void SetScreenNameUI()
    {
        // Maps the current game event to a fixed title; any event not listed leaves the text as it
        // was.
        switch (GameManager.CurrentGameEvent)
        {
            case GameManager.GameEventEnum.HOME:
                screenNameText.text = "ばいとエリア選択";
                break;

            case GameManager.GameEventEnum.TEAM_SELECT:
                screenNameText.text = "ちーむ編成";
                break;

            case GameManager.GameEventEnum.POWER_UP:
                screenNameText.text = "れべりゅアップ";
                break;

            case GameManager.GameEventEnum.MISSION:
                screenNameText.text = "みっしょん";
                break;

            case GameManager.GameEventEnum.GACHA:
                screenNameText.text = "がちゃ";
                break;
        }
    }

    /// <summary>
    /// スタミナ反映
    /// </summary>
    private void SetStaminaUI()
    {
        // When the stamina text is unassigned, this returns before touching the countdown or the
        // bar as well.
        if (StanimaText == null) return;

        // save date
        int stamina = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA);
        int staminaMax = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_MAX);

        // get value
        if (stamina == staminaMax)
        {
            // At maximum there is nothing left to count down, so the countdown text is emptied.
            CureTimeText.text = "";
        }
        else
        {
            int staminaRestSec = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_REST_SEC);
            int min = staminaRestSec / 60;
            int sec = staminaRestSec % 60;
            CureTimeText.text = $"回復まで {min}:{string.Format("{0:D2}", sec)}";
        }

        // ui
        StanimaText.text = $"{stamina}/{staminaMax}";
        BarImage.fillAmount = stamina / (float)staminaMax;
    }

    /// <summary>
    /// おちゃ反映
    /// </summary>
    private void SetOtyaUI()
    {
        if (OtyaText == null) return;

        // 通知
        long timeTiksNext = DataManager.OnGet<long>(DataManager.SaveKeyEnum.REWARD_MOVIE_ENABLE_TIME_TIKS);
        // The tea notification is shown once the stored tick value is at or before the current
        // local time expressed in DateTime ticks.
        notificaitonUI.OnSwitchEnabled(timeTiksNext <= System.DateTime.Now.Ticks);

        // ui
        OtyaText.text = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT).ToString("#,0");
    }

    /// <summary>
    /// 小判反映
    /// </summary>
    private void SetGoldUI()
    {
        // Gold is stored and read as a long, so counts beyond the int range are shown in full.
        if (GoldText == null) return;
        GoldText.text = DataManager.OnGet<long>(DataManager.SaveKeyEnum.GOLD).ToString("#,0");
    }

    /// <summary>
    /// 画面に合わせてグレースケールを変えます
    /// </summary>
    /// <param name="isEnabled"></param>
    private void SwitchGrayscaleByScene(bool isEnabled)
    {
        // Forwards the gray switch to the canvas of whichever scene is current; for any unlisted
        // event nothing is switched.
        switch (GameManager.CurrentGameEvent)
        {
            case GameManager.GameEventEnum.HOME:
                HomeSceneMaker.I.homeCanvas.OnSwitchGrayScale(isEnabled);
                break;

            case GameManager.GameEventEnum.TEAM_SELECT:
                TeamSelectSceneMaker.I.teamSelectCanvas.OnSwitchGrayScale(isEnabled);
                break;

            case GameManager.GameEventEnum.POWER_UP:
                PowerUpSceneMaker.I.powerUpCanvas.OnSwitchGrayScale(isEnabled);
                break;

            case GameManager.GameEventEnum.MISSION:
                MissionSceneMaker.I.missionCanvas.OnSwitchGrayScale(isEnabled);
                break;

            case GameManager.GameEventEnum.GACHA:
                GachaSceneMaker.I.gachaCanvas.OnSwitchGrayScale(isEnabled);
                break;
        }
    }


    /// <summary>
    /// カレントの親オブジェクトを取得する
    /// </summary>
    private Transform CurrentParent
    {
        get
        {
            // Dialogs and overlays opened from the header are parented under the first child of
            // the current scene's canvas. An unlisted event yields null, which is then passed to
            // UIManager as the parent.
            switch (GameManager.CurrentGameEvent)
            {
                case GameManager.GameEventEnum.HOME:
                    return HomeSceneMaker.I.homeCanvas.transform.GetChild(0);

                case GameManager.GameEventEnum.TEAM_SELECT:
                    return TeamSelectSceneMaker.I.teamSelectCanvas.transform.GetChild(0);

                case GameManager.GameEventEnum.POWER_UP:
                    return PowerUpSceneMaker.I.powerUpCanvas.transform.GetChild(0);

                case GameManager.GameEventEnum.MISSION:
                    return MissionSceneMaker.I.missionCanvas.transform.GetChild(0);

                case GameManager.GameEventEnum.GACHA:
                    return GachaSceneMaker.I.gachaCanvas.transform.GetChild(0);

                default:
                    return null;
            }
        }
    }
    #endregion


    #region button event

    /// <summary>
    /// スタミナボタンをクリックした時
    /// </summary>
    public void OnClickStamina()
    {
        // SE
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_OPEN_BUTTON, 1.0f);

        // animation
        uiAnim.Play("ClickStamina");

        // switch gray material
        SwitchGrayscaleByScene(true);

        // message
        int staminaNow = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA);
        int staminaMax = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_MAX);

        // At full stamina only an informational dialog is shown, and its single callback removes
        // the gray applied above.
        if (staminaNow == staminaMax)
        {
            UIManager.I.OnInitDialogUI(
                CurrentParent,
                DialogUI.DialogEnum.SUBMIT,
                "しゅたみな状況",
                "現在しゅたみなは満タンです。\n\n※3分で1回復します。",
                "わかった",
                "",
                () => { SwitchGrayscaleByScene(false); },
                null);
        }
        else
        {
            // Minutes until full equal the per-point cure minutes times the missing points.
            int nextMin = Config.STAMINA_CURE_ONE_TIME_MINUTE * (staminaMax - staminaNow);
            // Splits those minutes into hours and a two-digit minute part: 75 gives (75 - 15) / 60
            // = 1 and 15, so the text reads 1時間15分.
            string message = $"{((nextMin - (nextMin % 60)) / 60)}時間{(nextMin % 60).ToString("D2")}分";
            // The tea count is captured here and reused in the confirm callback, so the amount
            // subtracted is based on the count at the moment the dialog opened.
            int otyaCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);
            // The recover offer appears only when the tea count reaches the required amount;
            // otherwise the dialog offers to open the purchase screen instead.
            if (otyaCount >= Config.STAMINA_CURE_MAX_OTYA_COUNT)
            {
                UIManager.I.OnInitDialogUI(
                    CurrentParent,
                    DialogUI.DialogEnum.SELECT,
                    "しゅたみな状況",
                    $"残り約{message}" +
                    "で全回復します。\n※3分で1回復します。\n\nお茶を25杯使用して\n全回復させますか？",
                    "回復すりゅ",
                    "やめとく",
                    () =>
                    {
                        // お茶を消費してスタミナを最大に
                        DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, otyaCount - Config.STAMINA_CURE_MAX_OTYA_COUNT, isSaveHard: false);
                        // Both values are saved before the coroutines start, because those
                        // coroutines read the stored stamina and tea as their targets and animate
                        // from the captured staminaNow and otyaCount.
                        DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA, staminaMax, isSaveHard: true);

                        // お茶が減るエフェクト
                        UIManager.I.OnInitLerpParticleSystemObject(
                            UIManager.I.CurrentStatusHeaderUI.OtyaText.transform.position,
                            UIManager.I.CurrentStatusHeaderUI.BarImage.transform.position,
                            () =>
                            {
                                // ゆっくりAPとお茶を減らす
                                StartCoroutine(OnGraduallySetStaminaUI(staminaNow));
                                // These run only in the completion callback of the particle effect
                                // that travels from the tea counter to the stamina bar, so the
                                // counts and gray change after the effect ends.
                                StartCoroutine(OnGraduallySetOtyaUI(otyaCount));

                                // switch gray material
                                SwitchGrayscaleByScene(false);
                            });
                    },
                    () =>
                    {
                        // switch gray material
                        SwitchGrayscaleByScene(false);
                    });
            }
            else
            {
                // Confirming here does not remove the gray itself: it opens the purchase UI and
                // hands the removal to that UI's close callback. Declining removes the gray at
                // once.
                UIManager.I.OnInitDialogUI(
                    CurrentParent,
                    DialogUI.DialogEnum.SELECT,
                    "しゅたみな状況",
                    $"残り約{message}" +
                    "で全回復します。\n※3分で1回復します。\n\nお茶25杯でしゅたみなを\n全回復することができます。\nお茶購入画面を開きますか？",
                    "開く",
                    "やめとく",
                    () =>
                    {
                        // ui
                        UIManager.I.OnInitPurchaseUI(
                            CurrentParent,
                            () =>
                            {
                                // switch gray material
                                SwitchGrayscaleByScene(false);
                            });
                    },
                    () =>
                    {
                        // switch gray material
                        SwitchGrayscaleByScene(false);
                    });
            }
        }
    }

    /// <summary>
    /// おちゃUIを出してくだされ
    /// </summary>
    public void OnClickOtya()
    {
        // SE
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_OPEN_BUTTON, 1.0f);

        // animation
        uiAnim.Play("ClickOtya");

        // switch gray material
        SwitchGrayscaleByScene(true);

        // show
        UIManager.I.OnInitPurchaseUI(
            CurrentParent,
            () =>
            {
                // switch gray material
                SwitchGrayscaleByScene(false);
            });
    }

    /// <summary>
    /// サイドメニューボタンをクリックした時
    /// </summary>
    public void OnClickMenu() 
    {
        // SE
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_OPEN_BUTTON, 1.0f);

        // animation
        uiAnim.Play("ClickMenu");

        // switch gray material
        SwitchGrayscaleByScene(true);

        // ui
        UIManager.I.OnInitMenuUI(
            CurrentParent, 
            () => 
            {
                // switch gray material
                SwitchGrayscaleByScene(false);
            });
    }
    #endregion
}
