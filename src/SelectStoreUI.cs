/*
 * Shows the store picker for one city on the home screen and, when the play button is pressed,
 * spends stamina and switches to the BAITO game event. OnInitStoreList loads the city's town JSON
 * into currentStoreList and passes it to the scroll view. OnChangeStoreIndex receives a 1-based
 * store index, and OnClickBaitoStart then reads that entry. OnHide is the shared reset path used
 * at Start, on a second open request and when another city is chosen; it clears the grayscale that
 * OnInitStoreList turns on. Three clips on separate animation layers drive the list, play-button
 * and click effects.
 */
using Brimelin;
using Brimelin.Base;
using Brimelin.Class;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Game;
using Brimelin.Manager.Resource;
using Brimelin.Manager.Sound;
using Brimelin.Manager.UI;
using Brimelin.Utility;
using UnityEngine;
using UnityEngine.UI;

public class SelectStoreUI : MonoBehaviour
{
    /// <summary>
    /// SelectStoreScrollViewUI
    /// </summary>
    [SerializeField]
    SelectStoreScrollViewUI selectStoreScrollViewUI;

    /// <summary>
    /// PlayButton
    /// </summary>
    [SerializeField]
    Button playButton;

    /// <summary>
    /// TextStoreCount
    /// </summary>
    [SerializeField]
    Text storeCountText;

    /// <summary>
    /// UIアニメーション
    /// </summary>
    Animation uiAnim;

    /// <summary>
    /// 現在の街インデックス
    /// </summary>
    int currentCityIndex;

    /// <summary>
    /// 現在の店舗インデックス
    /// </summary>
    int currentStoreIndex;

    /// <summary>
    /// 現在の店舗リスト
    /// </summary>
    StoreClass[] currentStoreList;

    /// <summary>
    /// Each clip gets its own layer because Animation.Play stops other clips on the same layer by
    /// default; this lets the click, play-button and list clips run together.
    /// </summary>
    void Awake()
    {
        uiAnim = GetComponent<Animation>();
        uiAnim["ClickPlayButton"].layer = 0;
        uiAnim["PlayButtonShow"].layer = 1;
        uiAnim["StoreListShow"].layer = 2;
    }

    void Start()
    {
        // Begins hidden, which also resets the scroll view scale, the play button and the canvas
        // grayscale.
        OnHide();
    }

    void Update()
    {

    }

    /// <summary>
    /// 店舗リスト初期化
    /// </summary>
    /// <param name="cityIndex"></param>
    public void OnInitStoreList(int cityIndex)
    {
        //既に稼働中の場合は閉じる
        if (selectStoreScrollViewUI.gameObject.activeSelf)
        {
            // Calling this while the list is open works as a toggle: it closes the list and loads
            // nothing.
            OnHide();
            return;
        }

        //キャンバスをグレースケールに変更
        HomeSceneMaker.I.homeCanvas.OnSwitchGrayScale(true);

        //現在の街インデックス保存
        currentCityIndex = cityIndex;

        //JSONファイルを読込、現在の店舗リスト取得
        currentStoreList = ResourceManager.OnLoadResurce<TownClass>(
            ResourceManager.ResurceEnum.JSON_TOWN,
            DataManager.MapData.cityList[currentCityIndex - 1].townJsonFileName
        ).storeList;
        // The city index is 1-based: cityIndex 1 reads cityList[0]. The loaded store list is
        // stored first because OnChangeStoreIndex and OnClickBaitoStart both read
        // currentStoreList.
        StartCoroutine(selectStoreScrollViewUI.OnInitUI(currentStoreList));

        if (uiAnim.IsPlaying("StoreListShow"))
        {
            // Stopping before Play rewinds a clip that is already running, so the list animation
            // always starts from its first frame.
            uiAnim.Stop("StoreListShow");
        }
        uiAnim.Play("StoreListShow");

        //チュートリアル表示
        if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED))
        {
            // The tutorial is advanced only while the map-select tutorial has not been marked as
            // ended.
            UIManager.I.tutorialUI.OnAdvanceTutorialEvent();
        }
    }

    /// <summary>
    /// プレイボタンを表示
    /// </summary>
    public void OnShowPlayButton()
    {
        if (uiAnim.IsPlaying("PlayButtonShow"))
        {
            // Stops and rewinds any running play-button clip, whether or not it is played again
            // below.
            uiAnim.Stop("PlayButtonShow");
        }
        if (selectStoreScrollViewUI.gameObject.activeSelf)
        {
            // Plays only while the list is open, so a late call after OnHide does not show the
            // button over a closed list.
            uiAnim.Play("PlayButtonShow");
        }
    }

    /// <summary>
    /// バイト地選択を非表示
    /// </summary>
    public void OnHide()
    {
        if (uiAnim.IsPlaying("StoreListShow"))
        {
            uiAnim.Stop("StoreListShow");
        }
        if (uiAnim.IsPlaying("PlayButtonShow"))
        {
            uiAnim.Stop("PlayButtonShow");
        }

        //変数を初期化
        selectStoreScrollViewUI.transform.localScale = Vector3.one * 0.1f;
        // Leaves the scroll view at one tenth of its size and inactive; the play button is also
        // made non-interactable and hidden.
        selectStoreScrollViewUI.gameObject.SetActive(false);
        playButton.interactable = false;
        playButton.gameObject.SetActive(false);
        // Turns off the grayscale that OnInitStoreList turned on.
        HomeSceneMaker.I.homeCanvas.OnSwitchGrayScale(false);
    }

    /// <summary>
    /// 変更した街のインデックスが、このUIにセットされている街インデックスと一致しない場合閉じる
    /// </summary>
    /// <param name="cityIndex"></param>
    public void OnChangeCityIndex(int cityIndex)
    {
        // Closes only when the list is open for a different city; reselecting the same city leaves
        // it as it is.
        if (cityIndex != currentCityIndex && selectStoreScrollViewUI.gameObject.activeSelf)
        {
            OnHide();
        }
    }

    /// <summary>
    /// 店舗インデックス変更
    /// </summary>
    /// <param name="storeIndex"></param>
    public void OnChangeStoreIndex(int storeIndex)
    {
        currentStoreIndex = storeIndex;
        // The index is shown as-is and counts from 1: storeIndex 3 with 5 stores shows "3/5店舗",
        // and OnClickBaitoStart then uses element 2.
        storeCountText.text = currentStoreIndex + "/" + currentStoreList.Length + "店舗";
    }

    /// <summary>
    /// バイトスタート
    /// </summary>
    public void OnClickBaitoStart()
    {
        //効果音
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_OPEN_BUTTON);

        //アニメーション
        uiAnim.Play("ClickPlayButton");

        //選択している店舗データ取得
        StoreClass store = currentStoreList[currentStoreIndex - 1];

        //現在のスタミナ量が十分にあるかどうか
        int staminaNow = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA);
        // Stamina equal to the cost is enough. For example, cost 10 with 25 stamina saves 15,
        // while the header animation is given the old value 25 as its argument.
        if (store.stamina <= staminaNow)
        {
            //データ保存
            DataManager.OnSave(
                DataManager.SaveKeyEnum.STAMINA,
                staminaNow - store.stamina
            );

            //スタミナ更新
            StartCoroutine(HomeSceneMaker.I.homeCanvas.statusHeaderUI.OnGraduallySetStaminaUI(
                staminaNow
            ));

            //最後のバイトデータを保存
            DataManager.LatestBaitoData = new BaitoClass(currentCityIndex, store);

            //チュートリアル管理
            if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED))
            {
                // During the map-select tutorial, the stamina is spent and LatestBaitoData is
                // saved, but the scene switch below does not happen; the tutorial takes over from
                // here.
                UIManager.I.tutorialUI.OnAdvanceTutorialEvent();
                return;
            }

            //タップ無効
            playButton.interactable = false;

            //Lerpパーティクル
            var status = HomeSceneMaker.I.homeCanvas.statusHeaderUI;
            // Disabling the button first stops a second tap from spending stamina again. The scene
            // only switches once the particle finishes moving from the stamina bar to the play
            // button.
            UIManager.I.OnInitLerpParticleSystemObject(
                status.BarImage.transform.position,
                playButton.transform.position,
            () =>
            {
                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_LEVEL_UP_BUTTON);
                GameManager.OnSwitchEvent(GameManager.GameEventEnum.BAITO, Brimelin.Manager.SceneLoad.SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
            });
        }
        else
        {
            // staminaMax, otyaCount and staminaNow are read at tap time and captured by the dialog
            // callbacks below, so those callbacks use these values rather than re-reading them.
            int staminaMax = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_MAX);
            int otyaCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);

            //アイテムを所持しているか
            if (otyaCount >= Config.STAMINA_CURE_MAX_OTYA_COUNT)
            {
                //ダイアログを表示
                UIManager.I.OnInitDialogUI(
                    HomeSceneMaker.I.homeCanvas.transform.GetChild(0),
                    DialogUI.DialogEnum.SELECT,
                    "しゅたみなが不足しています",
                    "お茶を" + Config.STAMINA_CURE_MAX_OTYA_COUNT + "杯使用して\nしゅたみなを全回復\nさせることができます。",
                    "回復すりゅ",
                    "とじりゅ",
                    () =>
                    {
                        //データを保存
                        DataManager.OnSave(
                            DataManager.SaveKeyEnum.STAMINA,
                            staminaMax
                        );
                        // Stamina is set straight to its maximum, and the required number of otya
                        // is removed. For example, owning 5 with a requirement of 3 leaves 2.
                        DataManager.OnSave(
                            DataManager.SaveKeyEnum.OTYA_COUNT,
                            otyaCount - Config.STAMINA_CURE_MAX_OTYA_COUNT
                        );

                        //Lerpパーティクル
                        var instance = UIManager.I;
                        instance.OnInitLerpParticleSystemObject(
                            instance.CurrentStatusHeaderUI.OtyaText.transform.position,
                            instance.CurrentStatusHeaderUI.BarImage.transform.position,
                        () =>
                        {
                            //お茶、しゅたみなUIを更新
                            StartCoroutine(HomeSceneMaker.I.homeCanvas.statusHeaderUI.OnGraduallySetOtyaUI(
                                otyaCount
                            ));
                            // The header updates start only after the particle moves from the otya
                            // text to the stamina bar. They receive the captured pre-recovery
                            // values.
                            StartCoroutine(HomeSceneMaker.I.homeCanvas.statusHeaderUI.OnGraduallySetStaminaUI(
                                staminaNow
                            ));
                        });
                    }
                );
            }
            else
            {
                //ダイアログを表示
                UIManager.I.OnInitDialogUI(
                    HomeSceneMaker.I.homeCanvas.transform.GetChild(0),
                    DialogUI.DialogEnum.SELECT,
                    "しゅたみなが不足しています",
                    "お茶" + Config.STAMINA_CURE_MAX_OTYA_COUNT + "杯でしゅたみなを\n" + "全回復することができます。\n" + "お茶購入画面を開きますか？",
                    "開く",
                    "とじりゅ",
                    () =>
                    {
                        //名店舗選択を閉じる
                        OnHide();

                        //キャンバスをグレースケールに変更
                        HomeSceneMaker.I.homeCanvas.OnSwitchGrayScale(true);

                        //購入画面を表示
                        UIManager.I.OnInitPurchaseUI(
                            HomeSceneMaker.I.homeCanvas.transform.GetChild(0),
                            () =>
                            {
                                //キャンバスをグレースケールにしない
                                HomeSceneMaker.I.homeCanvas.OnSwitchGrayScale(false);
                            }
                        );
                    }
                );
            }
        }
    }

    /// <summary>
    /// Has an empty body.
    /// </summary>
    private void AnimAreaListShowComplete()
    {

    }
}
