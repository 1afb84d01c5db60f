/*
 * Builds a mission screen with three tabs (daily, weekly and main), each showing its own list
 * inside one shared scroll view. OnInitUI has to run first. It splits the scroll view's single
 * content object into three copies, wires up the tab buttons, and then fills each tab in turn as a
 * coroutine. Daily and weekly rows come from MissionManager's task lists and DataManager counters.
 * A claimable row gets a handler that saves the claim, adds the reward to the saved OTYA_COUNT and
 * shows a dialog. The main tab shows a single city-clear reward and rebuilds itself after each
 * claim.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Brimelin.Base;
using Brimelin.Manager.Sound;
using Brimelin.Class;
using Brimelin.Manager.Mission;
using Brimelin.Manager.Data;
using Brimelin.Utility;
using Brimelin.Manager.UI;
using Brimelin.Controller.Maker;

public class MissionCanvas : MonoBehaviour
{
    /// <summary>
    /// Parents for the tab buttons. SwitchTabUI moves the selected tab under the front layer and
    /// the others under the back layer, so the selected one draws on top.
    /// </summary>
    [Header("Layer"), SerializeField]
    private Transform layerFrontTf;
    [SerializeField]
    private Transform layerBackTf;

    [Header("Tags"), SerializeField]
    private Button dailyTabButton;
    [SerializeField]
    private Button weekTabButton;
    [SerializeField]
    private Button mainTabButton;

    [Header("ScrollView"), SerializeField]
    private ScrollRect scrollRect;

    [Header("EnableSwitchCotent")]
    public StatusHeaderUI statusHeaderUI;
    [SerializeField]
    private Material grayScaleMat;
    /// <summary>
    /// Buttons that OnSwitchGrayScale disables and greys out as a group.
    /// </summary>
    [SerializeField]
    private Button[] grayScaleButtonList;

    // Work (Private){           
    private RectTransform dailyContentRt;
    /// <summary>
    /// Clones of the scroll view's content made in InitContents. Each one is a sibling of the daily
    /// content and starts inactive until its tab is selected.
    /// </summary>
    private RectTransform weekContentRt;
    private RectTransform mainContentRt;
    // }

    /// <summary>
    /// OnInitUIメソッドのコルーチンメソッド
    /// </summary>
    /// <returns>null</returns>
    public IEnumerator OnInitUI() {
        // Contentsの初期化
        InitContents();

        // ClickEventの登録
        InitClickEvent();

        // Daily描画
        yield return InitDailyUI();

        // Weekly描画
        yield return InitWeekUI();

        // Main描画
        yield return InitMainUI();
        // Waits one extra frame after the main tab is built, so the caller resumes only on the
        // following frame.
        yield return null;
    }

    /// <summary>
    /// OnSwitchGrayScaleメソッド
    /// </summary>
    /// <param name="isEnabled">イベントの状態</param>
    public void OnSwitchGrayScale(bool isEnabled) {
        // With isEnabled true, every listed button becomes non-interactable and takes the
        // grayscale material. With false, they become interactable again and the material is
        // cleared to null, which restores the default.
        foreach (Button grayScaleButton in grayScaleButtonList) {
            grayScaleButton.interactable = !isEnabled;
            grayScaleButton.image.material = isEnabled ? grayScaleMat : null;
        }

        // The status header applies the same flag to its own elements.
        statusHeaderUI.OnSwitchGrayScale(isEnabled);
    }

    /// <summary>
    /// InitContentsメソッド
    /// コンテンツScrollViewの初期化
    /// </summary>
    private void InitContents() {
        // ScrollView去れ
        dailyContentRt = scrollRect.content.GetComponent<RectTransform>();
        // Child 0 is the row template. It is hidden before the clones below are made, so each
        // clone also starts with a hidden template.
        dailyContentRt.GetChild(0).gameObject.SetActive(false);

        // Daily以外コピーして親の子にして終了
        GameObject weekContentObj = Object.Instantiate(scrollRect.content.gameObject, scrollRect.content.parent, false);
        weekContentRt = weekContentObj.GetComponent<RectTransform>();
        weekContentObj.SetActive(false);

        GameObject mainContentObj = Object.Instantiate(scrollRect.content.gameObject, scrollRect.content.parent, false);
        mainContentRt = mainContentObj.GetComponent<RectTransform>();
        mainContentObj.SetActive(false);
    }

    /// <summary>
    /// InitClickEventメソッド
    /// クリックイベントの登録、初期化
    /// </summary>
    private void InitClickEvent() {
        // Each tab button plays the select sound and then shows its tab. The handlers use the
        // content rects, so InitContents must already have run.
        dailyTabButton.onClick.AddListener(
            () => {
                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);
                OnClickTag(MissionTabEnum.DAILY); 
            }
        );
        weekTabButton.onClick.AddListener(
            () => {
                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);
                OnClickTag(MissionTabEnum.WEEK);
            }
        );
        mainTabButton.onClick.AddListener(
            () => {
                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);
                OnClickTag(MissionTabEnum.MAIN);
            }
        );

        // UIを更新
        OnClickTag(MissionTabEnum.DAILY);
    }

    /// <summary>
    /// InitDailyUIメソッド
    /// Daily用のUIを初期化
    /// </summary>
    /// <returns>null</returns>
    private IEnumerator InitDailyUI() {
        // タブの通知UIを更新
        CheckTabNotificationUI(MissionTabEnum.DAILY);

        // The template row (child 0) also carries the reset-time label at child 4. Because the
        // loop below reuses child i when it exists, the template itself becomes the first row if
        // the first task is not skipped.
        GameObject taskBaseNodeObj = dailyContentRt.GetChild(0).gameObject;
        Text resetTimeText = taskBaseNodeObj.transform.GetChild(4).GetComponent<Text>();
        resetTimeText.text = "残り";
        // Shows the time left until midnight. At 14:25 this gives 23-14+35/60 = 9 hours and 35%60
        // = 35 minutes. On the hour the hours value gains one: at 14:00 it reads 10 hours 0
        // minutes. From 23:00 onward only minutes show, so 23:40 gives 20 minutes.
        resetTimeText.text += System.DateTime.Now.Hour >= 23 ? string.Concat(60 - System.DateTime.Now.Minute, "分") : string.Concat(23 - System.DateTime.Now.Hour + (60 - System.DateTime.Now.Minute) / 60, "時間", (60 - System.DateTime.Now.Minute) % 60, "分");
        // Each unclaimed task gets a row, and the coroutine yields one frame per shown row.
        // Claimed tasks are skipped, but i still advances, so child i is left as it was.
        for (int i = 0; i < MissionManager.MissionData.dailyTaskList.Length; i++) {
            MissionTaskClass missionTask = MissionManager.MissionData.dailyTaskList[i];

            // クリア済みならスキップ
            if (DataManager.OnGet<bool>(DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY, missionTask.taskIndex))
                continue;

            // 子供の数より大きい場合はGameObjectを自身で作成
            GameObject taskNodeObj = null;
            // Rows are reused by position, and extra rows are cloned from the template.
            // InitRewardButton reorders siblings during this loop, so the child at index i can
            // change between iterations.
            if (dailyContentRt.childCount > i) {
                taskNodeObj = dailyContentRt.GetChild(i).gameObject;
            } else {
                taskNodeObj = Object.Instantiate(taskBaseNodeObj, dailyContentRt, false);
            }

            // タスク値見いだし
            Text taskValueText = taskNodeObj.transform.GetChild(1).GetComponent<Text>();
            // Expected row layout: child 1 is the value text with the fill icon two levels below
            // it, child 2 holds the description text, child 3 is the reward button (icon at 0,
            // count at 1), and child 4 is the reset-time text.
            Image taskIconImage = taskValueText.transform.GetChild(0).GetChild(0).GetComponent<Image>();

            // タスク説明文見いだし
            Text taskDescriptionText = taskNodeObj.transform.GetChild(2).GetChild(0).GetComponent<Text>();

            // 報酬UI見いだし
            Button rewardButton = taskNodeObj.transform.GetChild(3).GetComponent<Button>();
            Image rewardIconImage = rewardButton.transform.GetChild(0).GetComponent<Image>();
            Text rewardCountText = rewardButton.transform.GetChild(1).GetComponent<Text>();

            // タスクタイプによって分岐
            switch (missionTask.taskType) {
                // Progress for the day's successful runs. For example, 3 clears against a target
                // of 5 gives a fill of 0.6, and 7 against 5 would be 1.4, which is clamped to 1.
                case "baito":
                    int clearCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT);
                    taskValueText.text = clearCount + "/" + missionTask.taskValue;

                    float clearParsent = clearCount / (float)missionTask.taskValue;
                    taskIconImage.fillAmount = clearParsent > 1f ? 1f : clearParsent;

                    taskDescriptionText.text = "「ばいと」を" + missionTask.taskValue + "回成功させる";

                    rewardCountText.text = "✖" + missionTask.rewardValue.ToString("#,0");
                    // The button can be claimed once the count reaches the target.
                    // InitRewardButton then attaches the handler or greys the button out based on
                    // this flag, so the flag must be set first.
                    rewardButton.interactable = missionTask.taskValue <= clearCount;
                    InitRewardButton(rewardButton, taskNodeObj, missionTask, DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY);
                    break;

                // Progress here is the current hour, not a saved counter.
                case "login":
                    int currentHour = System.DateTime.Now.Hour;
                    taskValueText.text = currentHour + "/" + missionTask.taskValue;

                    float loginParsent = currentHour / (float)missionTask.taskValue;
                    taskIconImage.fillAmount = loginParsent > 1f ? 1f : loginParsent;

                    taskDescriptionText.text = "「" + missionTask.taskValue + "時~" + (missionTask.taskValue + 2) + "時」の間に報酬を受け取る";

                    rewardCountText.text = "✖" + missionTask.rewardValue.ToString("#,0");
                    // Claimable only within a two-hour window. With a taskValue of 12, that means
                    // hours 12 and 13.
                    rewardButton.interactable = missionTask.taskValue <= currentHour && missionTask.taskValue + 2 > currentHour;
                    InitRewardButton(rewardButton, taskNodeObj, missionTask, DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY);
                    break;

                // The saved maximum chain for the day is compared against the target in the same
                // way as the clear count.
                case "chain":
                    int chainMaxValue = DataManager.OnGet<int>(DataManager.SaveKeyEnum.DAILY_CHAIN_MAX_COUNT);
                    taskValueText.text = chainMaxValue + "/" + missionTask.taskValue;

                    float chainParsent = chainMaxValue / (float)missionTask.taskValue;
                    taskIconImage.fillAmount = chainParsent > 1f ? 1f : chainParsent;

                    taskDescriptionText.text = "「ばいと」で" + missionTask.taskValue + "連鎖!!を達成する";

                    rewardCountText.text = "✖" + missionTask.rewardValue.ToString("#,0");
                    rewardButton.interactable = missionTask.taskValue <= chainMaxValue;
                    InitRewardButton(rewardButton, taskNodeObj, missionTask, DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY);
                    break;

                // The saved maximum combo for the day is compared against the target in the same
                // way.
                case "combo":
                    int comboMaxValue = DataManager.OnGet<int>(DataManager.SaveKeyEnum.DAILY_COMBO_MAX_COUNT);
                    taskValueText.text = comboMaxValue + "/" + missionTask.taskValue;

                    float comboParsent = comboMaxValue / (float)missionTask.taskValue;
                    taskIconImage.fillAmount = comboParsent > 1f ? 1f : comboParsent;

                    taskDescriptionText.text = "「ばいと」で" + missionTask.taskValue + "コンボ!!を達成する";

                    rewardCountText.text = "✖" + missionTask.rewardValue.ToString("#,0");
                    rewardButton.interactable = missionTask.taskValue <= comboMaxValue;
                    InitRewardButton(rewardButton, taskNodeObj, missionTask, DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY);
                    break;
            }

            // Activation happens after filling, so a reused template or clone appears already
            // populated.
            taskNodeObj.SetActive(true);
            yield return null;
        }
    }

    /// <summary>
    /// InitWeekUIメソッド
    /// Week用のUIを初期化
    /// </summary>
    /// <returns>null</returns>
    private IEnumerator InitWeekUI() {
        // タブの通知UIを更新
        CheckTabNotificationUI(MissionTabEnum.WEEK);

        GameObject taskBaseNodeObj = weekContentRt.GetChild(0).gameObject;

        // UpdateDateTime
        Text resetTimeText = taskBaseNodeObj.transform.GetChild(4).GetComponent<Text>();
        // DayOfWeek counts Sunday as 0 and Saturday as 6, so this lands on the coming Saturday. On
        // a Wednesday (3) it adds 3 days, and on Saturday it adds 0.
        var weeklyResetDateTime = System.DateTime.Now.AddDays(6 - (int)System.DateTime.Now.DayOfWeek);
        System.TimeSpan diffTimeSpan = weeklyResetDateTime.Date - System.DateTime.Now.Date;
        // On the reset day itself the label shows the same midnight countdown as the daily tab. On
        // every other day it shows the Saturday's month and day.
        if (diffTimeSpan.Days == 0) {
            resetTimeText.text = "残り";
            resetTimeText.text += System.DateTime.Now.Hour >= 23 ? string.Concat(60 - System.DateTime.Now.Minute, "分") : string.Concat(23 - System.DateTime.Now.Hour + (60 - System.DateTime.Now.Minute) / 60, "時間", (60 - System.DateTime.Now.Minute) % 60, "分");
        } else {
            resetTimeText.text = "期限" + weeklyResetDateTime.Month + "月" + weeklyResetDateTime.Day + "日(土)";
        }

        // Same row-building pattern as the daily tab, but driven by weekTaskList and the weekly
        // counters and claim key.
        for (int i = 0; i < MissionManager.MissionData.weekTaskList.Length; i++) {
            MissionTaskClass missionTask = MissionManager.MissionData.weekTaskList[i];

            // クリア済みならスキップ
            if (DataManager.OnGet<bool>(DataManager.SaveInitialKeyEnum.WEEK_MISSION_KEY, missionTask.taskIndex))
                continue;

            // 子供の数より大きい場合はGameObjectを自身で作成
            GameObject taskNodeObj = null;
            if (weekContentRt.childCount > i) {
                taskNodeObj = weekContentRt.GetChild(i).gameObject;
            } else {
                taskNodeObj = Object.Instantiate(taskBaseNodeObj, weekContentRt, false);
            }

            // タスク値見いだし
            Text taskValueText = taskNodeObj.transform.GetChild(1).GetComponent<Text>();
            Image taskIconImage = taskValueText.transform.GetChild(0).GetChild(0).GetComponent<Image>();

            // タスク説明文見いだし
            Text taskDescriptionText = taskNodeObj.transform.GetChild(2).GetChild(0).GetComponent<Text>();

            // 報酬UI見いだし
            Button rewardButton = taskNodeObj.transform.GetChild(3).GetComponent<Button>();
            Image rewardIconImage = rewardButton.transform.GetChild(0).GetComponent<Image>();
            Text rewardCountText = rewardButton.transform.GetChild(1).GetComponent<Text>();

            // タスクタイプによって分岐
            switch (missionTask.taskType) {
                case "baito":
                    int weekClearCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.WEEK_BAITO_CLEAR_COUNT);
                    taskValueText.text = weekClearCount + "/" + missionTask.taskValue;

                    float clearParsent = weekClearCount / (float)missionTask.taskValue;
                    taskIconImage.fillAmount = clearParsent > 1f ? 1f : clearParsent;

                    taskDescriptionText.text = "「ばいと」を" + missionTask.taskValue + "回成功させる";

                    rewardCountText.text = "✖" + missionTask.rewardValue.ToString("#,0");
                    rewardButton.interactable = missionTask.taskValue <= weekClearCount;
                    InitRewardButton(rewardButton, taskNodeObj, missionTask, DataManager.SaveInitialKeyEnum.WEEK_MISSION_KEY);
                    break;

                case "login":
                    // Progress is the saved count of days played this week, compared against the
                    // target day count.
                    int loginCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.WEEK_LOGIN_COUNT);
                    taskValueText.text = loginCount + "/" + missionTask.taskValue;

                    float playParsent = loginCount / (float)missionTask.taskValue;
                    taskIconImage.fillAmount = playParsent > 1f ? 1f : playParsent;

                    taskDescriptionText.text = "1週間のうち" + missionTask.taskValue + "日アプリをプレイする";

                    rewardCountText.text = "✖" + missionTask.rewardValue.ToString("#,0");
                    rewardButton.interactable = missionTask.taskValue <= loginCount;
                    InitRewardButton(rewardButton, taskNodeObj, missionTask, DataManager.SaveInitialKeyEnum.WEEK_MISSION_KEY);
                    break;
            }

            taskNodeObj.SetActive(true);
            yield return null;
        }
    }

    /// <summary>
    /// InitMainUIメソッド
    /// Main用のUI初期化
    /// </summary>
    /// <returns></returns>
    private IEnumerator InitMainUI() {
        // タブの通知UIを更新
        CheckTabNotificationUI(MissionTabEnum.MAIN);

        // The main tab uses only its first content child as a single fixed row, and its reset-time
        // label is hidden.
        GameObject taskNodeObj = mainContentRt.GetChild(0).gameObject;

        // UpdateDateTime
        Text resetTimeText = taskNodeObj.transform.GetChild(4).GetComponent<Text>();
        resetTimeText.enabled = false;

        // The reward amount is the same for every city.
        int rewardOtyaCount = MissionManager.MissionData.mainTaskValue;
        
        // タスク値見いだし
        Text taskValueText = taskNodeObj.transform.GetChild(1).GetComponent<Text>();
        Image taskIconImage = taskValueText.transform.GetChild(0).GetChild(0).GetComponent<Image>();

        // タスク説明文見いだし
        Text taskDescriptionText = taskNodeObj.transform.GetChild(2).GetChild(0).GetComponent<Text>();

        // 報酬UI見いだし
        Button rewardButton = taskNodeObj.transform.GetChild(3).GetComponent<Button>();
        Image rewardIconImage = rewardButton.transform.GetChild(0).GetComponent<Image>();
        Text rewardCountText = rewardButton.transform.GetChild(1).GetComponent<Text>();

        // 解放済み街数、現街でのクリア数、報酬受取済み街の取得
        int openCityIndex = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CITY_INDEX);
        int currentCityClearCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT);
        int rewaredCityIndex = DataManager.OnGet<int>(DataManager.SaveKeyEnum.MISSION_REWARDED_CITY_INDEX);
        // A reward is pending while the last rewarded city index lags behind the opened city
        // index. For example, opened 3 and rewarded 2 makes the row claimable.
        bool isReadyCityIndex = rewaredCityIndex < openCityIndex;
        // The store total and the city name both come from position rewaredCityIndex - 1, which
        // identifies the city whose clear this row tracks.
        int rewardedCityAllStoreCount = MapClass.OnGetStoreCountByCityIndex(rewaredCityIndex - 1);

        // 条件を満たしている場合は、現街のクリア街数に置き換え
        if (isReadyCityIndex) {
            // When the reward is pending, the progress shows as complete no matter what the
            // current city's clear count is.
            taskValueText.text = rewardedCityAllStoreCount + "/" + rewardedCityAllStoreCount;
            taskIconImage.fillAmount = 1;
        } else {
            taskValueText.text = currentCityClearCount + "/" + rewardedCityAllStoreCount;
            // This fill is not clamped, unlike the daily and weekly rows.
            taskIconImage.fillAmount = currentCityClearCount / (float)rewardedCityAllStoreCount;
        }

        // 既に付与した報酬数に応じて付け足し
        string rewardedCityName = DataManager.MapData.cityList[rewaredCityIndex - 1].cityName;
        taskDescriptionText.text = rewardedCityName + "の「ばいと」をすべてクリアする";
        
        rewardCountText.text = "✖" + rewardOtyaCount;
        // The main reward is claimable only while a city reward is pending.
        rewardButton.interactable = isReadyCityIndex;
        if (rewardButton.interactable) {
            rewardButton.image.material = null;
            // Old listeners are cleared first, so repeated rebuilds do not stack several claim
            // handlers on the same button.
            rewardButton.onClick.RemoveAllListeners();
            rewardButton.onClick.AddListener(() => {
                // ボタンのアニメーション再生
                taskNodeObj.GetComponent<Animation>().Play("ClickGetButton");

                // 報酬を受け取る
                DataManager.OnSave(DataManager.SaveKeyEnum.MISSION_REWARDED_CITY_INDEX, rewaredCityIndex + 1, true);
                // The old OTYA_COUNT is read before saving, so the header can count up from it
                // after the dialog.
                int prevRewardValue = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);
                DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, prevRewardValue + rewardOtyaCount, true);
                UIManager.I.OnInitDialogUI(transform.GetChild(0), DialogUI.DialogEnum.SUBMIT, "報酬が付与されます！", "お茶が" + rewardOtyaCount + "杯\n追加されます。", "わかった", "", () => {
                    UIManager.I.OnInitLerpParticleSystemObject(UIManager.I.CurrentDialogObject.transform.position, UIManager.I.CurrentStatusHeaderUI.OtyaText.transform.position, () => {
                        StartCoroutine(MissionSceneMaker.I.missionCanvas.statusHeaderUI.OnGraduallySetOtyaUI(prevRewardValue));
                    });
                    // Rebuilds this tab after confirmation so that it picks up the newly saved
                    // rewarded index and shows the next city or a greyed button.
                    StartCoroutine(InitMainUI());
                });
            });
        } else {
            rewardButton.image.material = grayScaleMat;
        }

        taskNodeObj.SetActive(true);
        // Finishes without waiting a frame, since only one row is built.
        yield break;
    }

    /// <summary>
    /// InitRewardButtonメソッド
    /// 各タブコンテンツの報酬ボタン初期化
    /// </summary>
    /// <param name="rewardButton">対象のButton</param>
    /// <param name="taskNodeObj">対象のGameObject</param>
    /// <param name="task">対象のクラスデータ</param>
    /// <param name="initialSaveKey">初期化済みKey</param>
    private void InitRewardButton(Button rewardButton, GameObject taskNodeObj, MissionTaskClass task, DataManager.SaveInitialKeyEnum initialSaveKey) {
        // 報酬が受け取れるかどうか
        if (rewardButton.interactable) {
            rewardButton.image.material = null;
            // Clearing listeners keeps only one handler even if the same row is initialised again.
            rewardButton.onClick.RemoveAllListeners();
            rewardButton.onClick.AddListener(() => {
                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);

                // ボタンのアニメーション再生
                taskNodeObj.GetComponent<Animation>().Play("ClickGetButton");

                // 報酬を受け取る
                DataManager.OnSave(initialSaveKey, task.taskIndex, true);
                // OTYA_COUNT is read before adding the reward, so the header's count-up animation
                // starts from the old value.
                int prevRewardValue = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);
                DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, prevRewardValue + task.rewardValue, true);
                UIManager.I.OnInitDialogUI(transform.GetChild(0), DialogUI.DialogEnum.SUBMIT, "報酬が付与されます！", "お茶が" + task.rewardValue + "杯\n追加されます。", "わかった", "", () => {
                    // After the dialog is confirmed, a particle moves from the dialog to the
                    // header's OTYA text, and only when it arrives does the header start counting
                    // up.
                    UIManager.I.OnInitLerpParticleSystemObject(UIManager.I.CurrentDialogObject.transform.position, UIManager.I.CurrentStatusHeaderUI.OtyaText.transform.position, () => {
                        StartCoroutine(MissionSceneMaker.I.missionCanvas.statusHeaderUI.OnGraduallySetOtyaUI(prevRewardValue));
                    });
                    // The claimed row is hidden rather than destroyed, and the tab badge is
                    // rechecked. The main tab is not handled here; InitMainUI has its own handler.
                    taskNodeObj.SetActive(false);

                    // タブの通知UIを更新
                    switch (initialSaveKey) {
                        case DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY:
                            CheckTabNotificationUI(MissionTabEnum.DAILY);
                            break;
                        case DataManager.SaveInitialKeyEnum.WEEK_MISSION_KEY:
                            CheckTabNotificationUI(MissionTabEnum.WEEK);
                            break;
                    }
                });
            });

            // 最前方に移動
            taskNodeObj.transform.SetAsFirstSibling();
        } else {
            // マテリアルを受け取れない状態のやつに
            rewardButton.image.material = grayScaleMat;

            // 受け取ったら次に表示するため最終後方に移動
            taskNodeObj.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// OnClickTagメソッド
    /// ボタン押下時の各タブUI切り替え
    /// </summary>
    /// <param name="tab">押下したタブ</param>
    public void OnClickTag(MissionTabEnum tab) {
        // Exactly one tab is shown per call. Its button moves to the front layer, its content
        // becomes active, and it becomes the scroll view's content. The other two are sent back
        // and hidden.
        switch (tab) {
            case MissionTabEnum.DAILY:
                SwitchTabUI(dailyTabButton, dailyContentRt, true);
                SwitchTabUI(weekTabButton, weekContentRt, false);
                SwitchTabUI(mainTabButton, mainContentRt, false);
                break;

            case MissionTabEnum.WEEK:
                SwitchTabUI(dailyTabButton, dailyContentRt, false);
                SwitchTabUI(weekTabButton, weekContentRt, true);
                SwitchTabUI(mainTabButton, mainContentRt, false);
                break;

            case MissionTabEnum.MAIN:
                SwitchTabUI(dailyTabButton, dailyContentRt, false);
                SwitchTabUI(weekTabButton, weekContentRt, false);
                SwitchTabUI(mainTabButton, mainContentRt, true);
                break;
        }
    }

    /// <summary>
    /// SwitchTabUIメソッド
    /// クリックしたタブに色々変更する
    /// </summary>
    /// <param name="tabButton">対象ボタン</param>
    /// <param name="contentRt">タブが持つMissionのリスト</param>
    /// <param name="isFront">最前方表示かどうか</param>
    private void SwitchTabUI(Button tabButton, RectTransform contentRt, bool isFront) {
        // Reparenting changes draw order. Passing false keeps the button's local layout under the
        // new parent.
        tabButton.transform.SetParent(isFront ? layerFrontTf : layerBackTf, false);
        tabButton.image.color = Brimelin.Utility.ColorUtility.ConvertStrToColor(isFront ? "FFF8F0" : "B3ACA4");
        contentRt.gameObject.SetActive(isFront);
        // Only the front tab's list is assigned to the ScrollRect, so scrolling always moves the
        // visible list.
        if (isFront) scrollRect.content = contentRt;
    }

    /// <summary>
    /// CheckTabNotificationUIメソッド
    /// タブのNotificationUIが有効日化どうか、ミッション単位でチェックする
    /// </summary>
    /// <param name="missionTabEnum">対象のタブ</param>
    private void CheckTabNotificationUI(MissionTabEnum missionTabEnum) {
        // Child 1 of each tab button holds the notification badge. It is switched on or off from
        // MissionManager's flag for that tab.
        switch (missionTabEnum) {
            case MissionTabEnum.DAILY:
                dailyTabButton.transform.GetChild(1).GetComponent<NotificaitonUI>().OnSwitchEnabled(MissionManager.I.IsGetEnableDailyMission);
                break;

            case MissionTabEnum.WEEK:
                weekTabButton.transform.GetChild(1).GetComponent<NotificaitonUI>().OnSwitchEnabled(MissionManager.I.IsGetEnableWeekMission);
                break;

            case MissionTabEnum.MAIN:
                mainTabButton.transform.GetChild(1).GetComponent<NotificaitonUI>().OnSwitchEnabled(MissionManager.I.IsGetEnableMainMission);
                break;
        }
    }

    /// <summary>
    /// Selects which tab OnClickTag shows and which badge CheckTabNotificationUI updates.
    /// </summary>
    public enum MissionTabEnum {
        DAILY,
        WEEK,
        MAIN
    }
}
