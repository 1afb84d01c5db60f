/*
 * Paged scrolling for the stores of one city. OnInitUI fills up to ten store nodes from a
 * StoreClass array, unlocking stores along a chain of cleared ones. Update then tracks the centred
 * store, mirrors the main character toward the scroll direction and eases content onto the target.
 * Store positions come from a fixed 360-unit pitch starting at -610, not from layout settings.
 * Store changes go to the SelectStoreUI fetched from the parent in Awake, so this object must sit
 * under one.
 */
using Brimelin;
using Brimelin.Base;
using Brimelin.Class;
using Brimelin.Manager.Data;
using Brimelin.Manager.Sound;
using Brimelin.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectStoreScrollViewUI : ScrollRect
{
    //=========================================
    // SerializeField Inspector
    //=========================================

    //Mainキャラクター
    [SerializeField]
    private RectTransform mainCharaUIRT = null;

    //=========================================
    // Private Field
    //=========================================

    private SelectStoreUI selectStoreUI = null;

    /// <summary>
    /// Content must move more than half of this, 180 units, past comparePosX to change store.
    /// </summary>
    private float betweenStorePosXSpan = 360.0f;
    private float defPosX = -610.0f;

    //キャラクター移動ベクトル
    private readonly Vector3 mainCharaRightVec = new Vector3(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// Only the x sign differs, so switching between these mirrors the character horizontally at
    /// 0.2 scale.
    /// </summary>
    private readonly Vector3 mainCharaLeftVec = new Vector3(-0.2f, 0.2f, 0.2f);

    //TouchUp / Down
    private bool isTouching = false;

    //開放済み店カウント
    private int openedStoreIndex = 0;
    //現在の店カウント
    private int targetStoreIndex = 0;

    private HorizontalLayoutGroup horizontalLayoutGroup;
    private float comparePosX = 0.0f;

    private bool isFixedTargetPos = false;

    private bool isInited = false;

    //=========================================
    // Build-in Function
    //=========================================

    #region Override Function

    protected override void Awake()
    {
        base.Awake();

        //コンポーネント取得
        selectStoreUI = transform.parent.GetComponent<SelectStoreUI>();
    }

    protected override void Start()
    {
        base.Start();
    }

    #endregion    

    private void Update()
    {
        //初期化完了しているか
        if (!isInited)
        {
            return;
        }

        //店の選択動作
        //前の街にスクロール
        if (content.anchoredPosition.x < comparePosX - (betweenStorePosXSpan / 2))
        {
            // Leftward motion brings the next store in; the index stops at the last unlocked store
            // and comparePosX resets to its snap point.
            if (targetStoreIndex < openedStoreIndex)
            {
                //現在の街カウント
                targetStoreIndex++;
                //キャラ移動
                mainCharaUIRT.localScale = mainCharaRightVec;
                //フォーカス対象変更
                selectStoreUI.OnChangeStoreIndex(targetStoreIndex);
            }
            //カメラがスワイプ前のから移動するまで、カメラ設定値変更を行わない
            comparePosX = GetFixPosXByStoreIndex(targetStoreIndex);
        }
        //後の街
        else if (content.anchoredPosition.x > comparePosX + (betweenStorePosXSpan / 2))
        {
            // Store 1 is the lowest index, matching GetFixPosXByStoreIndex.
            if (targetStoreIndex > 1)
            {
                //現在の街カウント
                targetStoreIndex--;
                //キャラ移動
                mainCharaUIRT.localScale = mainCharaLeftVec;
                //フォーカス対象変更
                selectStoreUI.OnChangeStoreIndex(targetStoreIndex);
            }
            //カメラがスワイプ前のから移動するまで、カメラ設定値変更を行わない
            comparePosX = GetFixPosXByStoreIndex(targetStoreIndex);
        }

        //スワイプをやめ、対象のレベルぴったりにStoreListを移動させる
        if (!isTouching && !isFixedTargetPos && Mathf.Abs(velocity.x) < 500)
        {
            //スワイプを停止
            velocity = Vector2.zero;
            //指定のポジションに行くためのレイヤーが入っている
            Vector2 fixPos = GetFixPosByStoreIndex(targetStoreIndex);
            //現在位置と指定位置の距離
            float diffPos = Vector2.Distance(content.anchoredPosition, fixPos);
            //指定位置に固定したか
            isFixedTargetPos = diffPos < 3f ? true : false;
            //固定状態なら処理しない
            if (isFixedTargetPos)
            {
                // Within 3 units the position is set exactly and easing stops until the next
                // OnBeginDrag; otherwise content lerps toward the target.
                content.anchoredPosition = fixPos;
                return;
            }
            //指定位置に移動させる動作を処理
            content.anchoredPosition = Vector2.Lerp(this.content.anchoredPosition, fixPos, Time.deltaTime * 10);
        }
    }

    /// <summary>
    /// ClickDown
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        isTouching = true;
        //ポジション強制固定を解除
        isFixedTargetPos = false;
    }

    /// <summary>
    /// ClickUp
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        isTouching = false;
    }

    #region Coroutine

    /// <summary>
    /// 初期化
    /// </summary>
    public IEnumerator OnInitUI(StoreClass[] storeList)
    {    
        //開放済み店 - 店は1から始まる
        openedStoreIndex = 1;
        //現在選択中の店
        targetStoreIndex = 1;

        //10店分を上限にしている
        for (int i = 0; i < 10; i++)
        {
            // Existing children are reused by position, and child 0 is cloned when fewer than ten
            // exist; children past the tenth are left untouched.
            GameObject nodeObj = content.childCount > i ? content.GetChild(i).gameObject : Instantiate(content.GetChild(0).gameObject, content, false);
            //店のDataSet
            Transform nodeRoot = nodeObj.transform;

            // A node is filled only if the array has a store for it and the chain of clears has
            // reached it. Example: five stores with the first two cleared raise openedStoreIndex
            // to 3. Store 3 shows but is not cleared, so i = 3 fails 3 > 3, stores 4 and 5 are
            // hidden, and the target is store 3.
            if (storeList.Length > i && openedStoreIndex > i)
            {
                //クリア済みか
                bool isCleared = DataManager.OnGet<bool>(storeList[i].clearedKey, false);

                //店名
                nodeRoot.GetChild(0).GetComponent<Text>().text = storeList[i].storeName + "店";

                //NextLevel
                nodeRoot.GetChild(4).GetComponent<Text>().text = storeList[i].stamina.ToString();

                //現在のデータが最後なら
                if (storeList.Length == i + 1)
                {
                    //NextLevelImageOFF
                    nodeRoot.GetChild(5).GetComponent<Image>().enabled = false;
                }
                else
                {
                    //NextLevelImage
                    nodeRoot.GetChild(5).GetComponent<Image>().enabled = isCleared;

                    //openedStoreIndex設定
                    if (isCleared)
                    {
                        // The last store never raises the counts, so the target starts on the last
                        // unlocked store and never passes storeList.Length.
                        openedStoreIndex++;
                        targetStoreIndex++;
                    }
                }

                //売り上げ設定
                nodeRoot.GetChild(2).GetComponent<Text>().text = SystemUtility.ConvertNumberToKanji(storeList[i].targetPrice);

                nodeObj.SetActive(true);
            }
            //足りないのはスキップ
            else
            {
                nodeObj.SetActive(false);
            }
        }

        // Store index and position are set before isInited, so Update starts from the target's
        // snap point; the play button appears only after that.
        yield return null;

        //カメラ設定値変更無効化
        // 店名表示とClore情報表示を統一させる
        isFixedTargetPos = false;
        //ストアリストの変更
        selectStoreUI.OnChangeStoreIndex(targetStoreIndex);

        //初期街に移動
        content.anchoredPosition = GetFixPosByStoreIndex(targetStoreIndex);
        //キャラ移動
        mainCharaUIRT.localScale = mainCharaRightVec;

        //初期化
        comparePosX = content.anchoredPosition.x;

        isInited = true;

        //ボタン表示
        selectStoreUI.OnShowPlayButton();
    }

    #endregion

    #region Pricate Function

    private float GetFixPosXByStoreIndex(int storeIndex)
    {
        // Example: store 1 sits at -610 and store 3 at -610 - 2 × 360 = -1330.
        return defPosX - (betweenStorePosXSpan * (storeIndex - 1));
    }

    private Vector2 GetFixPosByStoreIndex(int storeIndex)
    {
        return new Vector2(GetFixPosXByStoreIndex(storeIndex), content.anchoredPosition.y);
    }

    #endregion
}
