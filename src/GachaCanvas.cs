/*
 * Runs the gacha screen. OnInitUI builds the character list and the odds label, starts the idle
 * door loop and hides the result. A click on the gacha button charges tea, with the first draw
 * free, then draws either an unowned character or koban gold, saves the outcome and plays the
 * door-open animation. Animation events then reveal the result and turn the button into an OK
 * button. Its click hides the result, updates the list or the gold display, and restores the draw
 * button. selectedGachaCharaData, isSelectedGachaChara and beforeGachaKobanValue carry the draw
 * from the click through those events to the OK click.
 */
using UnityEngine;
using UnityEngine.UI;
using Brimelin;
using Brimelin.Base;
using Brimelin.Class;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Sound;
using Brimelin.Manager.Resource;
using Brimelin.Manager.Data;
using Brimelin.Manager.UI;


public class GachaCanvas : MonoBehaviour
{

    /// <summary>
    /// UIアニメーションコンポーネント
    /// </summary>
    Animation uiAnim = null;

    [Header("Controller")]

    /// <summary>
    /// ガチャる可能なキャラ一覧
    /// </summary>
    [SerializeField]
    GachaDetailCharasUI gachaDetailCharasUI;

    [Header("EnableSwitchCotent")]

    //======================================
    // ボタンのグレースケール切替対象
    //======================================
    public StatusHeaderUI statusHeaderUI;

    /// <summary>
    /// 色変更マテリアル(マテリアルに"Grayscale effect"を任意の状態で割り当てているもの)
    /// </summary>
    [SerializeField]
    Material grayScaleMat;

    /// <summary>
    /// グレースケールにする対象のボタン一覧
    /// </summary>
    [SerializeField]
    Button[] grayScaleButtonList;

    [Header("UI")]

    /// <summary>
    /// ガチャるボタン
    /// </summary>
    [SerializeField]
    Button gachaButton;

    /// <summary>
    /// ガチャ確率詳細テキスト
    /// </summary>
    [SerializeField]
    Text detailLabelText;

    /// <summary>
    /// ガチャった結果のキャラ画像
    /// </summary>
    [SerializeField]
    Image gachaResultCharaImage;

    /// <summary>
    /// ガチャった結果のキャラ名
    /// </summary>
    [SerializeField]
    Text gachaResultCharaNameText;

    /// <summary>
    /// ガチャ画面の扉からひょっこりしてるキャラたち
    /// </summary>
    [SerializeField]
    Transform DoorBackfowardCharaTf;

    /// <summary>
    /// The three koban sprites match the tiers in ForceGachLogic: kobanBoxSprite for the largest
    /// payout, kobanBundleSprite for the middle one and kobanSprite for the smallest.
    /// </summary>
    [Space(10)]
    // 小判の結果表示に使用するスプライト画像
    public Sprite kobanSprite;
    public Sprite kobanBundleSprite;
    public Sprite kobanBoxSprite;

    /// <summary>
    /// ガチャで選ばれたキャラのデータ
    /// </summary>
    CharaClass selectedGachaCharaData;

    // 以下、コルーチンがヌルポ案件のケース
    long beforeGachaKobanValue = 0L;
    /// <summary>
    /// Set by ForceGachLogic and true when the draw gave a character. SwitchEnableGachaResultChara
    /// reads it to choose the layout, and ClickGachaResultOK reads it to choose between updating
    /// the character list and the gold display.
    /// </summary>
    bool isSelectedGachaChara = false;

    public System.Collections.IEnumerator OnInitUI()
    {
        // Cleared so that no result from an earlier visit survives; the hide call below does not
        // read it.
        selectedGachaCharaData = null;

        uiAnim = GetComponent<Animation>();
        // データ参照が必要
        yield return gachaDetailCharasUI.OnInitUI();

        // データ参照が必要
        InitDetailLabel();

        // 準備へボタンを表示する
        SetGachaPreparedButtonUI();

        // ガチャの結果表示を隠しておく。
        SwitchEnableGachaResultChara(false);

        // The button-press clip runs on layer 0 and the door clips on layer 1. Animation.Play
        // stops only clips on the same layer by default, so pressing the button does not cut off
        // the door loop, while GachaDoorOpen does replace GachaDoorLoop.
        uiAnim["ClickGachaButton"].layer = 0;
        uiAnim["GachaDoorLoop"].layer = 1;
        uiAnim["GachaDoorOpen"].layer = 1;
        uiAnim.Play("GachaDoorLoop");

        // 扉の裏を隠すように配置されたキャラのアニメーションを再生開始させる。
        PlayDoorBackforwardCharaAnim();

    }


    /// <summary>
    /// グレースケール切替処理
    /// </summary>
    /// <param name="isEnabled"></param>
    public void OnSwitchGrayScale(bool isEnabled)
    {
        // When isEnabled is true each listed button is disabled and grayed, and when it is false
        // each is restored; an empty list leaves only the header switched.
        foreach (var ui in grayScaleButtonList)
        {
            // もし有効化された場合は無効にする
            ui.interactable = !isEnabled;
            ui.image.material = isEnabled ? grayScaleMat : null;
        }
        statusHeaderUI.OnSwitchGrayScale(isEnabled);
    }

    /// <summary>
    ///  未所持のガチャ対象キャラが残っているかどうかで"がちゃる確率詳細"テキスト欄の文字を切り替える処理を行う。
    /// </summary>
    void InitDetailLabel()
    {
        // The label follows the same branches as ForceGachLogic: the draw covers 1–100 while
        // unowned characters remain and 26–100 otherwise, which gives the rounded percentages
        // shown.
        if (GachaSceneMaker.I.unHoldingCharaDic.Count > 0)
        {
            detailLabelText.text = "詳細\u3000キャラ25%、小判(大)15%、小判(束)25%、小判(数)35%";
        }
        else
        {
            detailLabelText.text = "詳細\u3000小判(大)約20%、小判(束)約33%、小判(数)約47%";
        }
    }

    /// <summary>
    /// ガチャる時の処理
    /// </summary>
    void ForceGachLogic()
    {
        int gachaProbabilityValue = 0; // ガチャ確率変動値

        if (GachaSceneMaker.I.unHoldingCharaDic.Count > 0)
        {
            // Random.Range with ints excludes the upper bound, so this yields 1 to 100 inclusive,
            // 100 equally likely values.
            gachaProbabilityValue = Random.Range(1, 101);
        }
        else
        {
            // With no character left, starting at 26 removes the character tier. Of the 75 values,
            // 26–40 (15 values) is about 20%, 41–65 (25) about 33% and 66–100 (35) about 47%.
            gachaProbabilityValue = Random.Range(26, 101);
        }

        // キャラが入手できる確立25%にしたいので1~25(25/100で25%)
        if (gachaProbabilityValue <= 25)
        {

            isSelectedGachaChara = true;

            // ガチャられるように登録されているキャラ名から抽選する。
            int gachaCharaIndex = Random.Range(0, GachaSceneMaker.I.unHoldingCharaDic.Count);
            int count = 0;
            foreach (var key in GachaSceneMaker.I.unHoldingCharaDic.Keys)
            {
                if (count == gachaCharaIndex)
                {
                    selectedGachaCharaData = GachaSceneMaker.I.unHoldingCharaDic[key];


                    // 所持キャラ情報を更新し、セーブする
                    int[] getCharaKeys = DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.HOLDING_CHARA_KEY_LIST);
                    // The saved array of owned keys grows by one, and the new character's key,
                    // parsed from its string form, goes into the last slot; int.Parse throws if
                    // the key is not numeric.
                    System.Array.Resize(ref getCharaKeys, getCharaKeys.Length + 1); // +1する。
                    getCharaKeys[getCharaKeys.Length - 1] = int.Parse(selectedGachaCharaData.key);
                    DataManager.OnSave(DataManager.SaveKeyEnum.HOLDING_CHARA_KEY_LIST, getCharaKeys, false);

                    // 再度、未所持キャラ一覧を作成する。
                    GachaSceneMaker.I.OnInitUnHoldingCharaList();

                    // 初回ガチャ終了状態ならお茶を50引きながら、お茶の表示を更新する
                    if (DataManager.OnGet<bool>(DataManager.SaveKeyEnum.GACHA_EXCUTED))
                    {
                        // お茶の数の更新
                        int otyaCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);
                        // A paid draw saves the reduced tea count and animates the header from the
                        // old count. The first draw only sets GACHA_EXCUTED, so it costs no tea.
                        DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, otyaCount - Config.GACHA_OTYA_COUNT, true);
                        StartCoroutine(statusHeaderUI.OnGraduallySetOtyaUI(otyaCount));
                    }
                    else
                    {
                        DataManager.OnSave(DataManager.SaveKeyEnum.GACHA_EXCUTED, true, true);
                    }
                    // Stopping a running GachaDoorOpen rewinds it, so the following Play starts
                    // the clip from the beginning.
                    if (uiAnim.IsPlaying("GachaDoorOpen")) { uiAnim.Stop("GachaDoorOpen"); }
                    uiAnim.Play("GachaDoorOpen");

                    // Returning here ends the key loop right after the unowned list is rebuilt,
                    // and skips the koban branch.
                    return;
                }
                count++;
            }
        }
        else
        {
            isSelectedGachaChara = false;

            // OPEND_CITY_INDEX is read as one-based, so a saved 1 selects cityList[0].
            CityClass currentCity = DataManager.MapData.cityList[DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CITY_INDEX) - 1]; // ゲーム内複数都市の中の現在地の都市
            StoreClass latestStoreData = null; // 最新のお店のデータ
            // 所持する小判の配布数見込み
            selectedGachaCharaData = new CharaClass();
            StoreClass[] storeList = ResourceManager.OnLoadResurce<TownClass>(ResourceManager.ResurceEnum.JSON_TOWN, currentCity.townJsonFileName).storeList;
            // The store index is clamped to the last store: with 4 stores and a saved count of 5,
            // Mathf.Min(5, 3) picks index 3, the final store.
            latestStoreData = storeList[Mathf.Min(DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT), storeList.Length - 1)]; // 現在進行中の都市のレストラン一覧から最新のレストランデータを取得する。全店舗クリア後は最後のレストラン。
            int kobanOnigiriValue = 0; // 配布対象の小判おにぎり
            // The payout multiplies the store's targetPrice by a random float factor and truncates
            // it to int. For example, a targetPrice of 10000 gives 30000–40000 for the box tier
            // (≤40), 10000–12000 for the bundle tier (41–65) and 2000–4000 for a few coins
            // (66–100).
            if (gachaProbabilityValue <= 40) { kobanOnigiriValue = (int)(latestStoreData.targetPrice * Random.Range(3f, 4f));  selectedGachaCharaData.name = "大量の小判"; selectedGachaCharaData.singleSprite = kobanBoxSprite; } //大量の小判
            else if (gachaProbabilityValue <= 65) { kobanOnigiriValue = (int)(latestStoreData.targetPrice * Random.Range(1f, 1.2f)); selectedGachaCharaData.name = "小判の束"; selectedGachaCharaData.singleSprite = kobanBundleSprite; } //小判の束
            else { kobanOnigiriValue = (int)(latestStoreData.targetPrice * Random.Range(0.2f, 0.4f)); selectedGachaCharaData.name = "小判数枚"; selectedGachaCharaData.singleSprite = kobanSprite; } //小判数枚
            // The amount is added on a new line with thousands separators, so 35000 shows as
            // ¥35,000.
            selectedGachaCharaData.name += "\n¥" + kobanOnigiriValue.ToString("#,0");

            // 獲得前の小判の数を一時保存
            beforeGachaKobanValue = DataManager.OnGet<long>(DataManager.SaveKeyEnum.GOLD);
            // The gold held before the draw stays in beforeGachaKobanValue so that
            // ClickGachaResultOK can animate the header from the old amount up to the saved one.
            DataManager.OnSave(DataManager.SaveKeyEnum.GOLD, beforeGachaKobanValue + kobanOnigiriValue, true);

            // 初回ガチャ終了状態ならお茶を50引きながら、お茶の表示を更新する
            if (DataManager.OnGet<bool>(DataManager.SaveKeyEnum.GACHA_EXCUTED))
            {
                // お茶の数の更新
                int otyaCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);
                DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, otyaCount - Config.GACHA_OTYA_COUNT, true);
                StartCoroutine(statusHeaderUI.OnGraduallySetOtyaUI(otyaCount));
            }
            else
            {
                DataManager.OnSave(DataManager.SaveKeyEnum.GACHA_EXCUTED, true, true);
            }
            if (uiAnim.IsPlaying("GachaDoorOpen")) { uiAnim.Stop("GachaDoorOpen"); }
            uiAnim.Play("GachaDoorOpen");

        }

    }

    /// <summary>
    /// ガチャ結果に獲得したキャラUIを表示/非表示を行う。
    /// </summary>
    /// <param name="isEnabled"></param>
    void SwitchEnableGachaResultChara(bool isEnabled)
    {
        // Hiding empties the sprite and text without reading selectedGachaCharaData, so the data
        // may be null then; showing requires a drawn result.
        gachaResultCharaImage.enabled = isEnabled;
        gachaResultCharaNameText.enabled = isEnabled;
        gachaResultCharaImage.sprite = isEnabled ? selectedGachaCharaData.singleSprite : null;
        gachaResultCharaNameText.text = isEnabled ? selectedGachaCharaData.name : "";

        // 念のため、今アニメーションが再生中なら停止させる
        Animation anim = gachaResultCharaImage.GetComponent<Animation>();
        // Stopping first rewinds the clip, so each reveal starts GachaResultLoop from its
        // beginning, and on hide the image stays still.
        if (anim.isPlaying)
        {
            anim.Stop();
        }

        if (isEnabled)
        {


            // Character art is stretched to a 512×512 square without keeping its aspect, while
            // koban art keeps its aspect inside the same square and sits 100 units lower.
            if (isSelectedGachaChara)
            {
                gachaResultCharaImage.preserveAspect = false;
                RectTransform characterRT = gachaResultCharaImage.GetComponent<RectTransform>();
                characterRT.sizeDelta = Vector2.one * 512f;
                anim.Play("GachaResultLoop"); // ガチャられるキャラの場合、キャラが遡上する。
            }
            else
            {
                // 小判の場合
                gachaResultCharaImage.preserveAspect = true;
                RectTransform characterRT = gachaResultCharaImage.GetComponent<RectTransform>();
                characterRT.anchoredPosition = Vector2.down * 100f;
                characterRT.sizeDelta = Vector2.one * 512f;
                anim.Play("GachaResultLoop");
            }
        }

    }

    /// <summary>
    /// ガチャる準備ボタンを表示する処理
    /// </summary>
    void SetGachaPreparedButtonUI()
    {
        // Child 1 of the button holds the main label and child 0 holds the cost text, whose own
        // child 0 is the tea icon; this method and SetGachaResultButtonUI both depend on that
        // hierarchy.
        gachaButton.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = Vector2.down * 33f;
        gachaButton.transform.GetChild(1).GetComponent<Text>().text = "ガチャる!";
        gachaButton.transform.GetChild(1).GetComponent<Text>().fontSize = 63;

        // Before the first draw the icon is hidden and the cost reads as free; after it, the tea
        // icon shows with ✖ and Config.GACHA_OTYA_COUNT.
        if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.GACHA_EXCUTED))
        {
            gachaButton.transform.GetChild(0).GetChild(0).GetComponent<Image>().enabled = false;
            gachaButton.transform.GetChild(0).GetComponent<Text>().text = "初回無料";
        }
        else
        {
            gachaButton.transform.GetChild(0).GetChild(0).GetComponent<Image>().enabled = true;
            gachaButton.transform.GetChild(0).GetComponent<Text>().text = "✖" + Config.GACHA_OTYA_COUNT;
        }

        gachaButton.interactable = true;
        gachaButton.image.material = null;

        // Clearing listeners before adding leaves a single runtime handler, because the same
        // button switches between ClickGacha and ClickGachaResultOK.
        gachaButton.onClick.RemoveAllListeners();
        gachaButton.onClick.AddListener(ClickGacha);

    }

    /// <summary>
    /// Gachaの結果を表示する準備ボタン
    /// </summary>
    void SetGachaResultButtonUI()
    {
        gachaButton.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        gachaButton.transform.GetChild(1).GetComponent<Text>().text = "わかった";
        gachaButton.transform.GetChild(1).GetComponent<Text>().fontSize = 80;

        gachaButton.transform.GetChild(0).GetChild(0).GetComponent<Image>().enabled = false;
        gachaButton.transform.GetChild(0).GetComponent<Text>().text = "";

        gachaButton.interactable = true;
        gachaButton.image.material = null;

        gachaButton.onClick.RemoveAllListeners();
        gachaButton.onClick.AddListener(ClickGachaResultOK);
    }

    /// <summary>
    /// 扉の裏を隠すように配置されたキャラのアニメーションを再生開始させる。
    /// </summary>
    void PlayDoorBackforwardCharaAnim()
    {
        // アニメーションを持つ配下のキャラたち
        foreach (Transform charaTf in DoorBackfowardCharaTf.GetComponentsInChildren<Transform>())
        {
            // GetComponentsInChildren<Transform> includes DoorBackfowardCharaTf itself, and
            // transforms without an Animation are skipped.
            Animation anim = charaTf.GetComponent<Animation>();
            if (anim)
            {
                anim.Play("DoorBackfowardCharaLoop");
                // The random start time is set after Play, on the clip's state, so each character
                // begins somewhere between 0 and 8 seconds into the loop.
                anim["DoorBackfowardCharaLoop"].time = Random.Range(0.0f, 8.0f); // とりつかれたように一緒にならないようにランダムに動く様に位置をずらす
            }
        }
    }

    //==================================
    // ガチャるボタンがクリックされた時
    //==================================

    void ClickGacha()
    {

        uiAnim.Play("ClickGachaButton");
        // The screen is grayed before the tea check, and each outcome re-enables it later: the
        // draw path in ClickGachaResultOK and the dialog path in its callbacks.
        OnSwitchGrayScale(true);

        // お茶を50払ってガチャる
        int otyaCount= DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);

        // お茶が50杯以上ある、または初回ガチャなら
        if (Config.GACHA_OTYA_COUNT <= otyaCount || !DataManager.OnGet<bool>(DataManager.SaveKeyEnum.GACHA_EXCUTED))
        {
            ForceGachLogic();
        }
        else // お茶が50杯未満の状態でガチャりたくなった場合に購入する催促
        {

            // The dialog is parented to this canvas's first child. Choosing open keeps the screen
            // grayed until the purchase UI's close callback re-enables it, and choosing cancel
            // re-enables it at once.
            UIManager.I.OnInitDialogUI(
                transform.GetChild(0),
                DialogUI.DialogEnum.SELECT,
                "お茶を不足しています。",
                "がちゃを回すには\nお茶が" + Config.GACHA_OTYA_COUNT + "杯必要です。"+"\nお茶購入画面を開きますか？",
                 "開く",
                "やめとく",
                () =>
                {
                    OnSwitchGrayScale(true);
                    UIManager.I.OnInitPurchaseUI(transform.GetChild(0), () =>
                    {
                        OnSwitchGrayScale(false);
                    });
                },
                () =>
                {
                    OnSwitchGrayScale(false);
                });
        }

    }

    /// <summary>
    /// ガチャっる結果確認した時
    /// </summary>
    void ClickGachaResultOK()
    {

        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);
        uiAnim.Play("ClickGachaButton");

        // ガチャキャラ表示自体を非表示に
        SwitchEnableGachaResultChara(false);

        // Stopping the door-open clip and replaying the loop returns the door to its idle state,
        // and the peeking characters restart with new random offsets.
        if (uiAnim.IsPlaying("GachaDoorOpen")) { uiAnim.Stop("GachaDoorOpen"); }
        // 扉のループアニメーションに戻す。
        uiAnim.Play("GachaDoorLoop");
        // 扉の裏を隠すように配置されたキャラのアニメーションを再開
        PlayDoorBackforwardCharaAnim();


        // ガチャる対象キャラならキャラ一覧を更新
        if (isSelectedGachaChara)
        {
            // After a character win its node is hidden and the odds label is recomputed, which
            // switches to the koban-only text once the last unowned character is taken.
            gachaDetailCharasUI.OnHideCharaNodeObj(selectedGachaCharaData.key);
            // もし、ガチャる対象がなくなるタイミングならば確率表示を切り替える。
            InitDetailLabel();
        }
        else // 小判獲得ならば
        {
            // 小判のステータス表示を徐々に+していく際に参照するオリジナル値を渡す。
            StartCoroutine(statusHeaderUI.OnGraduallySetGoldUI(beforeGachaKobanValue));
        }

        // The draw's state is cleared only after both branches have used it, ready for the next
        // ClickGacha.
        selectedGachaCharaData = null;
        beforeGachaKobanValue = 0;


        OnSwitchGrayScale(false);

        SetGachaPreparedButtonUI();

    }

    /// <summary>
    /// 確定結果表示アニメーションイベント
    /// </summary>
    void AnimCharaChangeEvent()
    {
        // Depends on selectedGachaCharaData from ForceGachLogic; it fills the result image and
        // name, then plays the result sound.
        SwitchEnableGachaResultChara(true);
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_GACHA_RESULT);
    }

    /// <summary>
    /// 扉を開くアニメーションイベント
    /// </summary>
    void AnimGachaDooreOpenCompEvent()
    {
        // 念のため停止させておく
        if (uiAnim.IsPlaying("GachaDoorOpen")) { uiAnim.Stop("GachaDoorOpen"); }

        // The button switches to the OK handler here, so ClickGacha stays attached to the button
        // until this event fires.
        SetGachaResultButtonUI();
    }
}
