/*
 * Builds and refreshes one row per held character on the power-up screen, showing level, power and
 * a level-up button whose state depends on saved gold and a level cap of 100. OnInitUI greys out
 * the listed buttons and the status header, then runs InitCharactersUI as a coroutine. That
 * coroutine caches rows by character key, so later refreshes update the existing objects instead
 * of cloning new ones. A level-up click saves the new level and the reduced gold and starts the
 * header gold animation. The rows are refreshed again in the callback given to UIManager's
 * particle effect. The static isProccessing flag blocks further clicks until that refresh ends and
 * 0.3 seconds pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.UI;
using Brimelin.Manager.Sound;
public class PowerUpCanvas : MonoBehaviour
{
    /// <summary>
    /// Used directly as the first row and cloned under the same parent for every other row; rows
    /// are read by child index (0 icon, 3 level, 4 power, 5 level-up button, 6 price with a child
    /// image).
    /// </summary>
    public GameObject holdingCharaBaseNode;
    [SerializeField]
    private Sprite levelUpEnableSprite;
    [SerializeField]
    private Sprite levelUpUnEnableSprite;

    [Header("EnableSwitchCotent")]
    public StatusHeaderUI statusHeaderUI;
    [SerializeField]
    private Material grayScaleMat;
    [SerializeField]
    private Button[] grayScaleButtonList;

    /// <summary>
    /// Created lazily and never cleared here, so each character key keeps one row across every
    /// refresh.
    /// </summary>
    private Dictionary<string, GameObject> charaNodeObjDic;

    public IEnumerator OnInitUI()
    {
        // The grey-out set here is lifted in this class only by the tutorial callback in
        // OnInitTutorialUI.
        OnSwitchGrayScale(true);
        yield return InitCharactersUI();
    }

    public void OnSwitchGrayScale(bool isEnabled)
    {
        foreach (var grayScaleButton in grayScaleButtonList)
        {
            // Greyed buttons are made non-interactable as well as recoloured, and the header is
            // switched the same way.
            grayScaleButton.interactable = !isEnabled;
            grayScaleButton.image.material = isEnabled ? grayScaleMat : null;
        }
        statusHeaderUI.OnSwitchGrayScale(isEnabled);
    }

    public void OnInitTutorialUI()
    {
        UIManager.I.OnInitTutorialUI(transform.GetChild(0), () =>
        {
            OnSwitchGrayScale(false);
        });
    }

    ///<summary>
    /// 揃っているキャラUIをセットする処理
    ///</summary>
    private IEnumerator InitCharactersUI()
    {
        int[] holdingCharaKeyList = DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.HOLDING_CHARA_KEY_LIST);

        if (charaNodeObjDic == null)
        {
            charaNodeObjDic = new Dictionary<string, GameObject>();
        }

        for (int i = 0; i < holdingCharaKeyList.Length; i++)
        {
            string charaKey = holdingCharaKeyList[i].ToString();
            GameObject charaObj = null;

            if (charaNodeObjDic.ContainsKey(charaKey))//キャラオブジェクトがすでに存在している場合
            {
                charaObj = charaNodeObjDic[charaKey];
            }
            else//キャラオブジェクトがまだ存在していない場合
            {
                // A key not yet cached at index 0 takes the template itself; other new keys get a
                // clone with worldPositionStays false, so they keep their local layout under the
                // parent.
                charaObj = (i == 0) ? holdingCharaBaseNode : GameObject.Instantiate(holdingCharaBaseNode, holdingCharaBaseNode.transform.parent, false);
                // The icon is set only when the row is created, since a row's key never changes.
                charaObj.transform.GetChild(0).GetComponent<Image>().sprite = DataManager.CharaDic[charaKey].singleSprite;//セットしたキャラのアイコン
                charaNodeObjDic.Add(charaKey, charaObj);
            }
            var charaClass = DataManager.CharaDic[charaKey];
            int charaPrice = charaClass.CurrentPrice;
            int charaLevel = DataManager.OnGet<int>(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, charaKey);
            charaObj.transform.GetChild(3).GetComponent<Text>().text = charaLevel.ToString();
            charaObj.transform.GetChild(4).GetComponent<Text>().text = charaClass.CurrentPower.ToString("#,0");
            // Gold is re-read for each row, so every row is judged against the current saved
            // value.
            long gold = DataManager.OnGet<long>(DataManager.SaveKeyEnum.GOLD);
            // Example: with price 1,200 and level 37, gold 1,500 enables the button, gold 1,000
            // shows the disabled sprite, and level 100 takes the MAX branch whatever the gold.
            if (charaPrice <= gold && charaLevel < 100)//レベルアップボタン有効
            {
                charaObj.transform.GetChild(5).GetComponent<Image>().enabled = true;
                charaObj.transform.GetChild(5).GetComponent<Image>().sprite = levelUpEnableSprite;
                charaObj.transform.GetChild(5).GetComponent<Button>().interactable = true;
                // Old listeners are removed so refreshes don't stack handlers; each new closure
                // captures this pass's gold, price and level.
                charaObj.transform.GetChild(5).GetComponent<Button>().onClick.RemoveAllListeners();
                charaObj.transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Rechecks the captured values and the shared static flag, so a second tap
                    // during a level-up does nothing.
                    if (isProccessing || gold < charaPrice || charaLevel >= 100) { return; }
                    isProccessing = true;

                    Animation anim = charaObj.GetComponent<Animation>();
                    // Stopping before playing restarts the click animation from the start on rapid
                    // taps.
                    if (anim.IsPlaying("ClickLevelUp"))
                    {
                        anim.Stop("ClickLevelUp");
                    }
                    anim.Play("ClickLevelUp");

                    SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON, 1.0f, -1);

                    //キャラレベルセーブ
                    DataManager.OnSave(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, charaKey, ++charaLevel, false);
                    // The new gold is the captured gold minus the price, e.g. 1,500 − 1,200 saves
                    // 300.
                    DataManager.OnSave(DataManager.SaveKeyEnum.GOLD, gold - charaPrice, true);//ゴールドセーブ
                    // Goes through the PowerUpSceneMaker singleton's canvas rather than this
                    // instance and passes the gold from before the purchase.
                    StartCoroutine(PowerUpSceneMaker.I.powerUpCanvas.statusHeaderUI.OnGraduallySetGoldUI(gold));

                    UIManager.I.OnInitLerpParticleSystemObject(
                        UIManager.I.CurrentStatusHeaderUI.GoldText.transform.position, charaObj.transform.position, () =>
                            {
                                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_LEVEL_UP_BUTTON, 1.0f, -1);
                                if (anim.IsPlaying("ClickLevelUp"))
                                {
                                    anim.Stop("ClickLevelUp");
                                }
                                anim.Play("LevelUp");
                                // Rebuilding re-reads the saved level and gold, so every row's
                                // button state is recomputed; this rebuild is also what clears
                                // isProccessing.
                                StartCoroutine(InitCharactersUI());

                                // The tutorial advances only while the saved level-up tutorial
                                // flag is still false.
                                if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UPED))
                                {
                                    UIManager.I.tutorialUI.OnAdvanceTutorialEvent();
                                }
                            });
                });
                charaObj.transform.GetChild(6).GetComponent<Text>().text = charaPrice.ToString("#,0");
                charaObj.transform.GetChild(6).GetChild(0).GetComponent<Image>().enabled = true;
            }
            else//レベルアップボタン無効
            {
                //レベルMAX
                if (charaLevel >= 100)
                {
                    // Replaces the numeric level written above with MAX and hides the button and
                    // price.
                    charaObj.transform.GetChild(3).GetComponent<Text>().text = "MAX";
                    charaObj.transform.GetChild(5).GetComponent<Image>().enabled = false;
                    charaObj.transform.GetChild(6).GetComponent<Text>().text = "";
                    charaObj.transform.GetChild(6).GetChild(0).GetComponent<Image>().enabled = false;
                }
                //財力が足りないとき
                else
                {
                    charaObj.transform.GetChild(5).GetComponent<Image>().enabled = true;
                    charaObj.transform.GetChild(5).GetComponent<Image>().sprite = levelUpUnEnableSprite;
                    charaObj.transform.GetChild(6).GetComponent<Text>().text = charaClass.CurrentPrice.ToString("#,0");
                    charaObj.transform.GetChild(6).GetChild(0).GetComponent<Image>().enabled = true;
                }
                // Both disabled cases leave any earlier listener attached, but a non-interactable
                // button does not fire it.
                charaObj.transform.GetChild(5).GetComponent<Button>().interactable = false;
            }
            // Yields once per row, so rows fill in over successive frames.
            yield return null;
        }
        // The flag is true here only when the rebuild came from a click, and it is released 0.3
        // seconds after the last row.
        if (isProccessing)
        {
            yield return new WaitForSeconds(0.30f);
            isProccessing = false;
        }
    }

    /// <summary>
    /// Static, so the lock is shared by every instance of this class and starts false.
    /// </summary>
    private static bool isProccessing = false;
}
