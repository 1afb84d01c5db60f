/*
 * Builds the in-app store screen: one cloned button per store product, plus a reward-video button
 * that lives on the template node itself, then plays the UIIn animation. A product click grays out
 * every button and calls IAPManager.OnBuy. OnPurchaseBuyComplete and OnPurchaseBuyFailure then
 * call OnSwitchGrayScale(false) to unlock them. A finished reward video saves a cooldown end time
 * in ticks and adds tea to the saved count. InitRewardMovieUI reads that saved time to make the
 * reward button live or show a countdown. OnInit needs Awake to have run first, and the OnInit
 * callback runs only when AnimUIOutCmpEvent is invoked after UIOut.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;
using Brimelin;
using Brimelin.Base;
using Brimelin.Utility;
using Brimelin.Class;
using Brimelin.Manager.Data;
using Brimelin.Manager.Game;
using Brimelin.Manager.IAP;
using Brimelin.Manager.Sound;
using Brimelin.Manager.UI;
using Brimelin.Manager.ThirdParty;

public class PurchaseUI : MonoBehaviour
{
    //=========================================
    // Delegate
    //=========================================

    public delegate void AfterUIOutFunc();

    //=========================================
    // Private UserInterface
    //=========================================

    private Animation uiAnim = null;

    //=========================================
    // SerializeField Inspector
    //=========================================

    //管理List
    [SerializeField]
    private GameObject BaseNodeObj;

    //=========================================
    // Private Field
    //=========================================

    private AfterUIOutFunc _afterUIOutFunc;    

    /// <summary>
    /// OnSwitchGrayScale and InitRewardMovieUI put this material on disabled buttons and set null
    /// to restore the default look.
    /// </summary>
    [Header("EnableSwitchCotent")]
    [SerializeField]
    private Material grayScaleMat;
    /// <summary>
    /// OnSwitchGrayScale locks and unlocks these buttons together; OnInit appends one per product
    /// to whatever the Inspector already lists.
    /// </summary>
    [SerializeField]
    private List<Button> switchButtonList;

    //=========================================
    // Build-in Function
    //=========================================

    private void Awake()
    {
        // OnInit and OnClickClose play clips on this Animation, so the object needs one before
        // either is called.
        uiAnim = GetComponent<Animation>();
    }

    #region Public Function

    /// <summary>
    /// UI初期化
    /// </summary>
    /// <param name="afterUIOutFunc">UIOut時の任意Func（UIのDestroyなど）</param>
    public void OnInit(AfterUIOutFunc afterUIOutFunc)
    {
        //RayCastBlockerを透明に
        transform.GetChild(0).GetComponent<Image>().color = Color.clear;
        //0スケール
        transform.GetChild(1).localScale = Vector3.zero;
        //0スケール
        transform.GetChild(2).localScale = Vector3.zero;

        //任意処理代入
        _afterUIOutFunc = afterUIOutFunc;

        //リワード動画UIの初期化
        InitRewardMovieUI();

        //アイテム商品
        foreach (var item in IAPManager.StoreController.products.all)
        {
            //商品ボタンのアタッチGameObject
            GameObject nodeObj = Instantiate(BaseNodeObj, BaseNodeObj.transform.parent, false);
            // InitRewardMovieUI has already set up BaseNodeObj as the reward node, so each clone
            // starts with its texts, badge and possibly gray material; every one of those fields
            // is overwritten below. Child 3 is the buy button, with the price text as its child 0
            // and the notification badge as its child 1.
            Button clickButton = nodeObj.transform.GetChild(3).GetComponent<Button>();
            //アイテム数
            nodeObj.transform.GetChild(1).GetComponent<Text>().text = "✖ " + IAPManager.PurchaseDic[item.definition.id].Count.ToString();
            //アイテム名
            nodeObj.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = IAPManager.PurchaseDic[item.definition.id].Description;
            //アイテム価格
            clickButton.transform.GetChild(0).GetComponent<Text>().text = IAPManager.PurchaseDic[item.definition.id].PriceString;
            //通知UIOFF
            clickButton.transform.GetChild(1).GetComponent<NotificaitonUI>().OnSwitchEnabled(false);
            //クリックアクション設定
            //購入できるように
            clickButton.interactable = true;
            //グレースケール解除
            clickButton.image.material = null;
            // Clears any listeners the clone carries before adding this product's own.
            clickButton.onClick.RemoveAllListeners();
            // The lambda captures this iteration's item and nodeObj, so each button buys its own
            // product id. Graying every button first blocks a second purchase until a complete or
            // failure handler unlocks them.
            clickButton.onClick.AddListener(() =>
            {
                //クリック音
                BaseSingletonMonoBehaviour<SoundManager>.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);
                //ボタンアニメの再生
                nodeObj.GetComponent<Animation>().Play("ClickBuyButton");
                //グレースケールの切り替え
                OnSwitchGrayScale(true);
                //購入
                BaseSingletonMonoBehaviour<IAPManager>.I.OnBuy(item.definition.id);
            });
            //切り替え用にListに追加
            switchButtonList.Add(clickButton);
        }

        //UIIN
        uiAnim.Play("UIIn");
    }

    /// <summary>
    /// 購入成功
    /// </summary>
    public void OnPurchaseBuyComplete()
    {
        //ボタンの切り替え
        OnSwitchGrayScale(false);
    }

    /// <summary>
    /// 購入失敗
    /// </summary>
    public void OnPurchaseBuyFailure()
    {
        //ボタンの切り替え
        OnSwitchGrayScale(false);
    }

    /// <summary>
    /// リワード広告取得成功
    /// </summary>
    public void OnRewardMovieComplete()
    {
        //リワードが取得できなくなるTicks取得
        long unableGetRewardTiks = DateTime.Now.Ticks + 1800000000L;
        //保存
        DataManager.OnSave(DataManager.SaveKeyEnum.REWARD_MOVIE_ENABLE_TIME_TIKS, unableGetRewardTiks);

        //現在おちゃの数
        int currenOtyaCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OTYA_COUNT);
        //おちゃ保存
        DataManager.OnSave(DataManager.SaveKeyEnum.OTYA_COUNT, currenOtyaCount + Config.REWARD_MOVIE_OTYA_COUNT, true);

        //ダイアログ表示
        UIManager.I.OnInitDialogUI(UIManager.I.CurrentParent, DialogUI.DialogEnum.SUBMIT, "ご視聴ありがとうございます！", "お茶が" + Config.REWARD_MOVIE_OTYA_COUNT + "杯\n追加されます。", "わかった", "", () =>
        {
            //スロット画面なら現在のおちゃの数をセット
            if (GameManager.CurrentGameEvent == GameManager.GameEventEnum.BAITO)
            {
                //現在のおちゃをセット
                UIManager.I.OnGraduallySetOtyaUIByCurrentGameEvent(currenOtyaCount);
            }
            //その他の画面ならPSで数値アニメーションを組み込んで現在のおちゃをセット
            else
            {
                //パーティクルシステムを開始
                UIManager.I.OnInitLerpParticleSystemObject(UIManager.I.CurrentDialogObject.transform.position, UIManager.I.CurrentStatusHeaderUI.OtyaText.transform.position, () =>
                {
                    // Runs once the particle effect has travelled from the dialog to the header's
                    // tea text; both branches pass the count read before the reward was added.
                    UIManager.I.OnGraduallySetOtyaUIByCurrentGameEvent(currenOtyaCount);
                });
            }

            //ボタンの切り替え
            InitRewardMovieUI();
        });
    }

    /// <summary>
    /// リワード広告取得失敗
    /// </summary>
    public void OnRewardMovieFailure()
    {
        //ダイアログ表示
        UIManager.I.OnInitDialogUI(transform.parent, DialogUI.DialogEnum.SUBMIT, "広告の再生に失敗しました。", "しばらく待ってから\n再チャレンジしてください。", "わかった", "");
    }

    /// <summary>
    /// グレースケール切り替え
    /// </summary>
    /// <param name="isEnabled">GrayScale設定</param>
    public void OnSwitchGrayScale(bool isEnabled)
    {
        // True locks every listed button and the reward button. False unlocks the listed buttons
        // but revives the reward button only if the saved cooldown end time has passed. Example: a
        // saved time 90 seconds in the future leaves the reward button gray and inert after a
        // purchase finishes.
        foreach (var button in switchButtonList)
        {
            //ボタンできるようにする
            button.interactable = !isEnabled;
            //GrayScale切り替え
            button.image.material = isEnabled ? grayScaleMat : null;
        }
        //リワードボタン
        Button rewardButton = BaseNodeObj.transform.GetChild(3).GetComponent<Button>(); ;
        //切り替えで無い場合はリワード動画通知の判定を行う
        if (!isEnabled)
        {
            //リワード動画が視聴できるか
            bool enableReward = DataManager.OnGet<long>(DataManager.SaveKeyEnum.REWARD_MOVIE_ENABLE_TIME_TIKS) <= DateTime.Now.Ticks ? true : false;
            //ボタンできるようにする
            rewardButton.interactable = enableReward;
            //GrayScale切り替え
            rewardButton.image.material = enableReward ? null : grayScaleMat;
            //クールタイムが明けていればクリックアクションと説明も戻す
            if (enableReward) InitRewardMovieUI();
        }
        //切り替えの場合でもリワード動画の視聴ができない場合はグレースケール状態をキープ
        else
        {
            //ボタンできるようにする
            rewardButton.interactable = false;
            //GrayScale切り替え
            rewardButton.image.material = grayScaleMat;
        }
    }

    #endregion

    #region Private Function

    /// <summary>
    /// リワード広告のボタン視聴できるかどうか
    /// </summary>
    private void InitRewardMovieUI()
    {
        //リワードボタン
        Button clickButton = BaseNodeObj.transform.GetChild(3).GetComponent<Button>();

        //文字列コンポーネントの取得
        Text descriptionText = BaseNodeObj.transform.GetChild(2).GetChild(0).GetComponent<Text>();
        //文字列コンポーネントの取得
        Text rewardText = BaseNodeObj.transform.GetChild(1).GetComponent<Text>();
        //文字列コンポーネントの取得
        Text priceText = clickButton.transform.GetChild(0).GetComponent<Text>();

        //リワードボタンのテキスト
        rewardText.text = "✖ " + Config.REWARD_MOVIE_OTYA_COUNT;
        //名前
        priceText.text = "視聴する";

        //リワード動画が視聴できるか
        long enableMovieTime = DataManager.OnGet<long>(DataManager.SaveKeyEnum.REWARD_MOVIE_ENABLE_TIME_TIKS);
        // OnRewardMovieComplete stores now plus 1,800,000,000 ticks; at 100 ns per tick, that is
        // 180 seconds after the video ended. Any saved value at or below DateTime.Now.Ticks counts
        // as ready.
        bool enableReward = enableMovieTime <= DateTime.Now.Ticks ? true : false;

        //通知UIの表示
        clickButton.transform.GetChild(1).GetComponent<NotificaitonUI>().OnSwitchEnabled(enableReward);

        //視聴できる
        if (enableReward)
        {
            //説明
            descriptionText.text = "動画を観てGET!!";
            //クリックボタン有効
            clickButton.interactable = true;
            //初期マテリアルに
            clickButton.image.material = null;
            //クリックアクションの登録
            clickButton.onClick.RemoveAllListeners();
            // The first callback calls OnRewardMovieComplete, the second OnRewardMovieFailure, and
            // the third unlocks the buttons. The first two act only while UIManager still holds a
            // purchase UI object, so a result arriving after the store closed grants nothing.
            clickButton.onClick.AddListener(() =>
            {
                //クリック音
                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);
                //ボタンアニメの再生
                BaseNodeObj.GetComponent<Animation>().Play("ClickBuyButton");
                //グレースケールの切り替え
                OnSwitchGrayScale(true);
                // 広告再生
                ThirdPartyManager.I.OnPlayAdMobRewardMovie(() =>
                {
                    //ストア画面内なら報酬動画再生
                    if (UIManager.I.purchaseUIObject != null)
                    {
                        OnRewardMovieComplete();
                    }
                }, () =>
                {
                    //ストア画面内なら動画読み込みエラー
                    if (UIManager.I.purchaseUIObject != null)
                    {
                        OnRewardMovieFailure();
                    }
                }, () =>
                {
                    //グレースケールホ解除
                    OnSwitchGrayScale(false);
                });
            });
        }
        //視聴できない（クールタイム中）
        else
        {
            //視聴できない時間まで
            long unableMovieTime = enableMovieTime - DateTime.Now.Ticks;
            //説明
            // 分秒に
            float restSec = Mathf.Ceil(Mathf.Abs((float)unableMovieTime) / Config.TIME_DEVISION_SEC);
            // restSec is the remaining ticks divided by Config.TIME_DEVISION_SEC and rounded up.
            // Example: restSec 125 gives (125 - 5) / 60 = 2 and 125 % 60 formatted as 05, so the
            // text reads 2 minutes 05 seconds. The text is set only when InitRewardMovieUI runs;
            // it does not count down on its own.
            descriptionText.text = "次回 " + (restSec - restSec % 60) / 60 + " 分 " + ((restSec % 60).ToString("00")) + " 秒後";
            //クリックボタン解放
            clickButton.interactable = false;
            //グレースケールマテリアルに
            clickButton.image.material = grayScaleMat;
            //クリックアクションの登録
            clickButton.onClick.RemoveAllListeners();
        }
    }

    #endregion

    //=========================================
    // Event Function
    //=========================================

    public void OnClickClose()
    {
        //クリック音
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_CLOSE_BUTTON);
        //UIOUT
        uiAnim.Play("UIOut");
    }

    /// <summary>
    /// UIアニメーションイベント
    /// </summary>
    public void AnimUIOutCmpEvent()
    {
        //任意処理
        // StoreButtonなら
        // UIDestroy
        if (_afterUIOutFunc != null)
        {
            // Runs the callback handed to OnInit, if one was given; nothing else here hides or
            // destroys the screen after UIOut.
            _afterUIOutFunc();
        }
    }
}
