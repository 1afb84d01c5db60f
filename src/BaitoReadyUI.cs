/*
 * Runs the countdown before play. OnInitUI clears the text, makes the background fully transparent
 * and starts the ReadyStart clip and countdown music. Animation events then show 3, 2, 1 and a
 * start word. The last event switches the scene to play and destroys this object.
 */
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Sound;
using UnityEngine;
using UnityEngine.UI;

public class BaitoReadyUI : MonoBehaviour
{
    // 準備状態の背景UI
    [SerializeField] private Image BackgroundImage;
    [SerializeField] private Text CountText;
    private Animation uiAnim;

    public void OnInitUI()
    {
        if (uiAnim == null) uiAnim = GetComponent<Animation>();
        CountText.text = "";
        // Subtracting black scaled by the current alpha zeroes only the alpha: (1,1,1,0.8) minus
        // (0,0,0,0.8) gives (1,1,1,0).
        BackgroundImage.color -= Color.black * BackgroundImage.color.a;
        uiAnim.Play("ReadyStart");
        SoundManager.I.OnPlay(SoundManager.SoundEnum.BGM_COUNT_DOWN, 0.1f);
    }

    // カウントテキストの表示(3,2,1,開始)
    private void AnimCountText3()
    {
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_COUNT_DOWN);
        CountText.text = "3";
    }
    private void AnimCountText2() { CountText.text = "2"; }
    private void AnimCountText1() { CountText.text = "1"; }
    private void AnimCountTextStart()
    {
        // The word depends on the status the countdown runs in: resume and revival each get their
        // own word, and any other status gets the default start word.
        var gameStateType = BaitoSceneMaker.I.CurrentGameStatus;
        {
            switch (gameStateType)
            {
                case BaitoSceneMaker.GameStatusEnum.RETURN_GAMING: // 再開アニメ
                    CountText.text = "再開"; break;
                case BaitoSceneMaker.GameStatusEnum.REVIVAL_GAMING: // 復活アニメ
                    CountText.text = "復活"; break;
                default:
                    // デフォルトはスタート
                    CountText.text = "開始"; break;
            }
        }
    }

    // 準備強調演出の終了
    private void AnimCountUpCmp()
    {
        BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.GAMING);
        // The object is gone after one countdown, so each countdown needs a new instance.
        Destroy(gameObject);
    }
}
