/*
 * Drives one tile of a grid puzzle on a UI canvas: its slot in the shared board lists DropVLine
 * (outer index column, inner index row from the bottom), its falling, shaking, idle dance and
 * explosion motion, and its deletion. Update runs the five per-frame handlers in a fixed order,
 * and most of them skip while isExplosion, IsFalling or IsDeleted show that another motion owns
 * the position. A tap deletes a connected group of same-key tiles through recursive OnDelete
 * calls. Only the tapped tile then compacts the board lists, and every deleted tile goes into
 * RecycleDropList for OnRecycleInit to reuse. The Anim* methods, whose summaries call them
 * animation events, restore the pose or swap in the special cross key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Brimelin;
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Sound;

/// <summary>
/// アイテム(ドロップ)を管理するクラス
/// </summary>
public class BaitoDropUI : MonoBehaviour
{
    /// <summary>
    /// アイテム(ドロップ)のRectTransformコンポーネント
    /// </summary>
    [SerializeField]
    private RectTransform rectTf;
    /// <summary>
    /// アイテム(ドロップ)のアニメーションコンポーネント
    /// </summary>
    [SerializeField]
    private Animation anim;
    /// <summary>
    /// アイテム(ドロップ)に描画するキャラクターのイメージコンポーネント
    /// </summary>
    [SerializeField]
    private Image charaImage;

    /// <summary>
    /// Board coordinates read by RectTransformPosition and the neighbour checks. VerticleLineNumber
    /// is the column: the outer index of DropVLine and the x axis. HorizontalLineNumber is the row:
    /// the inner index and the y axis, counted up from the bottom. CharaKey decides which
    /// neighbours join a deletion group, and IsDeleted stops OnDelete from handling a drop twice.
    /// </summary>
    [Header("Status")]
    /// <summary>
    /// アイテム(ドロップ)の垂直方向のラインの配置番号
    /// </summary>
    public int VerticleLineNumber;
    /// <summary>
    /// アイテム(ドロップ)の水平方向のラインの配置番号
    /// </summary>
    public int HorizontalLineNumber;
    /// <summary>
    /// アイテム(ドロップ)のキャラクターのキー
    /// </summary>
    public int CharaKey;
    /// <summary>
    /// アイテム(ドロップ)がパズル盤から削除されたか
    /// </summary>
    public bool IsDeleted;

    //ドロップ振動処理
    readonly float shakeHorizontalMax = 4f;

    //アニメーション再生処理
    readonly float constantDanceRestMaxTime = 30f;

    /// <summary>
    /// スプリットコールであるか
    /// </summary>
    private bool isExplosion;
    /// <summary>
    /// スプリットコール回転
    /// </summary>
    private float explosionRot;
    /// <summary>
    /// スプリットコールの待機時間
    /// </summary>
    private float explosionWaitTime;
    /// <summary>
    /// スプリットコールの開始位置
    /// </summary>
    private Vector2 explosionStartPos;
    /// <summary>
    /// スプリットコールの終点位置
    /// </summary>
    private Vector2 explosionEndPos;
    /// <summary>
    /// 落下運動が完了したか
    /// </summary>
    private bool isFalled;
    /// <summary>
    /// スプリットコールの待機経過時間
    /// </summary>
    private float explosionWaitSinceTime;
    /// <summary>
    /// スプリットコールの更新経過時間
    /// </summary>
    private float explosionUpdateSinceTime;
    /// <summary>
    /// スプリットコールが完了したか
    /// </summary>
    private bool isExplosioned;
    /// <summary>
    /// 振動しているか
    /// </summary>
    private bool isShaking;
    /// <summary>
    /// 右回転であるか
    /// </summary>
    private bool isShakeRight;
    /// <summary>
    /// 現在の振動描画の水平方向の値
    /// </summary>
    private float currentShakeHoriValue;
    
    /// <summary>
    /// 残り休息時間
    /// </summary>
    private float constantDanceRestTime;

    /// <summary>
    /// 更新時
    /// </summary>
    private void Update()
    {
        //落下処理を制御する
        FallingUpdate();
        //スプリットコール処理を制御する
        ExplosionUpdate();
        //画面外落下処理を制御する
        ScreenOutFallingUpdate();
        //振動を制御する
        ShakeUpdate();
        //定時処理を制御する
        ConstantDanceUpdate();
    }

    /// <summary>
    /// パズル盤におけるアイテム(ドロップ)のRectTransformコンポーネントの座標を返却する
    /// </summary>
    public Vector2 RectTransformPosition
    {
        get
        {
            // Slot position for a bottom-centre pivot (0.5, 0): x is the column's centre and y is
            // the row's bottom edge. With DropRTfSizeDelta 100, column 2 and row 3 give (2*100+50,
            // 3*100) = (250, 300).
            return Vector2.right * (VerticleLineNumber * DataManager.LatestBaitoData.DropRTfSizeDelta + (DataManager.LatestBaitoData.DropRTfSizeDelta / 2f)) 
                + Vector2.up * (HorizontalLineNumber * DataManager.LatestBaitoData.DropRTfSizeDelta);
        }
    }

    /// <summary>
    /// 左方向のアイテム(ドロップ)を削除できるか
    /// </summary>
    private bool IsDeleteEnableLeft
    {
        get
        {
            // True when the column to the left holds a same-key drop in this row. Column 0 has no
            // left neighbour, and a shorter left column fails the Count test before it is indexed.
            return VerticleLineNumber >= 1 
                && BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber - 1].Count > HorizontalLineNumber 
                && BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber - 1][HorizontalLineNumber].CharaKey == CharaKey;
        }
    }
    /// <summary>
    /// 右方向のアイテム(ドロップ)を削除できるか
    /// </summary>
    private bool IsDeleteEnableRight
    {
        get
        {
            // Mirror of the left check: the last column has no right neighbour, and the right
            // column must reach this row and hold the same key.
            return VerticleLineNumber < BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine.Count - 1 
                && BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber + 1].Count > HorizontalLineNumber
                && BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber + 1][HorizontalLineNumber].CharaKey == CharaKey;
        }
    }
    /// <summary>
    /// 上方向のアイテム(ドロップ)を削除できるか
    /// </summary>
    private bool IsDeleteEnableUp
    {
        get
        {
            // The upward neighbour is the next index in this column, so the row must be below the
            // board height VerticalDropCount and the column must already contain row + 1.
            return HorizontalLineNumber < DataManager.LatestBaitoData.VerticalDropCount - 1 
                && BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber].Count > HorizontalLineNumber + 1
                && BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber][HorizontalLineNumber + 1].CharaKey == CharaKey;
        }
    }
    /// <summary>
    /// 下方向のアイテム(ドロップ)を削除できるか
    /// </summary>
    private bool IsDeleteEnableDown
    {
        get
        {
            // The downward neighbour is the previous index in this column, so row 0 never matches.
            return HorizontalLineNumber > 0 
                && BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber].Count > HorizontalLineNumber - 1
                && BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber][HorizontalLineNumber - 1].CharaKey == CharaKey;
        }
    }

    /// <summary>
    /// タップ可能か
    /// </summary>
    public bool IsTapEnabled
    {
        get
        {
            // A drop is tappable only when at least one of its four orthogonal neighbours shares
            // its key, so a lone drop cannot start a deletion.
            if (IsDeleted)
                return false;
            else
                return IsDeleteEnableLeft || IsDeleteEnableRight || IsDeleteEnableUp || IsDeleteEnableDown;
        }
    }

    /// <summary>
    /// 落下運動しているか
    /// </summary>
    public bool IsFalling { get; set; }
    /// <summary>
    /// 画面外落下運動しているか
    /// </summary>
    public bool IsScreenOutFalling { get; set; }

    /// <summary>
    /// アイテム(ドロップ)オブジェクトの初期化処理
    /// </summary>
    /// <param name="charaKey">アイテム(ドロップ)のキャラクターのキー</param>
    public void OnInit(int charaKey)
    {
        // Works on the Image of this object rather than on charaImage, and parks the drop 1750
        // units above its slot. IsFalling stays false here, so FallingUpdate moves it only after
        // IsFalling is set.
        var image = GetComponent<Image>();

        CharaKey = charaKey;
        image.sprite = DataManager.CharaDic[charaKey.ToString()].singleSprite;
        rectTf.anchoredPosition = RectTransformPosition + Vector2.up * 1750f; //画面上部から開始させる
        rectTf.sizeDelta = Vector2.one * DataManager.LatestBaitoData.DropRTfSizeDelta;
        // Pivot (0.5, 0) is the bottom-centre point that RectTransformPosition is computed for;
        // every pose reset restores it.
        rectTf.pivot = Vector2.right * 0.5f;
        rectTf.tag = "Drop";

        IsDeleted = false;
        IsFalling = false;
        image.enabled = true;
        image.raycastTarget = true;

        //ドロップ振動処理を初期化する
        isShakeRight = UnityEngine.Random.Range(0, 2) == 1;
        // Random start direction (Random.Range(0, 2) yields 0 or 1) and a random phase inside
        // ±shakeHorizontalMax, so neighbouring drops do not shake in step.
        currentShakeHoriValue = UnityEngine.Random.Range(-shakeHorizontalMax, shakeHorizontalMax);
        //アニメーション再生処理を初期化する
        anim["DropAngry"].layer = 0;
        // Each clip gets its own layer. Animation.Play by default stops only clips on the same
        // layer, so the methods below call anim.Stop() before every Play.
        anim["DropBounce"].layer = 1;
        anim["DropDance"].layer = 2;
        // Random first countdown in [0, 30] seconds so drops do not all dance at once.
        constantDanceRestTime = UnityEngine.Random.Range(0f, constantDanceRestMaxTime);
    }
    /// <summary>
    /// アイテム(ドロップ)オブジェクトのリサイクル処理を兼ねた初期化処理
    /// </summary>
    /// <param name="charaKey">アイテム(ドロップ)のキャラクターのキー</param>
    public void OnRecycleInit(int charaKey, int verticleLineNumber, int horizontalLineNumber, Vector2 respawnPos)
    {
        // Reuses a drop from RecycleDropList for a new slot. The special cross key gets the shared
        // cross sprite and tag; any other key gets its character sprite from CharaDic.
        CharaKey = charaKey;
        if (CharaKey == Config.SPECIAL_CROSS_CHARA_KEY) {
            charaImage.sprite = BaitoSceneMaker.I.baitoCanvas.dropMakerUI.specialCrossDropSprite;
            gameObject.tag = "SpecialCrossDrop";
        } else {
            charaImage.sprite = DataManager.CharaDic[charaKey.ToString()].singleSprite;
            gameObject.tag = "Drop";
        }

        // The board coordinates must be set before falling starts, because FallingUpdate reads its
        // target from RectTransformPosition. IsFalling = true then lets the drop fall from
        // respawnPos into that slot.
        VerticleLineNumber = verticleLineNumber;
        HorizontalLineNumber = horizontalLineNumber;
        rectTf.anchoredPosition = respawnPos;
        rectTf.pivot = Vector2.right * 0.5f;

        IsDeleted = false;
        IsFalling = true;
        charaImage.enabled = true;
        charaImage.raycastTarget = true;
    }

    /// <summary>
    /// アイテム(ドロップ)オブジェクトの削除処理
    /// </summary>
    /// <param name="tapVerticleLineNumber">削除の起点とするタップしたアイテム(ドロップ)の垂直方向のラインの配置番号</param>
    /// <param name="tapHorizontalLineNumber">削除の起点とするタップしたアイテム(ドロップ)の水平方向のラインの配置番号</param>
    public void OnDelete(int tapVerticleLineNumber, int tapHorizontalLineNumber)
    {
        // This guard ends the recursion. IsDeleted is set before the neighbours are visited, so a
        // drop reached again from another side of the group returns here and the group is counted
        // once.
        if (IsDeleted)
            return;

        IsDeleted = true;
        // Counts every deleted drop, including each one reached through the recursion.
        BaitoSceneMaker.I.baitoCanvas.dropMakerUI.LatestDeleteCharaDropCount++;

        // Outside the special drop event, deletion spreads depth first to each same-key neighbour.
        // The tap coordinates are passed on unchanged so every drop in the group can compare
        // itself with the origin.
        if (!BaitoSceneMaker.I.baitoCanvas.dropMakerUI.IsSpecialDropEvent) { // スペシャルドロップイベント中でない場合
            //左クロス削除処理
            if (IsDeleteEnableLeft)
                BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber - 1][HorizontalLineNumber].GetComponent<BaitoDropUI>().OnDelete(tapVerticleLineNumber, tapHorizontalLineNumber);
            //右クロス削除処理
            if (IsDeleteEnableRight)
                BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber + 1][HorizontalLineNumber].GetComponent<BaitoDropUI>().OnDelete(tapVerticleLineNumber, tapHorizontalLineNumber);
            //上クロス削除処理
            if (IsDeleteEnableUp)
                BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber][HorizontalLineNumber + 1].GetComponent<BaitoDropUI>().OnDelete(tapVerticleLineNumber, tapHorizontalLineNumber);
            //下クロス削除処理
            if (IsDeleteEnableDown)
                BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber][HorizontalLineNumber - 1].GetComponent<BaitoDropUI>().OnDelete(tapVerticleLineNumber, tapHorizontalLineNumber);
        } else {
            // During the event no deletion spreads. Instead, each drop except the special cross
            // drop adds its character's CurrentPower to LatestSpecialDropAllPower.
            if (CharaKey != Config.SPECIAL_CROSS_CHARA_KEY)
                BaitoSceneMaker.I.baitoCanvas.dropMakerUI.LatestSpecialDropAllPower += DataManager.CharaDic[CharaKey.ToString()].CurrentPower;
        }

        // パズル盤のリストからアイテム(ドロップ)を削除する(連鎖削除は配置番号がずれないよう、起点の削除でまとめて行う)
        if (BaitoSceneMaker.I.baitoCanvas.dropMakerUI.IsSpecialDropEvent)
            BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[VerticleLineNumber].Remove(this);
        else if (VerticleLineNumber == tapVerticleLineNumber && HorizontalLineNumber == tapHorizontalLineNumber)
            BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine.ForEach(line => line.RemoveAll(drop => drop.IsDeleted));

        // 表示を無くしてリサイクル用のリストに追加する
        GetComponent<Image>().raycastTarget = false;
        // The drop stops drawing and taking taps but keeps its GameObject, and RecycleDropList
        // then holds it for OnRecycleInit.
        GetComponent<Image>().enabled = false;
        BaitoSceneMaker.I.baitoCanvas.dropMakerUI.RecycleDropList.Add(this);

        // アニメーションが再生中であれば停止させる
        if (anim.isPlaying)
            anim.Stop();

        // 削除時のパーティクルを生成する
        int verticalNumDistance = Mathf.Abs(VerticleLineNumber - tapVerticleLineNumber);
        int horizontalNumDistance = Mathf.Abs(HorizontalLineNumber - tapHorizontalLineNumber);
        // Chebyshev distance from the tap on the grid: a drop at (4, 2) with the tap at (2, 3)
        // gives max(2, 1) = 2. OnInstSplitDrop turns this into a later start for the split effect,
        // so the effect ripples outward.
        int tapDistance = verticalNumDistance > horizontalNumDistance ? verticalNumDistance : horizontalNumDistance;
        BaitoSceneMaker.I.baitoCanvas.effectMakerUI.OnInstSplitDrop(CharaKey.ToString(), transform.position, tapDistance);
    }

    /// <summary>
    /// 特殊ドロップ(十字)の削除処理
    /// </summary>
    /// <param name="tapVerticleLineNumber">削除の起点とするタップしたアイテム(ドロップ)の垂直方向のラインの配置番号</param>
    /// <param name="tapHorizontalLineNumber">削除の起点とするタップしたアイテム(ドロップ)の水平方向のラインの配置番号</param>
    public void OnSpecialCrossDelete(int tapVerticleLineNumber, int tapHorizontalLineNumber)
    {
        // Clears the tapped drop's whole row and column. The row loop indexes
        // DropVLine[i][tapHorizontalLineNumber] for each of HorizontalDropCount columns, so every
        // column must reach that row.
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SPECIAL_CROSS_DROP);

        for (int i = 0; i < DataManager.LatestBaitoData.HorizontalDropCount; i++)
            BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[i][tapHorizontalLineNumber].GetComponent<BaitoDropUI>().OnDelete(tapVerticleLineNumber, tapHorizontalLineNumber);

        // The column loop takes index 0 of the tap column up to VerticalDropCount times while the
        // column is not empty. Index 0 names a new drop only after OnDelete has removed the
        // previous one from the list; a drop already marked deleted returns at OnDelete's guard.
        for (int i = 0; i < DataManager.LatestBaitoData.VerticalDropCount; i++)
            if (BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[tapVerticleLineNumber].Count > 0)
                BaitoSceneMaker.I.baitoCanvas.dropMakerUI.DropVLine[tapVerticleLineNumber][0].GetComponent<BaitoDropUI>().OnDelete(tapVerticleLineNumber, tapHorizontalLineNumber);
    }

    /// <summary>
    /// アイテム(ドロップ)の怒りアニメーション再生処理
    /// </summary>
    public void OnAngry()
    {
        // Moving the drop to the end of its parent's children makes the angry animation draw above
        // its neighbours.
        transform.SetAsLastSibling();
        if (anim.isPlaying)
            anim.Stop();
        anim.Play("DropAngry");
    }

    /// <summary>
    /// アイテム(ドロップ)のスプリットコール処理
    /// </summary>
    /// <param name="touchedDropUI">削除されたアイテム(ドロップ)のBaitoDropUIクラス</param>
    public void OnExplosion(BaitoDropUI touchedDropUI)
    {
        // One explosion per drop at a time; a call while the flight is running is ignored.
        if (isExplosion) //既にスプリットコールしていたら何もせずに返却
            return;

        // The touched drop itself just vanishes at zero scale. It gets no flight, and isExplosion
        // stays false.
        if (this == touchedDropUI) { //削除されたアイテム(ドロップ)と同じであれば
            transform.localScale = Vector3.zero;
            return;
        }

        isExplosioned = false;
        explosionWaitSinceTime = 0f;
        explosionUpdateSinceTime = 0f;
        // The flight runs from the current position, straight away from the touched drop's slot,
        // to a point 0.75 of CANVAS_RERATIVE_HEIGHT beyond that slot, so drops scatter outward in
        // every direction.
        explosionStartPos = rectTf.anchoredPosition;
        Vector2 dir = (rectTf.anchoredPosition - touchedDropUI.RectTransformPosition).normalized;
        explosionEndPos = touchedDropUI.RectTransformPosition + dir * (Config.CANVAS_RERATIVE_HEIGHT * 0.75f);
        int verticalNumDistance = Mathf.Abs(VerticleLineNumber - touchedDropUI.VerticleLineNumber);
        int horizontalNumDistance = Mathf.Abs(HorizontalLineNumber - touchedDropUI.HorizontalLineNumber);
        // Delay of 0.2 s per grid step (Chebyshev distance). A drop three columns and one row away
        // waits max(3, 1) * 0.2 = 0.6 s, so the burst spreads in rings.
        explosionWaitTime = (verticalNumDistance > horizontalNumDistance ? verticalNumDistance : horizontalNumDistance) * 0.2f;
        // While isExplosion is set, FallingUpdate, ShakeUpdate, the idle dance and
        // OnReplaceToSpecialCrossDrop all stand aside until ExplosionUpdate finishes the flight.
        isExplosion = true;
    }

    /// <summary>
    /// 特殊ドロップへの変更処理
    /// </summary>
    public bool OnReplaceToSpecialCrossDrop()
    {
        // Returns false for drops that are flying away or already deleted. On success only the
        // DropReplace clip starts; the key, sprite and tag are switched by
        // ReplaceToSpecialCrossDrop through AnimReplaceDropEvent, so CharaKey is unchanged when
        // this returns.
        if (isExplosion) //スプリットコール中であるか
            return false;
        if (IsDeleted) //削除されているか
            return false;

        if (anim.isPlaying)
            anim.Stop();

        anim.Play("DropReplace");

        return true;
    }

    /// <summary>
    /// 落下運動制御処理
    /// </summary>
    private void FallingUpdate()
    {
        // Moves a falling drop down toward its slot at DropFallingSpeed units per second. Falling
        // pauses while isExplosion is set because the flight owns the position.
        if (IsFalling && !isExplosion) {
            // 怒りアニメーションか判定する
            if (anim.IsPlaying("DropAngry")) { // 怒りアニメーションであれば
                // An interrupted angry animation may leave the drop offset, rotated or scaled, so
                // the pose is reset before the fall continues.
                anim.Stop();
                InitPosRotSize(); //位置と回転を初期化する
            }

            // The drop steps down only while a full frame's step still stays above the slot;
            // otherwise it snaps to the slot. With speed 1000 and a 0.016 s frame (step 16), a
            // drop at y 320 over a slot at 300 moves to 304. On the next frame 304 - 16 = 288 is
            // below 300, so it snaps to 300.
            if (RectTransformPosition.y < rectTf.anchoredPosition.y && RectTransformPosition.y < rectTf.anchoredPosition.y - DataManager.LatestBaitoData.DropFallingSpeed * Time.deltaTime) { // 停止終了地点でなければ
                isFalled = true;
                rectTf.anchoredPosition -= Vector2.up * DataManager.LatestBaitoData.DropFallingSpeed * Time.deltaTime;
            } else { // 停止終了地点であれば
                IsFalling = false;
                rectTf.anchoredPosition = new Vector2(rectTf.anchoredPosition.x, RectTransformPosition.y);

                // isFalled records that at least one step was taken. The bounce therefore plays
                // only for a drop that really fell, not for one already in place when IsFalling
                // was set.
                if (isFalled) { // 停止終了時
                    isFalled = false;
                    if (anim.isPlaying)
                        anim.Stop();
                    anim.Play("DropBounce");
                }
            }
        }
    }
    /// <summary>
    /// 画面外落下運動制御処理
    /// </summary>
    private void ScreenOutFallingUpdate()
    {
        if (IsScreenOutFalling) {
            // Per-column speed factor for falling off screen: even columns get 2, odd columns 1,
            // and any multiple of 3 overrides with 1.5. Columns 0..5 get 1.5, 1, 2, 1.5, 2, 1, so
            // the board breaks up unevenly.
            float fallingSpeedRate = VerticleLineNumber % 2 == 0 ? 2f : 1f;
            fallingSpeedRate = VerticleLineNumber % 3 == 0 ? 1.5f : fallingSpeedRate;
            rectTf.anchoredPosition -= Vector2.up * DataManager.LatestBaitoData.DropFallingSpeed * Time.deltaTime * fallingSpeedRate; //落下運動を制御する
            if (rectTf.anchoredPosition.y < Config.CANVAS_FIT_HEIGHT - Config.CANVAS_RERATIVE_HEIGHT - DataManager.LatestBaitoData.DropRTfSizeDelta) //再スポーン処理の開始座標よりも下に移動したか
                IsScreenOutFalling = false;
        }
    }
    /// <summary>
    /// スプリットコール制御
    /// </summary>
    private void ExplosionUpdate()
    {
        if (isExplosion) {
            // The drop waits explosionWaitTime seconds first, so nearer drops start earlier.
            explosionWaitSinceTime += Time.deltaTime;
            if (explosionWaitSinceTime < explosionWaitTime)
                return;

            // isExplosioned makes the explosion sound play once, on the first frame after the
            // wait.
            if (!isExplosioned) {
                isExplosioned = true;
                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_DROP_EXPLOSION);
            }

            // Normalised progress: dividing by 0.5 makes t reach 1 after half a second, and the
            // clamp holds it at 1 so the branch below runs once.
            explosionUpdateSinceTime += Time.deltaTime / 0.5f; //0.5秒かけて移動させる       
            explosionUpdateSinceTime = explosionUpdateSinceTime > 1f ? 1f : explosionUpdateSinceTime;
            // At t = 1 the drop ends hidden, at zero scale and not tappable. Clearing isExplosion
            // lets the other handlers act on it again.
            if (explosionUpdateSinceTime >= 1f) {
                rectTf.localScale = Vector3.zero;
                charaImage.enabled = false;
                charaImage.raycastTarget = false;
                isExplosion = false;
                return;
            }
            // Scale and position come from the curves on effectMakerUI evaluated at t. The move
            // curve's value is the Lerp factor between start and end, and Vector2.Lerp clamps it
            // to [0, 1].
            float scaleValue = BaitoSceneMaker.I.baitoCanvas.effectMakerUI.splitDropScaleCurve.Evaluate(explosionUpdateSinceTime);
            rectTf.localScale = Vector3.one * scaleValue;
            float moveValue = BaitoSceneMaker.I.baitoCanvas.effectMakerUI.splitDropMoveCurve.Evaluate(explosionUpdateSinceTime);
            rectTf.anchoredPosition = Vector2.Lerp(explosionStartPos, explosionEndPos, moveValue);
        }
    }
    /// <summary>
    /// 振動制御
    /// </summary>
    private void ShakeUpdate()
    {
        // Only a settled drop still on the board shakes, and only during GAMING. It shakes while
        // the lane character's x is at or below hazardousLaneArea.
        if (!IsDeleted && !IsFalling && !IsScreenOutFalling && !isExplosion && BaitoSceneMaker.I.CurrentGameStatus == BaitoSceneMaker.GameStatusEnum.GAMING) {
            if (BaitoSceneMaker.I.baitoCanvas.laneUI.CharaRTfPosX <= BaitoSceneMaker.I.baitoCanvas.laneUI.hazardousLaneArea) { // キャラクターが危険ラインにいるか
                isShaking = true;
                // The drop moves sideways at 300 units per second and flips direction once the
                // accumulated offset passes ±shakeHorizontalMax. At 60 fps each step is about 5
                // units, so the offset can pass 4 before turning.
                float horivalue = isShakeRight ? Time.deltaTime * 300f : Time.deltaTime * -300f;
                currentShakeHoriValue += horivalue;
                rectTf.anchoredPosition += Vector2.right * horivalue;
                if (isShakeRight && currentShakeHoriValue >= shakeHorizontalMax) {
                    isShakeRight = false;
                    return;
                } else if (!isShakeRight && currentShakeHoriValue <= -shakeHorizontalMax) {
                    isShakeRight = true;
                    return;
                }
            } else {
                // Out of danger, the drop snaps back to its slot every frame, which clears any
                // shake offset. isShaking = false lets the idle dance run again.
                isShaking = false;
                rectTf.anchoredPosition = RectTransformPosition;
            }
        }
    }
    /// <summary>
    /// アニメーション再生制御
    /// </summary>
    private void ConstantDanceUpdate()
    {
        // The countdown runs only during GAMING. When it runs out, the dance plays only for a
        // settled, tappable, non-shaking drop; otherwise that turn is skipped. Either way the
        // timer restarts at a random value in [0, 30] s.
        if (BaitoSceneMaker.I.CurrentGameStatus == BaitoSceneMaker.GameStatusEnum.GAMING) {
            constantDanceRestTime -= Time.deltaTime; //残り休息時間を減らす
            if (constantDanceRestTime <= 0f) {
                if (!IsDeleted && !IsFalling && !IsScreenOutFalling && !isExplosion && IsTapEnabled && !isShaking)
                    anim.Play("DropDance"); //ダンスアニメーションを再生
                constantDanceRestTime = Random.Range(0f, constantDanceRestMaxTime); //リセットする
            }
        }
    }

    /// <summary>
    /// アイテム(ドロップ)の部分的な初期化処理
    /// </summary>
    private void InitPosRotSize()
    {
        // Restores everything the animations change: the bottom-centre pivot, the size, the slot
        // position, zero rotation and unit scale. FallingUpdate and the angry and dance handlers
        // call it.
        rectTf.pivot = Vector2.right * 0.5f;
        rectTf.sizeDelta = Vector2.one * DataManager.LatestBaitoData.DropRTfSizeDelta;
        rectTf.anchoredPosition = RectTransformPosition;
        rectTf.localEulerAngles = Vector3.zero;
        rectTf.localScale = Vector3.one;
    }

    /// <summary>
    /// 特殊ドロップ(十字)への変更処理
    /// </summary>
    private void ReplaceToSpecialCrossDrop()
    {
        // Turns this drop into the special cross drop in place, using the same key, shared sprite
        // and tag that OnRecycleInit gives cross drops.
        CharaKey = Config.SPECIAL_CROSS_CHARA_KEY;
        charaImage.sprite = BaitoSceneMaker.I.baitoCanvas.dropMakerUI.specialCrossDropSprite;
        gameObject.tag = "SpecialCrossDrop";
    }

    /// <summary>
    /// 怒りアニメーション完了時評価イベント
    /// </summary>
    private void AnimAngryCmp()
    {
        InitPosRotSize();
    }
    /// <summary>
    /// 大きさ変動アニメーション完了時評価イベント
    /// </summary>
    private void AnimBounceCmp()
    {
        // Resets only when the pivot's y has been left above 0, the bottom edge that
        // InitPosRotSize and the init methods set.
        if (rectTf.pivot.y > 0f)
            InitPosRotSize();
    }
    /// <summary>
    /// ダンスアニメーション完了時評価イベント
    /// </summary>
    private void AnimDanceCmpEvent()
    {
        InitPosRotSize();
    }
    /// <summary>
    /// 特殊ドロップ(十字)へ置き換えイベント
    /// </summary>
    private void AnimReplaceDropEvent()
    {
        ReplaceToSpecialCrossDrop();
    }
}
