/*
 * Fills the success result screen from the latest run's data, works out the bonus payout, records
 * the clear and plays the entry animation. Each of the five bonuses is capped at one tenth of the
 * store's target price. The total is written back into the run data before
 * DataManager.OnBaitoClear runs. The share button and the OK button both grey out the footer
 * buttons while their clips play, and the end event of the OK clip sends the scene home.
 */
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Game;
using Brimelin.Manager.Sound;
using UnityEngine;
using UnityEngine.UI;

public class BaitoResultSuccessUI : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private Image TitleImage;
    private Animation uiAnim;
    // 初期時は0で、アニメーションスタートのタイミングで表示
    [Space(10)]
    [SerializeField] private Transform[] InitScaleZeroTfList;
    [Space(10)]
    [SerializeField] private SocialButtonUI socialButtonUI;

    [Header("Text")]
    [SerializeField] private Text targetPriceText; // 目標金額
                                                   // 称賛金額
    [Space(10)]
    [SerializeField] private Text comboValueText;
    [SerializeField] private Text comboPriceText;
    // 前進金額
    [Space(10)]
    [SerializeField] private Text forwardValueText;
    [SerializeField] private Text forwardPriceText;
    // タイム金額
    [Space(10)]
    [SerializeField] private Text timeValueText;
    [SerializeField] private Text timePriceText;
    // NoMiss金額
    [Space(10)]
    [SerializeField] private Text nomissVlueText;
    [SerializeField] private Text nomissPriceText;
    // 初クリア金額
    [Space(10)]
    [SerializeField] private Text firstClearPriceText;
    // 合計金額
    [Space(10)]
    [SerializeField] private Text totalPriceText;

    //　フッターボタンのグレースケール演出
    [Header("EnableSwitchCotent")]
    [SerializeField] private Material grayScaleMat;
    [SerializeField] private Button[] footerButtonList;

    public void OnInitUI()
    {
        if (uiAnim == null) uiAnim = GetComponent<Animation>();

        // 内容を反映
        comboValueText.text = DataManager.LatestBaitoData.ComboMaxCount.ToString() + "回";
        forwardValueText.text = ((int)DataManager.LatestBaitoData.ForwardMeterMax).ToString() + "m";
        // Seconds split into minutes and zero-padded seconds: 125.4 gives 2 and 5, shown as 2:05.
        timeValueText.text = Mathf.FloorToInt(DataManager.LatestBaitoData.GamingTime / 60).ToString()
            + ":"
            + Mathf.FloorToInt(DataManager.LatestBaitoData.GamingTime % 60).ToString("00");
        nomissVlueText.text = DataManager.LatestBaitoData.MissTouchCount.ToString() + "回";

        // 金額の適用
        targetPriceText.text = "￥" + DataManager.LatestBaitoData.CurrentStore.targetPrice.ToString("#,0");
        // Cap for each bonus category: a 50,000 target gives 5,000.
        float unit = DataManager.LatestBaitoData.CurrentStore.targetPrice / 10f;
        // Lerp clamps t to 0..1, so the combo bonus grows linearly to the full unit at 75 combos;
        // 30 combos with a unit of 5,000 gives 2,000.
        int comboPrice = (int)Mathf.Lerp(0, unit, DataManager.LatestBaitoData.ComboMaxCount / 75f);
        comboPriceText.text = "￥" + comboPrice.ToString("#,0");
        // Reaches the full unit at 1500 m; longer distances stay capped.
        int forwardPrice = (int)Mathf.Lerp(0, unit, DataManager.LatestBaitoData.ForwardMeterMax / 1500f);
        forwardPriceText.text = "￥" + forwardPrice.ToString("#,0");
        // Time and miss bonuses run the other way: the full unit at zero, falling to 0 at 180 s or
        // 10 misses; 90 s gives half a unit.
        int timePrice = (int)Mathf.Lerp(unit, 0, DataManager.LatestBaitoData.GamingTime / 180f);
        timePriceText.text = "￥" + timePrice.ToString("#,0");
        int nomissPrice = (int)Mathf.Lerp(unit, 0, DataManager.LatestBaitoData.MissTouchCount / 10f);
        nomissPriceText.text = "￥" + nomissPrice.ToString("#,0");
        // One unit only while the store's cleared flag, read with a default of false, is unset;
        // otherwise 0.
        int firstClear = DataManager.OnGet<bool>(DataManager.LatestBaitoData.CurrentStore.clearedKey, false) ? 0 : (int)unit;
        firstClearPriceText.text = "￥" + firstClear.ToString("#,0");
        // Target plus the five truncated bonuses: with a 50,000 target the most is 50,000 +
        // 5×5,000 = 75,000.
        int total = DataManager.LatestBaitoData.CurrentStore.targetPrice
        + comboPrice
        + forwardPrice
        + timePrice
        + nomissPrice
        + firstClear;
        //　結果に必要になるので保持しておく
        DataManager.LatestBaitoData.TotalPrice = total;
        DataManager.OnBaitoClear();
        // The label reads the total back from the run data after OnBaitoClear, not from the local
        // total.
        totalPriceText.text = "￥" + DataManager.LatestBaitoData.TotalPrice.ToString("#,0");

        // 初期化
        TitleImage.enabled = false;
        foreach (var tf in InitScaleZeroTfList) tf.localScale = Vector3.zero;

        // Screenshot post with zero vectors and empty text. The first callback plays the
        // share-click clip and greys the footer; the second restores the footer.
        socialButtonUI.OnInitUI(SocialButtonUI.PostEnum.SCREEN_SHOT, Vector2.zero, Vector2.zero, "", () =>
        {
            uiAnim.Play("ClickResultSuccessSNSButton");
            SwitchGrayScale(true);
        }, () => { SwitchGrayScale(false); });

        uiAnim.Play("SuccessResultIn");
    }

    // 各ボタンのグレースケール演出
    private void SwitchGrayScale(bool isEnabled)
    {
        foreach (var button in footerButtonList)
        {
            button.interactable = !isEnabled;
            button.image.material = isEnabled ? grayScaleMat : null;
        }
    }

    // OKボタン押下
    public void OnClickOKButton()
    {
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);
        // Any playing clip, such as the entry one, is stopped before the OK clip. Nothing in this
        // class re-enables the footer afterwards.
        if (uiAnim.isPlaying) uiAnim.Stop();
        SwitchGrayScale(true);
        uiAnim.Play("ClickResultSuccessOKButton");
    }

    // OKボタン押下時のアニメーションイベント
    private void AnimClickOKButtonCmp()
    {
        // Animation event at the end of the OK clip; it leaves for home.
        if (uiAnim.isPlaying) uiAnim.Stop();

        BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.SWITCH_GAME_EVENT_TO_HOME);
    }
}
