/*
 * Scrolls a RawImage's texture by shifting its uvRect every frame. Scrolling stays off while the
 * direction is STOP, which is the starting value, so OnSetRepeateType must pick another direction
 * first; Awake fetches the RawImage that Update then reads.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 背景の模様をくり返しスクロールさせるUI
/// </summary>
public class BackgroundRepeatUI : MonoBehaviour
{
    private RawImage rawImage;

    //模様の動く向き
    private RepeatEnum repeatType = RepeatEnum.STOP;

    //背景スクロール速度
    private float bkgSpeed = 0.1f;

    //スクロールの向き
    public enum RepeatEnum
    {
        STOP,
        UP_RIGHT,
    }

    private void Awake()
    {
        rawImage = GetComponent<RawImage>();
    }

    private void Update()
    {
        if (repeatType == RepeatEnum.STOP)
        {
            return;
        }

        //模様を右上へ動かすときは uvRect を左下へずらす
        var tempRect = rawImage.uvRect;
        // Subtracting moves the sampled window down-left, so the pattern seems to move up-right,
        // and Mathf.Repeat wraps into [0, 1): x 0.02 with speed 0.1 and a 0.5 s frame gives -0.03,
        // which wraps to 0.97.
        float rectHori = Mathf.Repeat(tempRect.x - bkgSpeed * Time.deltaTime, 1f);
        float rectVert = Mathf.Repeat(tempRect.y - bkgSpeed * Time.deltaTime, 1f);
        rawImage.uvRect = new Rect(rectHori, rectVert, tempRect.width, tempRect.height);
    }

    /// <summary>
    /// スクロールの向きを設定
    /// </summary>
    /// <param name="repeatEnum">スクロールの向き</param>
    public void OnSetRepeateType(RepeatEnum repeatEnum)
    {
        repeatType = repeatEnum;
    }
}
