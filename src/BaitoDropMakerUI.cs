/*
 * Runs the Baito puzzle board. OnInitUI fills a grid of drops built from one base node, and
 * DropVLine holds them as [column][row] with row 0 at the bottom. OnPointerDown sorts each tap
 * into a chain deletion, a cross deletion or a miss. After each deletion RefillDropVLine compacts
 * every column and tops it up from RecycleDropList, and AddCombo tracks taps made inside the combo
 * window. Update runs the combo timer, resets the fever replacement count, and once the scene
 * reaches SUCCESS_ANIMATION starts a single explosion of all drops that ends by switching to
 * RESULT_SUCCESS.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Brimelin;
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Sound;

/// <summary>
/// パズル盤(アイテム(ドロップ)の生成・タップ判定・補充)を管理するクラス
/// </summary>
public class BaitoDropMakerUI : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// The base node itself becomes the drop at column 0, row 0, and every other drop is cloned
    /// from it under the same parent, so it must carry a BaitoDropUI.
    /// </summary>
    [Header("Drop")]
    /// <summary>
    /// アイテム(ドロップ)のベースとなるゲームオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject dropBaseNodeObj;
    /// <summary>
    /// 特殊ドロップ(十字)のスプライト
    /// </summary>
    public Sprite specialCrossDropSprite;

    /// <summary>
    /// パズル盤の垂直方向のライン(列)ごとのアイテム(ドロップ)のList(各列は下から順)
    /// </summary>
    [HideInInspector]
    public List<List<BaitoDropUI>> DropVLine;
    /// <summary>
    /// 削除されたアイテム(ドロップ)のリサイクル用List
    /// </summary>
    [HideInInspector]
    public List<BaitoDropUI> RecycleDropList;
    /// <summary>
    /// 直近のタップで削除されたアイテム(ドロップ)の数
    /// </summary>
    [HideInInspector]
    public int LatestDeleteCharaDropCount;
    /// <summary>
    /// 特殊ドロップ(十字)の削除中であるか
    /// </summary>
    [HideInInspector]
    public bool IsSpecialDropEvent;
    /// <summary>
    /// 直近の特殊ドロップ(十字)で削除されたアイテム(ドロップ)の力の合計
    /// </summary>
    [HideInInspector]
    public int LatestSpecialDropAllPower;

    /// <summary>
    /// 編成中のキャラクターのキー
    /// </summary>
    private int[] teamCharaKeyList;
    /// <summary>
    /// 現在のコンボ数
    /// </summary>
    private int comboCount;
    /// <summary>
    /// コンボが途切れるまでの残り時間
    /// </summary>
    private float comboRestTime;
    /// <summary>
    /// 今回のフィーバーで特殊ドロップ(十字)へ置き換えた数
    /// </summary>
    private int feverReplaceCount;
    /// <summary>
    /// 最後にタップされた位置のアイテム(ドロップ)(クリア時のスプリットコールの起点)
    /// </summary>
    private BaitoDropUI lastTouchedDrop;
    /// <summary>
    /// クリア時のスプリットコールを開始したか
    /// </summary>
    private bool isSuccessExplosion;

    /// <summary>
    /// 更新時
    /// </summary>
    private void Update()
    {
        // Update runs in every status, but the combo timer only counts down while playing, so time
        // spent in other states does not run out a combo.
        var status = BaitoSceneMaker.I.CurrentGameStatus;

        // コンボ判定の残り時間を減らす(ゲーム中・フィーバー中のみ)
        if (comboRestTime > 0f && (status == BaitoSceneMaker.GameStatusEnum.GAMING || status == BaitoSceneMaker.GameStatusEnum.GAMING_FEVER))
            comboRestTime -= Time.deltaTime;

        // フィーバー中でなければ特殊ドロップ(十字)への置換え数をリセットする
        if (status != BaitoSceneMaker.GameStatusEnum.GAMING_FEVER)
            feverReplaceCount = 0;

        // クリア演出であればパズル盤をスプリットコールさせる
        if (status == BaitoSceneMaker.GameStatusEnum.SUCCESS_ANIMATION && !isSuccessExplosion) {
            // Set before the coroutine starts so later frames in SUCCESS_ANIMATION skip this
            // branch; only OnInitUI clears it again.
            isSuccessExplosion = true;
            StartCoroutine(ExplosionAllDrop());
        }
    }

    /// <summary>
    /// 初期化処理(パズル盤をアイテム(ドロップ)で埋める)
    /// </summary>
    /// <returns>処理</returns>
    public IEnumerator OnInitUI()
    {
        // Every piece of board state is reset here, so OnInitUI can start a new round.
        // teamCharaKeyList must hold at least one key, since GetRandomCharaKey indexes into it.
        teamCharaKeyList = DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.TEAM_CHARA_KEY_LIST);
        DropVLine = new List<List<BaitoDropUI>>();
        RecycleDropList = new List<BaitoDropUI>();
        LatestDeleteCharaDropCount = 0;
        IsSpecialDropEvent = false;
        LatestSpecialDropAllPower = 0;
        comboCount = 0;
        comboRestTime = 0f;
        feverReplaceCount = 0;
        lastTouchedDrop = null;
        isSuccessExplosion = false;

        // Builds HorizontalDropCount columns of VerticalDropCount drops each. With 6 and 8, for
        // example, that is 48 drops: the base node plus 47 clones.
        for (int v = 0; v < DataManager.LatestBaitoData.HorizontalDropCount; v++) {
            var line = new List<BaitoDropUI>();
            for (int h = 0; h < DataManager.LatestBaitoData.VerticalDropCount; h++) {
                // 最初の1つはベースノードそのものを使う
                GameObject dropObj = (v == 0 && h == 0) ? dropBaseNodeObj : Instantiate(dropBaseNodeObj, dropBaseNodeObj.transform.parent, false);
                BaitoDropUI drop = dropObj.GetComponent<BaitoDropUI>();
                // OnInitは配置番号から位置を決めるので先に設定する
                drop.VerticleLineNumber = v;
                drop.HorizontalLineNumber = h;
                drop.OnInit(GetRandomCharaKey());
                RenameDrop(drop);
                line.Add(drop);
            }
            DropVLine.Add(line);
        }
        // Everything is done before the first MoveNext returns; nothing waits across frames.
        yield break;
    }

    /// <summary>
    /// 全てのアイテム(ドロップ)をパズル盤へ落下させる処理
    /// </summary>
    public void OnStartAllDropFalling()
    {
        // While IsFalling is set, OnPointerDown ignores the drop and it cannot be picked for a
        // fever replacement.
        foreach (var line in DropVLine)
            foreach (var drop in line)
                drop.IsFalling = true;
    }

    /// <summary>
    /// 全てのアイテム(ドロップ)を画面外へ落下させる処理
    /// </summary>
    public void OnStartAllDropScreenOutFalling()
    {
        foreach (var line in DropVLine) {
            foreach (var drop in line) {
                drop.IsFalling = false;
                drop.IsScreenOutFalling = true;
            }
        }
    }

    /// <summary>
    /// フィーバー中にアイテム(ドロップ)を1つ選んで特殊ドロップ(十字)へ置き換える処理
    /// </summary>
    /// <returns>処理</returns>
    public IEnumerator OnSelectAndReplaceToSpecialDrop()
    {
        // 1回のフィーバーでの置換え上限に達していれば何もしない
        if (feverReplaceCount >= Config.FEVER_REPLACE_TO_SPECIAL_DROP_COUNT)
            yield break;

        // 削除されておらず、落下中でなく、特殊ドロップ(十字)でないものが候補
        var candidateList = new List<BaitoDropUI>();
        // Each call replaces at most one drop. The limit applies per fever, because Update zeroes
        // feverReplaceCount in every frame outside GAMING_FEVER.
        foreach (var line in DropVLine)
            foreach (var drop in line)
                if (!drop.IsDeleted && !drop.IsFalling && drop.CharaKey != Config.SPECIAL_CROSS_CHARA_KEY)
                    candidateList.Add(drop);

        // With no candidate, for example while every drop is still falling, the call ends without
        // counting.
        if (candidateList.Count == 0)
            yield break;

        // The count only rises when the replacement reports success, so a failed attempt does not
        // use up the fever's limit.
        if (candidateList[Random.Range(0, candidateList.Count)].OnReplaceToSpecialCrossDrop())
            feverReplaceCount++;
    }

    /// <summary>
    /// パズル盤がタップされた時の処理
    /// </summary>
    /// <param name="eventData">タップ情報</param>
    public void OnPointerDown(PointerEventData eventData)
    {
        // ゲーム中・フィーバー中のみ受け付ける
        var status = BaitoSceneMaker.I.CurrentGameStatus;
        // Taps outside GAMING and GAMING_FEVER are dropped before any hit test, so they neither
        // count as misses nor break a combo.
        if (status != BaitoSceneMaker.GameStatusEnum.GAMING && status != BaitoSceneMaker.GameStatusEnum.GAMING_FEVER)
            return;

        // アイテム(ドロップ)以外へのタップは無視する
        GameObject touchedObj = eventData.pointerCurrentRaycast.gameObject;
        if (touchedObj == null)
            return;
        // The cross tag is checked first. An object with neither tag is ignored, and an object
        // with either tag is expected to carry a BaitoDropUI.
        bool isSpecialCrossDrop = touchedObj.tag == Config.SPECIAL_CROSS_DROP_TAG;
        if (!isSpecialCrossDrop && touchedObj.tag != Config.DROP_TAG)
            return;

        // 削除済み・落下中のアイテム(ドロップ)は無視する
        BaitoDropUI touchedDrop = touchedObj.GetComponent<BaitoDropUI>();
        if (touchedDrop.IsDeleted || touchedDrop.IsFalling)
            return;

        // A cross drop is always accepted, while an ordinary drop is a miss whenever IsTapEnabled
        // is false.
        if (isSpecialCrossDrop)
            TouchSpecialCrossDrop(touchedDrop);
        else if (touchedDrop.IsTapEnabled)
            TouchChainDrop(touchedDrop);
        else
            MissTouchDrop(touchedDrop);
    }

    /// <summary>
    /// 同じキャラクターが隣にいるアイテム(ドロップ)がタップされた時の処理(連鎖削除)
    /// </summary>
    /// <param name="touchedDrop">タップされたアイテム(ドロップ)</param>
    private void TouchChainDrop(BaitoDropUI touchedDrop)
    {
        // Key, slot and position are read up front, because after OnDelete and the refill the slot
        // at vNum, hNum holds whichever drop fell or was refilled into it.
        int vNum = touchedDrop.VerticleLineNumber;
        int hNum = touchedDrop.HorizontalLineNumber;
        int charaKey = touchedDrop.CharaKey;
        Vector2 touchedPos = touchedDrop.RectTransformPosition;

        // 連鎖削除
        LatestDeleteCharaDropCount = 0;
        // The counter is zeroed just before OnDelete and read right after it as this chain's
        // count.
        touchedDrop.OnDelete(vNum, hNum);
        // The price cut is the chain count times the character's CurrentPower: 5 drops of a
        // character with power 120 lower the target by 600.
        int chainCount = LatestDeleteCharaDropCount;

        // パズル盤を詰めて補充する
        RefillDropVLine();
        // The drop now in the tapped slot, not the tapped drop, becomes the origin for the success
        // explosion.
        lastTouchedDrop = DropVLine[vNum][hNum];

        // 目標金額を減らす(連鎖数×キャラクターの力)
        BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI.OnDecreaceTargetPrice(chainCount * DataManager.CharaDic[charaKey.ToString()].CurrentPower);

        // 連鎖エフェクト
        BaitoSceneMaker.I.baitoCanvas.effectMakerUI.OnInstChainEffectUI(touchedPos, chainCount);
        // Only a strictly larger chain replaces the round's best.
        if (DataManager.LatestBaitoData.ChainMaxCount < chainCount)
            DataManager.LatestBaitoData.ChainMaxCount = chainCount;

        AddCombo(touchedPos);
    }

    /// <summary>
    /// 特殊ドロップ(十字)がタップされた時の処理(行と列の削除)
    /// </summary>
    /// <param name="touchedDrop">タップされたアイテム(ドロップ)</param>
    private void TouchSpecialCrossDrop(BaitoDropUI touchedDrop)
    {
        int vNum = touchedDrop.VerticleLineNumber;
        int hNum = touchedDrop.HorizontalLineNumber;
        Vector2 touchedPos = touchedDrop.RectTransformPosition;

        // 十字削除(削除したアイテム(ドロップ)の力を合計する)
        LatestDeleteCharaDropCount = 0;
        LatestSpecialDropAllPower = 0;
        // IsSpecialDropEvent is true only during OnSpecialCrossDelete. The power total read
        // afterwards is the whole price cut, and a cross tap shows no chain effect and leaves
        // ChainMaxCount alone.
        IsSpecialDropEvent = true;
        touchedDrop.OnSpecialCrossDelete(vNum, hNum);
        IsSpecialDropEvent = false;

        // パズル盤を詰めて補充する
        RefillDropVLine();
        lastTouchedDrop = DropVLine[vNum][hNum];

        // 目標金額を減らす(削除したアイテム(ドロップ)の力の合計)
        BaitoSceneMaker.I.baitoCanvas.baitoTargetPriceUI.OnDecreaceTargetPrice(LatestSpecialDropAllPower);

        // Cross deletions feed the combo the same way chains do.
        AddCombo(touchedPos);
    }

    /// <summary>
    /// 消せないアイテム(ドロップ)がタップされた時の処理(ミス)
    /// </summary>
    /// <param name="touchedDrop">タップされたアイテム(ドロップ)</param>
    private void MissTouchDrop(BaitoDropUI touchedDrop)
    {
        DataManager.LatestBaitoData.MissTouchCount++;
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_MISS_TOUCH);
        touchedDrop.OnAngry();
        BaitoSceneMaker.I.baitoCanvas.feverUI.OnMissTouchEvent();
        BaitoSceneMaker.I.baitoCanvas.laneUI.OnAddBackwardRunCharaByMissTouch();
        BaitoSceneMaker.I.baitoCanvas.OnVibrationScreenByMiss();

        // コンボ終了
        comboCount = 0;
        comboRestTime = 0f;

        // A missed drop stays in its slot, so the drop itself can serve as the explosion origin.
        lastTouchedDrop = touchedDrop;
    }

    /// <summary>
    /// コンボ数の加算処理
    /// </summary>
    /// <param name="touchedPos">タップされたアイテム(ドロップ)の位置</param>
    private void AddCombo(Vector2 touchedPos)
    {
        // 判定時間内に続けてタップされていればコンボ継続
        comboCount = comboRestTime > 0f ? comboCount + 1 : 1;
        // Any tap inside the window continues the combo and restarts the full window. With a 1.5 s
        // window, taps at 0, 1.0 and 2.2 s give combos 1, 2 and 3, while a gap longer than 1.5 s
        // starts again at 1.
        comboRestTime = Config.BAITO_DROP_COMBO_TIME_JUDGE_SEC;

        // 2回目以降はコンボエフェクト(連鎖エフェクトと重ならないよう1段上に出す)
        if (comboCount >= 2)
            BaitoSceneMaker.I.baitoCanvas.effectMakerUI.OnInstComboEffectUI(touchedPos + Vector2.up * DataManager.LatestBaitoData.DropRTfSizeDelta, comboCount);

        if (DataManager.LatestBaitoData.ComboMaxCount < comboCount)
            DataManager.LatestBaitoData.ComboMaxCount = comboCount;

        // フィーバー判定(エフェクトの後に行う)
        BaitoSceneMaker.I.baitoCanvas.feverUI.OnSetFeverByComboCount(comboCount);
    }

    /// <summary>
    /// 削除後に各列を下に詰め、削除されたアイテム(ドロップ)を上部から補充する処理
    /// </summary>
    private void RefillDropVLine()
    {
        // The delete calls are expected to have moved deleted drops out of their columns and into
        // RecycleDropList. Each list then holds only survivors in bottom-to-top order, and
        // RecycleDropList must hold at least as many drops as the columns lack.
        for (int v = 0; v < DropVLine.Count; v++) {
            var line = DropVLine[v];
            int remainCount = line.Count;

            // 残ったアイテム(ドロップ)を下から詰め直して落下させる
            for (int h = 0; h < remainCount; h++) {
                // Drops already at their index keep their state, and only drops whose stored row
                // differs are renumbered and set falling. Deleting row 1, for example, moves rows
                // 2 and up down by one and leaves row 0 untouched.
                if (line[h].HorizontalLineNumber == h)
                    continue;
                line[h].HorizontalLineNumber = h;
                line[h].IsFalling = true;
                RenameDrop(line[h]);
            }

            // 削除された分をパズル盤の上に積んで落とす
            float respawnHeight = (DataManager.LatestBaitoData.VerticalDropCount - remainCount) * DataManager.LatestBaitoData.DropRTfSizeDelta;
            // Each refill starts at its own slot raised by the missing count times the drop size.
            // With 8 rows and 3 deleted, the new drops start 3 drop heights up and fall into rows
            // 5, 6 and 7 in order.
            while (line.Count < DataManager.LatestBaitoData.VerticalDropCount) {
                // Recycled drops are taken oldest first.
                BaitoDropUI drop = RecycleDropList[0];
                RecycleDropList.RemoveAt(0);

                // 補充位置を求めるため先に配置番号を設定する
                drop.VerticleLineNumber = v;
                drop.HorizontalLineNumber = line.Count;
                // アニメーション途中で削除された場合の大きさと回転を戻す
                drop.transform.localScale = Vector3.one;
                drop.transform.localEulerAngles = Vector3.zero;
                // The start position is the slot's position raised by respawnHeight. The key comes
                // from GetRecycleCharaKey, so a refilled drop can become a cross drop.
                drop.OnRecycleInit(GetRecycleCharaKey(), v, line.Count, drop.RectTransformPosition + Vector2.up * respawnHeight);
                RenameDrop(drop);
                line.Add(drop);
            }
        }
    }

    /// <summary>
    /// クリア時に全てのアイテム(ドロップ)をスプリットコールさせ、完了後に結果表示へ移る処理
    /// </summary>
    /// <returns>処理</returns>
    private IEnumerator ExplosionAllDrop()
    {
        // Every drop gets the same origin, lastTouchedDrop, which stays null until the first
        // accepted tap of the round.
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_BAITO_SUCCESS);

        foreach (var line in DropVLine)
            foreach (var drop in line)
                drop.OnExplosion(lastTouchedDrop);

        // 全てのスプリットコールが完了するまで待つ
        while (!IsAllDropExplosioned())
            yield return null;

        // This line is reached once every drop other than the origin has its Image disabled.
        BaitoSceneMaker.I.OnSwitchBaitoStatus(BaitoSceneMaker.GameStatusEnum.RESULT_SUCCESS);
    }

    /// <summary>
    /// 起点以外の全てのアイテム(ドロップ)のスプリットコールが完了したか(完了すると非表示になる)
    /// </summary>
    /// <returns>完了したか</returns>
    private bool IsAllDropExplosioned()
    {
        // ExplosionAllDrop polls this once per frame. The origin drop is skipped, so its Image may
        // stay enabled.
        foreach (var line in DropVLine)
            foreach (var drop in line)
                if (drop != lastTouchedDrop && drop.GetComponent<Image>().enabled)
                    return false;
        return true;
    }

    /// <summary>
    /// 編成中のキャラクターから無作為にキーを返却する
    /// </summary>
    /// <returns>キャラクターのキー</returns>
    private int GetRandomCharaKey()
    {
        // Each team entry is equally likely, and a key listed twice is twice as likely.
        return teamCharaKeyList[Random.Range(0, teamCharaKeyList.Length)];
    }

    /// <summary>
    /// 補充するアイテム(ドロップ)のキーを返却する(一定確率で特殊ドロップ(十字))
    /// </summary>
    /// <returns>キャラクターのキー</returns>
    private int GetRecycleCharaKey()
    {
        // The integer Random.Range excludes its upper bound, so the chance of a cross drop is 1 in
        // SPECIAL_DROP_INST_DENOMINATOR_NUM (1 in 20 for 20). OnInitUI does not go through this
        // path, so only refills get this chance.
        if (Random.Range(0, Config.SPECIAL_DROP_INST_DENOMINATOR_NUM) == 0)
            return Config.SPECIAL_CROSS_CHARA_KEY;
        return GetRandomCharaKey();
    }

    /// <summary>
    /// アイテム(ドロップ)のゲームオブジェクト名をパズル盤の位置に合わせる(Drop{列}_{行})
    /// </summary>
    /// <param name="drop">アイテム(ドロップ)</param>
    private void RenameDrop(BaitoDropUI drop)
    {
        // The name is refreshed every time a drop is placed or renumbered, so it always matches
        // the current slot, for example Drop2_5.
        drop.gameObject.name = "Drop" + drop.VerticleLineNumber + "_" + drop.HorizontalLineNumber;
    }
}
