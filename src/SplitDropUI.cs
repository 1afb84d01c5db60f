/*
 * Moves a single character drop from its spawn point onto the running characters' lane, then adds
 * one running character. The BAITO scene's maker sets it up with the OnInit coroutine, which shows
 * the sprite, waits, then enables movement and plays the split sound and effect. From then on,
 * Update drives MoveUpdate only while the game status is GAMING or GAMING_FEVER, advancing a 0–1
 * progress value over moveCmpTime seconds through two animation curves. When progress reaches 1,
 * HitRunChara adds the character and hides the drop. IsSpliting is true from OnInit until OnHide.
 */
using System.Collections;
using Brimelin;
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Sound;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スプリットドロップ
/// </summary>
public class SplitDropUI : MonoBehaviour
{
    /// <summary>
    /// RectTransform
    /// </summary>
    [SerializeField]
    RectTransform rectTf;

    /// <summary>
    /// キャラクターImage
    /// </summary>
    [SerializeField]
    Image charaImage;

    /// <summary>
    /// 落下が移動完了するまでの時間
    /// </summary>
    readonly float moveCmpTime = 0.4f;

    /// <summary>
    /// スプリット中かどうか
    /// </summary>
    [HideInInspector]
    public bool IsSpliting;

    /// <summary>
    /// 移動可能かどうか
    /// </summary>
    bool isMoveEnabled = false;

    /// <summary>
    /// 起点ワールド座標
    /// </summary>
    Vector2 startWorldPos;

    /// <summary>
    /// 移動更新用のdeltaTimeとの比較で進める値
    /// </summary>
    float moveUpdateDeltaTime = 0;

    /// <summary>
    /// Movement pauses, without losing progress, whenever the status is not one of the two gaming
    /// states.
    /// </summary>
    void Update()
    {
        if (isMoveEnabled
            && (BaitoSceneMaker.I.CurrentGameStatus == BaitoSceneMaker.GameStatusEnum.GAMING
            || BaitoSceneMaker.I.CurrentGameStatus == BaitoSceneMaker.GameStatusEnum.GAMING_FEVER))
        {
            MoveUpdate();
        }
    }

    /// <summary>
    /// 移動更新
    /// </summary>
    void MoveUpdate()
    {
        // Progress is normalised by the 0.4 s duration. For example, at 0.016 s per frame it gains
        // 0.04 per frame and passes 1 after about 25 frames.
        moveUpdateDeltaTime += Time.deltaTime / moveCmpTime;
        if (moveUpdateDeltaTime > 1)
        {
            // On the frame progress passes 1, it is clamped and movement stops, so this block and
            // HitRunChara run once per OnInit.
            moveUpdateDeltaTime = 1;

            //移動終了更新
            isMoveEnabled = false;

            //座標を左に少し動かす
            var rectTf = GetComponent<RectTransform>();
            // Shifts the drop left by a random amount between 1.5 drop sizes and zero; the
            // particle effect is spawned at the shifted position.
            rectTf.anchoredPosition += Vector2.right * Random.Range(
                -DataManager.LatestBaitoData.DropRTfSizeDelta * 1.5f,
                0
            );

            //パーティクル演出
            BaitoSceneMaker.I.baitoCanvas.effectMakerUI.baitoPSCtrl.
                OnInstForwardEffect(rectTf.transform.position);

            //当たり処理実行
            HitRunChara();
        }

        //アニメーションカーブから進捗度更新
        var progress = BaitoSceneMaker.I.baitoCanvas.effectMakerUI.splitDropMoveCurve.Evaluate(
            moveUpdateDeltaTime
        );
        // The position curve and the scale curve are both sampled at the same normalised time.
        var scale = BaitoSceneMaker.I.baitoCanvas.effectMakerUI.splitDropScaleCurve.Evaluate(
            moveUpdateDeltaTime
        );

        //座標更新
        transform.position = Vector3.Lerp(
            startWorldPos,
            BaitoSceneMaker.I.baitoCanvas.laneUI.
                runCharaParentRTf.transform.position,
            progress
        );
        // Interpolates from the spawn point to the lane's run-character parent, using the curve
        // value as t; Vector3.Lerp clamps t to 0–1.
        transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// スプリットドロップ初期化
    /// </summary>
    /// <param name="charaKey"></param>
    /// <param name="respawnWorldPos"></param>
    public IEnumerator OnInit(
        string charaKey,
        Vector3 respawnWorldPos,
        float waitTime
    )
    {
        // Resets all move state, so a reused drop starts again from progress 0.
        IsSpliting = true;
        isMoveEnabled = false;
        moveUpdateDeltaTime = 0;

        //位置初期化
        transform.position = respawnWorldPos;
        // startWorldPos is a Vector2, so the spawn z value is dropped, and movement later runs at
        // z 0.
        startWorldPos = respawnWorldPos;

        //サイズを元に戻す
        rectTf.localScale = Vector3.one;
        // Restores full scale and sets a square size taken from LatestBaitoData's drop size.
        rectTf.sizeDelta = Vector2.one * DataManager.LatestBaitoData.DropRTfSizeDelta;

        //アンカーを下部に変更、+親の左側寄りにのみ移動
        rectTf.pivot = Vector2.right * 0.5f;

        //特殊クロスドロップの場合は別の画像セット
        if (charaKey == Config.SPECIAL_CROSS_CHARA_KEY.ToString())
        {
            // The special cross key is compared as a string; any other key is looked up in
            // DataManager.CharaDic.
            charaImage.sprite = BaitoSceneMaker.I.baitoCanvas.
                dropMakerUI.specialCrossDropSprite;
        }
        else
        {
            charaImage.sprite = DataManager.CharaDic[charaKey].singleSprite;
        }
        charaImage.enabled = true;

        // The drop sits visible and still at its spawn point for waitTime seconds before it may
        // move.
        yield return new WaitForSeconds(waitTime);
        isMoveEnabled = true;

        if (BaitoSceneMaker.GameStatusEnum.GAMING_FEVER == BaitoSceneMaker.I.CurrentGameStatus)
        {
            // Fever mode uses a separate split sound. Otherwise, the normal sound's third argument
            // rises with FeverFixFillAmount.
            SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_DROP_SPLIT2);
        }
        else
        {
            SoundManager.I.OnPlay(
            SoundManager.SoundEnum.SE_DROP_SPLIT,
            1f,
            1 + BaitoSceneMaker.I.baitoCanvas.feverUI.FeverFixFillAmount
        );
        }

        var rectTF = GetComponent<RectTransform>();
        // Raises the drop by half its size before spawning the split effect there. Movement still
        // starts from the saved startWorldPos.
        rectTF.anchoredPosition += Vector2.up * (DataManager.LatestBaitoData.DropRTfSizeDelta / 2);
        BaitoSceneMaker.I.baitoCanvas.effectMakerUI.baitoPSCtrl.
            OnInstSplitEffect(rectTF.transform.position);
    }

    /// <summary>
    /// 非表示
    /// </summary>
    public void OnHide()
    {
        IsSpliting = false;
        // Only the image is turned off; the GameObject stays active.
        charaImage.enabled = false;
    }

    /// <summary>
    /// 走るキャラクターに当たった時の処理
    /// </summary>
    void HitRunChara()
    {
        // Adds one forward run character before hiding the drop.
        BaitoSceneMaker.I.baitoCanvas.laneUI.OnAddFowardRunCharaByOneDrop();
        OnHide();
    }
}
