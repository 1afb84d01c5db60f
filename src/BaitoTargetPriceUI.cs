/*
 * Shows the remaining target amount and animates it down toward a lowered goal.
 * OnDecreaceTargetPrice lowers decreatedTragetPrice at once. Update then steps the displayed value
 * toward it each frame, but only in GAMING or GAMING_FEVER. Reaching zero or below in GAMING
 * switches to the success animation.
 */
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using UnityEngine;
using UnityEngine.UI;

public class BaitoTargetPriceUI : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private Text targetPriceText;
    /// <summary>
    /// Value on screen; it lags behind decreatedTragetPrice while counting down.
    /// </summary>
    private long currentTargetPrice;
    private bool isDecreasePrice;

    [HideInInspector]
    public long decreatedTragetPrice;

    // Update is called once per frame
    void Update()
    {
        if (isDecreasePrice)
        {
            var currentGameState = BaitoSceneMaker.I.CurrentGameStatus;
            // In any other status, such as paused, counting waits and resumes when play returns.
            if (currentGameState == BaitoSceneMaker.GameStatusEnum.GAMING ||
                currentGameState == BaitoSceneMaker.GameStatusEnum.GAMING_FEVER)
            {
                // 目標金額が0以下、もしくは減算後の金額以下になったら
                if (currentTargetPrice <= 0 || currentTargetPrice <= decreatedTragetPrice)
                {
                    isDecreasePrice = false;
                    OnSetTargetPriceUI(decreatedTragetPrice);
                    return;
                }

                // 減ぜられた数値を減算して、目標金額の表示
                long amont = currentTargetPrice - decreatedTragetPrice; // 差額
                // Each frame removes a twentieth of the gap, and at least 1: a gap of 1000 removes
                // 50, then 47, and so on, so the count slows near the goal.
                int calcSpeed = amont > 20 ?
                    (int)(amont / 20f) : 1; // 減算値=差額の1/20
                OnSetTargetPriceUI(currentTargetPrice - calcSpeed);
            }
        }
    }

    public void OnInitUI()
    {
        // Display and goal start equal, so nothing counts until a decrease arrives.
        OnSetTargetPriceUI(DataManager.LatestBaitoData.CurrentStore.targetPrice);
        decreatedTragetPrice = DataManager.LatestBaitoData.CurrentStore.targetPrice;
    }

    // 目標金額の表記を行う
    public void OnSetTargetPriceUI(long targetPrice)
    {
        currentTargetPrice = targetPrice;
        targetPriceText.text = "￥" + targetPrice.ToString("#,0");
        // Success fires only in GAMING, not GAMING_FEVER.
        if (currentTargetPrice <= 0)
        {
            // 逃げ切り成功（0円）
            if (BaitoSceneMaker.I.CurrentGameStatus == BaitoSceneMaker.GameStatusEnum.GAMING)
            {
                BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.SUCCESS_ANIMATION);
            }
        }
    }

    // 目標金額を減算する
    public void OnDecreaceTargetPrice(int decPrice)
    {
        // After the display or the goal reaches zero, later calls only retry the success switch,
        // and only when the display is at zero in GAMING.
        if (currentTargetPrice <= 0 || decreatedTragetPrice <= 0)
        {
            // 逃げ切り成功（0円）
            if (currentTargetPrice <= 0 && BaitoSceneMaker.GameStatusEnum.GAMING == BaitoSceneMaker.I.CurrentGameStatus)
            {
                BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.SUCCESS_ANIMATION);
            }
            return;
        }
        // Clamped at zero: a goal of 300 minus 500 becomes 0.
        decreatedTragetPrice = decreatedTragetPrice < decPrice ? 0 : decreatedTragetPrice - decPrice;
        isDecreasePrice = true;
    }
}
