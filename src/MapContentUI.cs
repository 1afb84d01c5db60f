/// <summary>
/// 地図のコンテンツのUIの機能を持つクラス
/// </summary>

using System.Collections;

using UnityEngine;

using Brimelin.Manager.Resource;
using Brimelin.Manager.Data;
using Brimelin.Utility;

/// <summary>
/// Map screen that places a point and a connecting line for each opened city, scrolls the map
/// toward the target city, and walks the player character there one city at a time. City indices
/// are 1-based into DataManager.MapData.cityList. Points and the character sit at the negated
/// mapPos, while the map scrolls to the positive mapPos.
/// </summary>
public class MapContentUI : MonoBehaviour
{
    [SerializeField]
    private RectTransform mapImageRT;

    [SerializeField]
    private GameObject cityPointBaseObj;

    private readonly float mainCharaScale = 0.06f;

    //開放されている都市の数
    private int openedCityIndex;
    //次の遷移待ちの都市
    private int targetCityIndex;
    //プレイヤーのキャラ画像のアンカー
    private RectTransform mainCharaUIRT;
    //キャラが今いる都市
    private int currentMainCharaCityIndex;

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        //都市遷移のための地図スクロール処理
        if (targetCityIndex > 0)
        {
            // Each frame the Lerp with factor deltaTime*8 closes a fixed share of the remaining
            // gap, about 13% at 60 fps, so the scroll eases out as it nears the city.
            mapImageRT.anchoredPosition = Vector2.Lerp(mapImageRT.anchoredPosition, DataManager.MapData.cityList[targetCityIndex - 1].mapPos, Time.deltaTime * 8f);
        }

        if (mainCharaUIRT != null)
        {
            //キャラが進む都市を決める
            int CharaNextCity = 1;
            // Speed grows with the number of cities left to walk. At current 3 and target 6 it is
            // 200 + 300 = 500 units per second, and five times that when either index is 47.
            float moveSpeed = 200f + (Mathf.Abs(currentMainCharaCityIndex - targetCityIndex) * 100f);
            moveSpeed *= currentMainCharaCityIndex == 47 || targetCityIndex == 47 ? 5 : 1;

            if (currentMainCharaCityIndex == targetCityIndex)
            {
                CharaNextCity = currentMainCharaCityIndex;
            }
            else
            {
                // Only the adjacent city toward the target is aimed for, so the character passes
                // through every city in between.
                CharaNextCity = currentMainCharaCityIndex < targetCityIndex ? currentMainCharaCityIndex + 1 : currentMainCharaCityIndex - 1;
            }

            //キャラの地図上での位置
            if(Vector2.Distance(mainCharaUIRT.anchoredPosition, -DataManager.MapData.cityList[CharaNextCity - 1].mapPos) > 5f)
            {
                Vector2 normal = (-DataManager.MapData.cityList[CharaNextCity - 1].mapPos - mainCharaUIRT.anchoredPosition).normalized;

                //キャラ画像の向きの調整
                mainCharaUIRT.transform.localScale = normal.x >= 0 ? Vector3.one * mainCharaScale : new Vector3(-mainCharaScale, mainCharaScale, mainCharaScale);
                mainCharaUIRT.anchoredPosition += normal * Time.deltaTime * moveSpeed;

                Vector2 nextNormal = (-DataManager.MapData.cityList[CharaNextCity - 1].mapPos - mainCharaUIRT.anchoredPosition).normalized;
                // If both direction components keep their signs after the step, the city hasn't
                // been passed yet and the method returns. A sign flip means the character
                // overshot, so it falls through and snaps to the city.
                if (normal.normalized.x > 0f == nextNormal.normalized.x > 0f && normal.normalized.y > 0f == nextNormal.normalized.y > 0f)
                    return;
            }

            // Reached when the character is within 5 units, when it overshot, or when it is
            // already at the target, in which case it re-snaps every frame.
            mainCharaUIRT.anchoredPosition = -DataManager.MapData.cityList[CharaNextCity - 1].mapPos;
            currentMainCharaCityIndex = CharaNextCity;
        }
    }

    /// <summary>
    /// 次の都市に変えるための処理
    /// </summary>
    public void OnChangeCityIndex(int cityIndex) { targetCityIndex = cityIndex; }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public IEnumerator OnInitUI()
    {
        openedCityIndex = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CITY_INDEX);
        targetCityIndex = DataManager.OnGet<int>(DataManager.SaveKeyEnum.CURRENT_CITY_INDEX);

        for (int i = 0; i < openedCityIndex; i++)
        {
            // The template itself is used as the first point, and the rest are cloned under the
            // map.
            var cityPointObj = i > 0 ? Instantiate(cityPointBaseObj, mapImageRT.transform, false) : cityPointBaseObj;
            var cityPointRT = cityPointObj.GetComponent<RectTransform>();
            cityPointRT.anchoredPosition = -DataManager.MapData.cityList[i].mapPos;

            //地図上の線画像の調整
            if (i + 1 < openedCityIndex)
            {
                // Because points sit at negated positions, the direction toward the next point is
                // opposite to the mapPos direction, so 180 degrees is subtracted.
                cityPointRT.eulerAngles = Vector3.forward * (GetAim(DataManager.MapData.cityList[i].mapPos, DataManager.MapData.cityList[i + 1].mapPos) - 180);
                cityPointRT.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Abs(Vector2.Distance(DataManager.MapData.cityList[i].mapPos, DataManager.MapData.cityList[i + 1].mapPos) * 3.5f) - 25, 24);
            }
            else
            {
                // The last opened city has no next city, so its line is collapsed to zero size.
                cityPointRT.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            }

            yield return null;
        }

        //プレイヤーの初期化
        GameObject mainCharaObj = Instantiate(ResourceManager.OnLoadResurce<GameObject>(ResourceManager.ResurceEnum.UI_CHARACTER, "chara_multi_ui_1"), mapImageRT.transform, false);
        mainCharaUIRT = mainCharaObj.GetComponent<RectTransform>();
        // Moving it to the last sibling draws the character above all points and lines.
        mainCharaUIRT.transform.SetAsLastSibling();
        mainCharaUIRT.transform.localScale = Vector3.one * mainCharaScale;
        // Anchoring to the top-left corner (Vector2.up) with a centered pivot fixes where
        // anchoredPosition is measured from.
        mainCharaUIRT.anchorMin = Vector2.up;
        mainCharaUIRT.anchorMax = Vector2.up;
        mainCharaUIRT.pivot = Vector2.one * 0.5f;

        // Starting at the target city means there is no walk on first display.
        currentMainCharaCityIndex = targetCityIndex;
        mainCharaUIRT.anchoredPosition = -DataManager.MapData.cityList[currentMainCharaCityIndex - 1].mapPos;
    }

    /// <summary>
    /// 2点間の角度を取る処理
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2) {
        // Returns the angle from p1 toward p2 in degrees, within -180 to 180; for example (0,0) to
        // (0,1) gives 90.
        return Mathf.Atan2(p2.y - p1.y, p2.x - p1.x) * Mathf.Rad2Deg;
    }
}
