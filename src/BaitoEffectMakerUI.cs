/*
 * Pools and shows three kinds of short-lived UI effects: the split drops that fly out when a drop
 * is deleted, and the chain and combo count texts. OnInitUI must run first, because it seeds each
 * pool with its scene base object. Each show method then reuses the first free member, or clones
 * the base under the same parent and adds the clone to the pool. A split drop is free when
 * IsSpliting is false; a chain or combo object is free when its first child's x scale is at or
 * below 0. BaitoDropUI also reads the split drop curves here during its explosion flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Brimelin;
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Sound;

/// <summary>
/// 各種エフェクト生成を管理するクラス
/// </summary>
public class BaitoEffectMakerUI : MonoBehaviour
{
    /// <summary>
    /// Baitoゲーム画面で使用するパーティクルシステムを制御するクラス
    /// </summary>
    [Header("Controller")]
    public BaitoParticleSystemController baitoPSCtrl;

    [Header("SplitDrop")]
    /// <summary>
    /// スプリットコールのベースとなるゲームオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject splitDropBaseNodeObj;
    /// <summary>
    /// スプリットコールの移動の緩急カーブ
    /// </summary>
    public AnimationCurve splitDropMoveCurve;
    /// <summary>
    /// スプリットコールの大きさ変動の緩急カーブ
    /// </summary>
    public AnimationCurve splitDropScaleCurve;

    [Header("ChainEffect")]
    /// <summary>
    /// 連鎖エフェクトのベースとなるゲームオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject chainEffectBaseNodeObj;

    [Header("ComboEffect")]
    /// <summary>
    /// コンボエフェクトのベースとなるゲームオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject comboEffectBaseNodeObj;

    /// <summary>
    /// スプリットコールのゲームオブジェクトのリサイクル用List
    /// </summary>
    [HideInInspector]
    public List<SplitDropUI> RecycleSplitDropList;
    /// <summary>
    /// 連鎖エフェクトのゲームオブジェクトのリサイクル用List
    /// </summary>
    [HideInInspector]
    public List<GameObject> RecycleChainEffectObjList;
    /// <summary>
    /// コンボエフェクトのゲームオブジェクトのリサイクル用List
    /// </summary>
    [HideInInspector]
    public List<GameObject> RecycleComboEffectObjList;

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <returns>処理</returns>
    public IEnumerator OnInitUI()
    {
        // Each pool starts with its base object as the only member, so the first effect reuses the
        // base and later ones are clones.
        RecycleSplitDropList = new List<SplitDropUI> { splitDropBaseNodeObj.GetComponent<SplitDropUI>() };
        // Zero scale on the first child marks the base as free for the scale test used by the
        // chain and combo methods.
        chainEffectBaseNodeObj.transform.GetChild(0).localScale = Vector3.zero;
        RecycleChainEffectObjList = new List<GameObject> { chainEffectBaseNodeObj };
        comboEffectBaseNodeObj.transform.GetChild(0).localScale = Vector3.zero;
        RecycleComboEffectObjList = new List<GameObject> { comboEffectBaseNodeObj };
        yield break;
    }

    /// <summary>
    /// スプリットコールのゲームオブジェクトの画面への描画処理
    /// </summary>
    /// <param name="charaKey">スプリットコールのイメージを設定するアイテム(ドロップ)のキャラクターのキー</param>
    /// <param name="respawnWorldPos">スプリットコールの開始位置となるキャンバス上の座標</param>
    /// <param name="tapDistance">削除の起点からの距離</param>
    public void OnInstSplitDrop(string charaKey, Vector3 respawnWorldPos, int tapDistance)
    {
        SplitDropUI splitDrop = null;
        foreach (var sd in RecycleSplitDropList) {
            if (!sd.IsSpliting) {
                splitDrop = sd;
                break;
            }
        }
        // When every pooled split drop is busy, a clone of the base is made under the same parent
        // and kept, so the pool grows to the largest number shown at once.
        if (splitDrop == null) {
            var inst = Instantiate(splitDropBaseNodeObj, Vector3.zero, Quaternion.identity, splitDropBaseNodeObj.transform.parent);
            splitDrop = inst.GetComponent<SplitDropUI>();
            RecycleSplitDropList.Add(splitDrop);
        }
        // The start delay grows with the distance from the tap: distance 2 waits 2 *
        // SPLIT_DROP_WAIT_TIME. The coroutine runs on this object.
        StartCoroutine(splitDrop.OnInit(charaKey, respawnWorldPos, tapDistance * Config.SPLIT_DROP_WAIT_TIME));
    }

    /// <summary>
    /// 全てのスプリットコールのゲームオブジェクトを画面から非描画する処理
    /// </summary>
    public void OnHideAllSplitDrop()
    {
        foreach (var splitDrop in RecycleSplitDropList)
            if (splitDrop.IsSpliting)
                splitDrop.OnHide();
    }

    /// <summary>
    /// 連鎖エフェクトの画面への描画処理
    /// </summary>
    /// <param name="tochedDropRTfPos">描画位置</param>
    /// <param name="chainCount">エフェクトの倍率</param>
    public void OnInstChainEffectUI(Vector2 tochedDropRTfPos, int chainCount)
    {
        GameObject chainEffectObj = null;
        foreach (var obj in RecycleChainEffectObjList) {
            // Same free test that OnInitUI prepares: child 0 at zero x scale.
            if (obj.transform.GetChild(0).localScale.x <= 0f) {
                chainEffectObj = obj;
                break;
            }
        }
        if (chainEffectObj == null) {
            var inst = Instantiate(chainEffectBaseNodeObj, Vector3.zero, Quaternion.identity, chainEffectBaseNodeObj.transform.parent);
            chainEffectObj = inst;
            RecycleChainEffectObjList.Add(inst);
        }

        // Moving the object to last sibling draws the newest effect above earlier ones.
        chainEffectObj.transform.SetAsLastSibling();
        chainEffectObj.GetComponent<RectTransform>().anchoredPosition = tochedDropRTfPos;
        Text text = chainEffectObj.transform.GetChild(0).GetComponent<Text>();
        // The font size grows with the chain. Mathf.Lerp clamps its factor, so chains of 20 and
        // more all get 200. A chain of 5 gives 5/20 = 0.25, font size 87, and a suffix size of
        // (int)(87 * 0.75) = 65.
        float scaleValue = chainCount / 20f;
        text.fontSize = (int)Mathf.Lerp(50, 200, scaleValue);
        text.text = chainCount + " <size=" + (int)(text.fontSize * 0.75f) + ">連鎖!!</size>";
        chainEffectObj.GetComponent<Animation>().Play("ChainEffect");
    }
    /// <summary>
    /// コンボエフェクトの画面への描画処理
    /// </summary>
    /// <param name="tochedDropRTfPos">描画位置</param>
    /// <param name="comboCount">エフェクトの倍率</param>
    public void OnInstComboEffectUI(Vector2 tochedDropRTfPos, int comboCount)
    {
        GameObject comboEffectObj = null;
        foreach (var obj in RecycleComboEffectObjList) {
            if (obj.transform.GetChild(0).localScale.x <= 0f) {
                comboEffectObj = obj;
                break;
            }
        }
        if (comboEffectObj == null) {
            var inst = Instantiate(comboEffectBaseNodeObj, Vector3.zero, Quaternion.identity, comboEffectBaseNodeObj.transform.parent);
            comboEffectObj = inst;
            RecycleComboEffectObjList.Add(inst);
        }

        comboEffectObj.transform.SetAsLastSibling();
        // Combos scale the same way over 30 steps: a combo of 15 gives factor 0.5 and font size
        // 180. The explicit clamp also caps the factor used for the suffix size below.
        float scaleValue = comboCount / 30f;
        scaleValue = scaleValue > 1f ? 1f : scaleValue;
        Text text = comboEffectObj.transform.GetChild(0).GetComponent<Text>();
        text.fontSize = (int)Mathf.Lerp(60, 300, scaleValue);
        // There are three cases. A combo exactly at the fever threshold is placed at x 621 with
        // the special animation. A combo within 10 of the threshold, or 30 and over, shows only
        // the number with the special animation. Any other count adds a smaller suffix: with
        // threshold 50, a combo of 15 gets suffix size (int)Lerp(25, 100, 0.5) = 62.
        if (comboCount == BaitoSceneMaker.I.baitoCanvas.feverUI.FeverJudgeComboCount) { // フィーバー条件のコンボであれば
            comboEffectObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(621f, tochedDropRTfPos.y);
            text.text = "ふぃばぁ";
            comboEffectObj.GetComponent<Animation>().Play("ComboSpecialEffect");
        } else { // フィーバー条件のコンボでなければ
            comboEffectObj.GetComponent<RectTransform>().anchoredPosition = tochedDropRTfPos;
            if (Mathf.Abs(BaitoSceneMaker.I.baitoCanvas.feverUI.FeverJudgeComboCount - comboCount) <= 10 || comboCount >= 30) {
                text.text = comboCount.ToString();
                comboEffectObj.GetComponent<Animation>().Play("ComboSpecialEffect");
            } else {
                text.text = comboCount + " <size=" + (int)Mathf.Lerp(25, 100, scaleValue) + ">コンボ!!</size>";
                comboEffectObj.GetComponent<Animation>().Play("ComboEffect");
            }
        }
    }
}
