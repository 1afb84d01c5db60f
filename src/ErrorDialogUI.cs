/*
 * Shows an error dialog that fades in; after an OK press fades it out, it runs a one-shot callback
 * and destroys itself. Awake makes every child image and text transparent and hides and disables
 * the OK button, leaving the fade-in clip to reveal them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorDialogUI : MonoBehaviour
{
    public delegate void AfterFadeOutFunc(); // ダイアログのフェードアウト後に自オブジェクトにアタッチされているスクリプトで実行
    [SerializeField] private Animation anim;

    [Header("UI")]
    [SerializeField] private Text TitleText;
    [SerializeField] private Text DescriptionText;
    [SerializeField] private Text OkButtonText;
    [SerializeField] private Button OkButton;
    private AfterFadeOutFunc _afterFadeOutFunc;

    private void Awake()
    {
        foreach (var image in GetComponentsInChildren<Image>())
        {
            // Subtracting alpha times black zeroes only the alpha and keeps each colour's RGB.
            image.color -= image.color.a * Color.black;
        }
        TitleText.color -= TitleText.color.a * Color.black;
        DescriptionText.color -= DescriptionText.color.a * Color.black;
        OkButtonText.color -= OkButtonText.color.a * Color.black;

        OkButton.interactable = false;
        OkButton.transform.localScale = Vector3.zero;
    }

    public void OnInit(string title, string description, string buttonLabel, AfterFadeOutFunc afterFadeOutFunction)
    {
        TitleText.text = title;
        DescriptionText.text = description;
        OkButtonText.text = buttonLabel;
        // 退場アニメ後の処理
        _afterFadeOutFunc = afterFadeOutFunction;
        anim.Play("DialogFadeIn");
    }

    // アニメーションイベント
    private void AnimDialogFadeOutCmp()
    {
        if (_afterFadeOutFunc != null)
        {
            // Cleared after running so it fires at most once before the object is destroyed.
            _afterFadeOutFunc();
            _afterFadeOutFunc = null;
        }
        Destroy(gameObject);
    }


    // ＯＫボタン押下
    public void OnClick()
    {
        // Only starts the fade; the callback and destruction wait for the fade-out clip's end
        // event.
        anim.Play("DialogFadeOut");
    }
}
