/*
 * Shows a reusable acknowledgement or yes/no dialog. OnInit resets the child visuals, sets the
 * texts, stores three callbacks and plays the entry clip chosen by dialog type. Each button's
 * listener runs its callback at once, then plays its exit clip. An animation event calls the
 * after-out callback. Awake must cache the Animation before OnInit is called.
 */
using Brimelin.Base;
using Brimelin.Manager.Sound;
using UnityEngine;
using UnityEngine.UI;
using static Brimelin.Manager.Sound.SoundManager;

public class DialogUI : MonoBehaviour
{
    public enum DialogEnum
    {
        SUBMIT, // 了承ダイアログ＝キャンセルボタンなし
        SELECT, // 選択ダイアログ＝キャンセルボタンあり
    }
    public delegate void YesClickFunc(); // 了承ボタンを押されて退場アニメ開始時に自オブジェクトにアタッチされているスクリプトで実行
    public delegate void NoClickFunc(); // キャンセルボタンを押されて退場アニメ開始時に自オブジェクトにアタッチされているスクリプトで実行
    public delegate void AfterDialogOutFunc(); // ダイアログの退場アニメ後に自オブジェクトにアタッチされているスクリプトで実行

    private Animation uiAnim;
    [Header("UI")]
    [SerializeField] private Text titleText; //　ダイアログのタイトルテキスト
    [SerializeField] private Text descriptionText; // ダイアログの説明テキスト
    [SerializeField] private Button yesButton; // 了承ボタン
    [SerializeField] private Button noButton; // キャンセルボタン
    YesClickFunc _yesClickFunc;
    NoClickFunc _noClickFunc;
    AfterDialogOutFunc _afterDialogOutFunc;

    /// <summary>
    /// Blocks further presses on either button until the next OnInit, so only one button callback
    /// runs per showing.
    /// </summary>
    private bool IsClicked;

    private void Awake()
    {
        uiAnim = GetComponent<Animation>();
    }

    // 選択ダイアログ：ＰＯＰする
    public void OnInit(
        DialogEnum dialogType, // ダイアログの種類
        string title, string description, // タイトル、説明
        string yesButtonLabel, string noButtonLabel = "", // 了承、キャンセルボタン
        YesClickFunc yesClickFunc = null, NoClickFunc noClickFunc = null, //　ボタンのアクション
        AfterDialogOutFunc afterDialogOutFunc = null) // 退場アニメ後のアクション
    {
        // Relies on child order: child 0's Image turns transparent and children 1–3 shrink to zero
        // scale, so the entry clip starts from nothing.
        transform.GetChild(0).GetComponent<Image>().color = Color.clear;
        transform.GetChild(1).localScale = Vector3.zero;
        transform.GetChild(2).localScale = Vector3.zero;
        transform.GetChild(3).localScale = Vector3.zero;
        // オプションの反映
        titleText.text = title;
        descriptionText.text = description;
        yesButton.transform.GetChild(0).GetComponent<Text>().text = yesButtonLabel;
        noButton.transform.GetChild(0).GetComponent<Text>().text = noButtonLabel;
        _yesClickFunc = yesClickFunc;
        _noClickFunc = noClickFunc;
        _afterDialogOutFunc = afterDialogOutFunc;
        IsClicked = false;
        // ボタンにアクションを追加
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(() => {
            if (IsClicked) return;
            IsClicked = true;
            SoundManager.I.OnPlay(SoundEnum.SE_OPEN_BUTTON);
            // The callback runs before the exit clip starts, not after it ends.
            if (_yesClickFunc != null) _yesClickFunc();
            uiAnim.Play("YesClickButton");
        });
        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(() => {
            if (IsClicked) return;
            IsClicked = true;
            SoundManager.I.OnPlay(SoundEnum.SE_CLOSE_BUTTON);
            if (_noClickFunc != null) _noClickFunc();
            uiAnim.Play("NoClickButton");
        });
        // アニメーション
        switch (dialogType)
        {
            case DialogEnum.SUBMIT: // 了承ダイアログ
                uiAnim.Play("InSubmitDialog"); break;
            case DialogEnum.SELECT: // 選択ダイアログ
                uiAnim.Play("InSelectDialog"); break;
        }
    }

    // アニメーションイベント
    public void AnimDialogOutCmpEvent()
    {
        // Public so the animation event can reach it; runs the after-out callback stored by the
        // last OnInit, if any.
        if (_afterDialogOutFunc != null) _afterDialogOutFunc();
    }
}
