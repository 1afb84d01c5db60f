/*
 * Turns a ScrollRect into a paged city picker. OnInitUI lays out one button per unlocked city and
 * places content on the saved current city. Update then tracks which city is centred and eases
 * content onto it. Cities are numbered from 1. Moving more than half a cell pitch past the last
 * snap point changes the index by one, kept between 1 and the unlocked count, and tells
 * MapContentUI and SelectStoreUI. Update does nothing until the OnInitUI coroutine finishes,
 * because isInited is set only at its end.
 */
using Brimelin;
using Brimelin.Base;
using Brimelin.Class;
using Brimelin.Manager.Data;
using Brimelin.Manager.Sound;
using Brimelin.Utility;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectCityScrollViewUI : ScrollRect
{
    //=========================================
    // SerializeField Inspector
    //=========================================

    // Custom Parameter

    [Header("Custom Parameter")]
    [SerializeField]
    private MapContentUI mapContentUI;
    [SerializeField]
    private SelectStoreUI selectStoreUI;

    //=========================================
    // Public Field
    //=========================================

    [HideInInspector]
    public bool IsTouchEnabled;

    //=========================================
    // Private Field
    //=========================================

    //開放済み街カウント
    private int openedCityIndex = 0;
    //現在の街カウント
    private int targetCityIndex = 0;

    private GridLayoutGroup gridLayoutGroup;
    /// <summary>
    /// Snap x of the city the index last settled on; Update measures drags against it.
    /// </summary>
    private float comparePosX = 0.0f;
    /// <summary>
    /// Half the distance between neighbouring cell origins; content must move this far past
    /// comparePosX to change city.
    /// </summary>
    private float betweenCityPosXSpan = 0.0f;

    private bool isTouching = false;
    
    /// <summary>
    /// Set once content sits within 3 units of the target; easing then stays off until OnBeginDrag
    /// clears it.
    /// </summary>
    private bool isFixedTargetPos = false;

    private bool isInited = false;

    //=========================================
    // Build-in Function
    //=========================================

    #region Override Function

    protected override void Awake()
    {
        // Example for the threshold below: a 400-wide cell with 20 spacing gives (400 + 20) / 2 =
        // 210 units.
        base.Awake();

        //GridLayout
        gridLayoutGroup = content.GetComponent<GridLayoutGroup>();
        //街間の距離
        betweenCityPosXSpan = (gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x) / 2;
    }

    protected override void Start()
    {
        base.Start();
    }

    #endregion

    private void Update()
    {
        //初期化未完了なら処理をしない
        if (!isInited)
        {
            return;
        }

        //前の街にスクロール
        if (content.anchoredPosition.x < comparePosX - betweenCityPosXSpan)
        {
            // Leftward content motion brings higher-numbered cities in. At the unlocked limit the
            // index stays put and comparePosX resets to that city's snap point, so further
            // dragging changes nothing.
            if(targetCityIndex < openedCityIndex)
            {
                //現在の街カウント
                targetCityIndex++;
                //地図コンテンツUIのフォーカス対象変更
                mapContentUI.OnChangeCityIndex(targetCityIndex);
                //ストアリストの変更
                selectStoreUI.OnChangeCityIndex(targetCityIndex);
            }
            //カメラがスワイプ前のから移動するまで、カメラ設定値変更を行わない
            comparePosX = GetFixPosXByCityIndex(targetCityIndex);
        }
        //後の街
        else if (content.anchoredPosition.x > comparePosX + betweenCityPosXSpan)
        {
            // City 1 is the lowest index, matching the 1-based positions of GetFixPosXByCityIndex.
            if(targetCityIndex > 1)
            {
                //現在の街カウント
                targetCityIndex--;
                //地図コンテンツUIのフォーカス対象変更
                mapContentUI.OnChangeCityIndex(targetCityIndex);
                //ストアリストの変更
                selectStoreUI.OnChangeCityIndex(targetCityIndex);
            }
            //カメラがスワイプ前のから移動するまで、カメラ設定値変更を行わない
            comparePosX = GetFixPosXByCityIndex(targetCityIndex);
        }

        //スワイプをやめ、対象のレベルぴったりにCameraを移動させる
        if (!isTouching && !isFixedTargetPos && Mathf.Abs(velocity.x) < 500)
        {
            //スワイプを停止
            velocity = Vector2.zero;
            //指定のポジションに行くためのレイヤーが入っている
            Vector2 fixPos = GetFixPosByCityIndex(targetCityIndex);
            //現在位置と指定位置の距離
            float diffPos = Vector2.Distance(content.anchoredPosition, fixPos);
            //指定位置に固定したか
            isFixedTargetPos = diffPos < 3f ? true : false;
            //固定状態なら処理しない
            if (isFixedTargetPos)
            {
                // Easing runs only while not dragging, not yet fixed, and with horizontal speed
                // under 500. Within 3 units the position is set exactly; otherwise each frame
                // covers deltaTime × 10 of the remaining gap, about a sixth at 60 fps.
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
        //カメラのポジション強制固定を解除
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

    //=========================================
    // Public Function
    //=========================================

    /// <summary>
    /// 初期化
    /// </summary>
    public IEnumerator OnInitUI()
    {
        //開放済み街数
        openedCityIndex = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CITY_INDEX);
        //現在選択中の街
        targetCityIndex = DataManager.OnGet<int>(DataManager.SaveKeyEnum.CURRENT_CITY_INDEX);

        //Spliteサイズを解放都市数に
        gridLayoutGroup.constraintCount = openedCityIndex;
        //パディング右
        gridLayoutGroup.padding.right = (int)(Config.CANVAS_RERATIVE_WIDTH / 2 - (gridLayoutGroup.cellSize.x / 2));
        //パディング入左
        gridLayoutGroup.padding.left = (int)(Config.CANVAS_RERATIVE_WIDTH / 2 - (gridLayoutGroup.cellSize.x / 2));

        // Child 0 is reused for city 1 and cloned for every further city, so clones copy its state
        // before name and listener are replaced. cityList is 0-based while cityIndex starts at 1,
        // and each node costs one frame.
        for (int i = 0; i < openedCityIndex; i++)
        {
            GameObject nodeObj = null;
            //街カウントは1から
            int cityIndex = i + 1;

            //複製
            if (i > 0)
            {
                nodeObj = Instantiate(content.GetChild(0).gameObject, content, false);
            }
            //1番目は既存のオブジェクトを使用
            else
            {
                nodeObj = content.GetChild(0).gameObject;
            }

            //名前の設定
            nodeObj.transform.GetChild(0).GetComponent<Text>().text = DataManager.MapData.cityList[i].cityName;
            //UIに選択アクションを設定
            Button nodeButton = nodeObj.GetComponent<Button>();
            nodeButton.onClick.RemoveAllListeners();
            // cityIndex is declared inside the loop, so each closure keeps its own city number;
            // clicks do nothing while IsTouchEnabled is false.
            nodeButton.onClick.AddListener(() =>
            {
                //タップ無効状態なら処理しない
                if (!IsTouchEnabled)
                {
                    return;
                }

                //クリック音
                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);

                //ストア画面に移動
                selectStoreUI.OnInitStoreList(cityIndex);
                //タップ許可
                IsTouchEnabled = true;
                //ボタンアニメの再生
                nodeButton.GetComponent<Animation>().Play("ClickSelectCityButton");
            });

            //最後のSiblingに追加
            nodeObj.transform.SetAsLastSibling();

            yield return null;
        }

        yield return null;

        //初期街に移動
        content.anchoredPosition = GetFixPosByCityIndex(targetCityIndex);
        //初期化
        comparePosX = content.anchoredPosition.x;
        //フォーカス対象変更
        mapContentUI.OnChangeCityIndex(targetCityIndex);

        yield return null;

        // Position and comparePosX are set before this flag, so Update's first comparison uses the
        // saved city rather than 0.
        isInited = true;
    }

    #region Pricate Function

    private float GetFixPosXByCityIndex(int cityIndex)
    {
        // Example: cellSize.x 400 and spacing 20 put city 1 at 0 and city 3 at -(800 + 40) = -840;
        // higher cities lie further left.
        return -(gridLayoutGroup.cellSize.x * (cityIndex - 1) + gridLayoutGroup.spacing.x * (cityIndex - 1));
    }

    private Vector2 GetFixPosByCityIndex(int cityIndex)
    {
        // Keeps the current y so only the horizontal position changes.
        return new Vector2(GetFixPosXByCityIndex(cityIndex), content.anchoredPosition.y);
    }

    #endregion
}
