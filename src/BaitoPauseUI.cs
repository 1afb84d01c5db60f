/*
 * Drives the pause screen's give-up and resume buttons. Give-up greys out and disables the listed
 * top buttons while a confirmation dialog is open: confirming leaves for home, and cancelling
 * re-enables the buttons. Resume asks the scene maker to go back to play. OnInitUI must run first
 * so that the Animation is cached.
 */
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Sound;
using Brimelin.Manager.UI;
using UnityEngine;
using UnityEngine.UI;

public class BaitoPauseUI : MonoBehaviour
{
    // ボタン無効中のグレースケール演出
    [Header("EnableSwitchCotent")]
    [SerializeField] private Material grayScaleMat;
    private Animation uiAnim;
    [SerializeField] private Button[] grayScaleButtonList;
    
    public void OnInitUI()
    {
        uiAnim = GetComponent<Animation>();
    }

    // 画面上部ボタンのグレースケール演出
    private void SwitchGrayScale(bool isEnabled)
    {
        // True disables each button and applies the grayscale material; false restores
        // interactivity and clears the material so the Image falls back to its default.
        foreach (var button in grayScaleButtonList)
        {
            button.interactable = !isEnabled;
            button.image.material = isEnabled ? grayScaleMat : null;
        }
    }

    // 諦めるボタン押下
    public void OnClickGiveUp()
    {
        // SEを鳴らす
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);
        uiAnim.Play("ClickPauseGiveUpButton");
        SwitchGrayScale(true);
        // The dialog goes on the canvas's layer4. Its yes callback plays a falling sound and
        // switches to home, so the buttons stay grey; only the no callback undoes the greying.
        UIManager.I.OnInitDialogUI(BaitoSceneMaker.I.baitoCanvas.layer4, DialogUI.DialogEnum.SELECT,
            "本当に諦めますか？", "諦めると\n報酬は貰えません。\n「しゅたみな」も\n元に戻りません。", "はい", "いいえ",
            () =>
            {
                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_FALLING);
                BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.SWITCH_GAME_EVENT_TO_HOME);
            },
            () => { SwitchGrayScale(false); });
    }

    // 再開ボタン押下
    public void OnClickRestart()
    {
        // SEを鳴らす
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);
        uiAnim.Play("ClickPauseRestartButton");
        // BaitoReadyUI reads RETURN_GAMING as the current status and shows its resume word.
        BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.RETURN_GAMING);
    }
}
