/*
 * Enlarges a city node as it nears world x = 0 and lets its button be clicked only near that
 * centre. Start measures half the visible width of the main orthographic camera, and Update sets
 * scale and interactable from it every frame.
 */
using Brimelin.Base;
using Brimelin.Manager.Sound;
using UnityEngine;
using UnityEngine.UI;

public class SelectCityNodeUI : MonoBehaviour
{
    //=========================================
    // Private Field
    //=========================================

    private float screenHalfWidth = 0.0f;
    //画面中央の何%から開放するか[0~1]
    private float activeDiff = 0.0f;

    //=========================================
    // Build-in Function
    //=========================================

    //==============================
    // UI Setting
    //==============================
    private Button selectButton;

    private void Start()
    {
        screenHalfWidth = Camera.main.orthographicSize * Camera.main.aspect;
        // A node is clickable within a third of that half-width from the centre.
        activeDiff = screenHalfWidth / 3;
        selectButton = GetComponent<Button>();
    }

    /// <summary>
    /// UI操作
    /// </summary>
    private void Update()
    {
        //現在位置の絶対値
        float nowPosNumAbs = Mathf.Abs(transform.position.x);
        //画面外なら何もしない
        if (nowPosNumAbs > Screen.width)
        {
            return;
        }

        //画面中央から一定範囲なら
        selectButton.interactable = nowPosNumAbs <= activeDiff ? true : false;

        //中央から一定の範囲内の場合
        if (nowPosNumAbs < screenHalfWidth)
        {
            // Scale grows linearly up to 1.35 at the centre; e.g. half-width 6 and x = 3 give 1 +
            // 0.5 × 0.35 = 1.175.
            transform.localScale = Vector3.one + Vector3.one * (1 - (nowPosNumAbs / screenHalfWidth)) * 0.35f;
        }
        //それ以外の範囲
        else
        {
            transform.localScale = Vector3.one;
        }
    }
}
