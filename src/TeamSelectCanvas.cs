/*
 * Shows the saved team in fixed slots and a list of held characters, and lets the player rebuild
 * the team by picking characters in order. OnInitUI fills the team slots, then builds the
 * held-character rows, cloning holdingCharaBaseNode for each one after the first. Those rows'
 * Button components stay disabled until OnClickOrganization enters picking mode, which clears all
 * slots and zeroes the total. Each pick through SelectTeamCharaNode copies the row's sprite, level
 * and power text into the next slot and adds the power to TotalCost. After five picks the keys are
 * saved, the team is redrawn from saved data and picking mode ends. Pressing the button again
 * mid-pick cancels and restores the saved team.
 */
using System.Collections;
using System.Collections.Generic;
using Brimelin.Manager.Data;
using UnityEngine;
using UnityEngine.UI;
using Brimelin.Base;

using Brimelin.Class;
using Brimelin.Manager.Sound;

public class TeamSelectCanvas : MonoBehaviour
{
    /// <summary>
    /// Slots in team order; there must be at least as many as there are saved keys and at least
    /// five for picking.
    /// </summary>
    [SerializeField]
    private Transform[] teamCharaTfList;
    [SerializeField]
    private GameObject holdingCharaBaseNode;

    [Header("UI")]
    [SerializeField]
    private Text TotalCostText;
    [SerializeField]
    private Text OrganizationText;

    [Header("EnableSwitchCotent")]
    public StatusHeaderUI statusHeaderUI;
    [SerializeField]
    private Material grayScaleMat;
    [SerializeField]
    private Button[] grayScaleButtonList;

    private List<CharaNodeClass> holdingCharaNodeList;
    /// <summary>
    /// True only while picking; SelectTeamCharaNode ignores clicks when it is false.
    /// </summary>
    private bool isOrganizationing = false;
    private int totalCost;
    /// <summary>
    /// Holds picks in order and is recreated each time picking starts, so its count selects the
    /// next slot.
    /// </summary>
    private List<CharaNodeClass> selectCharaNodeList;
    /// <summary>
    /// The setter rewrites the label, so every += below also refreshes the text, e.g. 12500 shows
    /// as "総単価  12,500".
    /// </summary>
    private int TotalCost
    {
        get
        {
            return totalCost;
        }
        set
        {
            totalCost = value;
            TotalCostText.text = "総単価  " + totalCost.ToString("#,0");
        }
    }

    /// <summary>
    /// Pairs a row with its key string, which is parsed back to an int when the team is saved.
    /// </summary>
    private class CharaNodeClass
    {
        public string key;
        public GameObject obj;
    }

    public IEnumerator OnInitUI()
    {
        InitTeamtUI();
        yield return InitHoldingCharaListUI();
    }

    public void OnSwitchGrayScale(bool isEnabled)
    {
        foreach (var grayScaleButton in grayScaleButtonList)
        {
            grayScaleButton.interactable = !isEnabled;
            grayScaleButton.image.material = isEnabled ? grayScaleMat : null;
        }
        statusHeaderUI.OnSwitchGrayScale(isEnabled);
    }

    ///<summary>
    /// TeamUIを初期化
    ///</summary>
    private void InitTeamtUI()
    {
        // Resetting through the property clears the label before the loop sums each member's
        // CurrentPower.
        TotalCost = 0;

        //Team欄-DataManager保有キャラのセット
        int[] teamCharaKeyList = DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.TEAM_CHARA_KEY_LIST);
        for (int i = 0; i < teamCharaKeyList.Length; i++)
        {
            GameObject charaNodeObj = teamCharaTfList[i].gameObject;
            string charaKey = teamCharaKeyList[i].ToString();
            var charaClass = DataManager.CharaDic[charaKey];
            // The level is looked up by charaClass.key, while the dictionary lookup above uses the
            // saved int as a string.
            string charaLevel = DataManager.OnGet<int>(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, charaClass.key).ToString();
            SetCharaNodeObj(true, charaNodeObj, charaClass.singleSprite, charaLevel, charaClass.CurrentPower.ToString("#,0"));
            // Example: members with power 1,000 and 2,500 leave TotalCost at 3,500.
            TotalCost += charaClass.CurrentPower;
        }
    }

    ///<summary>
    /// 揃っているキャラUIをセットする処理
    ///</summary>
    private IEnumerator InitHoldingCharaListUI()
    {
        int[] holdingCharaKeyList = DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.HOLDING_CHARA_KEY_LIST);

        // The list is rebuilt from scratch on each call.
        holdingCharaNodeList = new List<CharaNodeClass>();
        //DataManager保有キャラのセット
        for (int i = 0; i < holdingCharaKeyList.Length; i++)
        {
            var charaClass = DataManager.CharaDic[holdingCharaKeyList[i].ToString()];
            // The first row reuses the template; the others are clones placed under the same
            // parent without keeping world position.
            var charaNodeObj = (i == 0) ? holdingCharaBaseNode : GameObject.Instantiate(holdingCharaBaseNode, holdingCharaBaseNode.transform.parent, false);
            var charaNode = new CharaNodeClass()
            {
                key = holdingCharaKeyList[i].ToString(),
                obj = charaNodeObj.gameObject
            };
            holdingCharaNodeList.Add(charaNode);
            SetCharaNodeObj(true, charaNodeObj, charaClass.singleSprite, DataManager.OnGet<int>(DataManager.SaveInitialKeyEnum.CHARA_LEVEL, charaClass.key).ToString(), charaClass.CurrentPower.ToString("#,0"));
            // The Button component is disabled so taps are ignored until picking mode enables it;
            // the listener is attached anyway.
            charaNodeObj.GetComponent<Button>().enabled = false;
            // Each closure captures its own charaNode, so a tap picks the row that was tapped.
            charaNodeObj.GetComponent<Button>().onClick.AddListener(() =>
             {
                 SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON, 1.0f, -1);
                 SelectTeamCharaNode(charaNode);
             });
            // One row per frame.
            yield return null;
        }
    }

    ///<summary>
    /// ユーザーキャラ編成機能
    ///</summary>
    private void SelectTeamCharaNode(CharaNodeClass charaNode)
    {
        if (!isOrganizationing) return;

        // A picked row becomes non-interactable so it can't be chosen twice in one round.
        charaNode.obj.GetComponent<Button>().interactable = false;
        selectCharaNodeList.Add(charaNode);
        //Team欄-カウントずつ、保有キャラ欄から該当キャラのセット
        GameObject charaNodeObj = teamCharaTfList[selectCharaNodeList.Count - 1].gameObject;
        SetCharaNodeObj(true, charaNodeObj, charaNode.obj.transform.GetChild(0).GetComponent<Image>().sprite, charaNode.obj.transform.GetChild(3).GetComponent<Text>().text, charaNode.obj.transform.GetChild(4).GetComponent<Text>().text);
        // Power is parsed back from the displayed text with commas removed, e.g. "12,500" gives
        // 12500.
        int power = int.Parse(charaNode.obj.transform.GetChild(4).GetComponent<Text>().text.Replace(",", ""));
        TotalCost += power;
        //5人セットしたら終了
        if (selectCharaNodeList.Count == 5)
        {
            DataManager.OnSave(DataManager.SaveKeyEnum.TEAM_CHARA_KEY_LIST,
                               new int[]{
                                        int.Parse(selectCharaNodeList[0].key),
                                        int.Parse(selectCharaNodeList[1].key),
                                        int.Parse(selectCharaNodeList[2].key),
                                        int.Parse(selectCharaNodeList[3].key),
                                        int.Parse(selectCharaNodeList[4].key)
                               }, true);
            // Redrawing from saved data also recomputes TotalCost from scratch.
            InitTeamtUI();
            isOrganizationing = false;
            ResetOrganizationText();
            // Makes every row interactable again but disables the Button components, since picking
            // is now off.
            foreach (var holdingCharaNode in holdingCharaNodeList)
            {
                holdingCharaNode.obj.GetComponent<Button>().interactable = true;
                holdingCharaNode.obj.GetComponent<Button>().enabled = isOrganizationing;
            }
        }

    }

    ///<summary>
    /// キャラノードにキャラ情報をセットする処理
    ///</summary>
    private void SetCharaNodeObj(bool isEnabled, GameObject charaNodeObj, Sprite charaSprite = null, string level = "", string power = "")
    {
        // Children 1 and 2 are only shown or hidden and never get new content here.
        charaNodeObj.transform.GetChild(0).GetComponent<Image>().enabled = isEnabled;
        charaNodeObj.transform.GetChild(1).GetComponent<Text>().enabled = isEnabled;
        charaNodeObj.transform.GetChild(2).GetComponent<Text>().enabled = isEnabled;
        charaNodeObj.transform.GetChild(3).GetComponent<Text>().enabled = isEnabled;
        charaNodeObj.transform.GetChild(4).GetComponent<Text>().enabled = isEnabled;
        // When hiding, the old sprite and text stay on the node and are just disabled.
        if (isEnabled)
        {
            charaNodeObj.transform.GetChild(0).GetComponent<Image>().sprite = charaSprite;
            charaNodeObj.transform.GetChild(3).GetComponent<Text>().text = level;
            charaNodeObj.transform.GetChild(4).GetComponent<Text>().text = power;
        }
    }

    private void ResetOrganizationText()
    {
        // The label reads "中断" while picking and "編成" otherwise.
        OrganizationText.text = isOrganizationing ? "中断" : "編成";
    }

    ///<summary>
    /// ユーザーキャラ編成機能ボタン押下
    ///</summary>
    public void OnClickOrganization()
    {
        if (!isOrganizationing)
        {
            isOrganizationing = true;
            TotalCost = 0;
        }
        else
        {
            isOrganizationing = false;
        }
        ResetOrganizationText();

        // Entering picking re-enables every row's taps; leaving disables them. Either way, rows
        // greyed by earlier picks become interactable again.
        foreach (var holdingCharaNode in holdingCharaNodeList)
        {
            holdingCharaNode.obj.GetComponent<Button>().interactable = true;
            holdingCharaNode.obj.GetComponent<Button>().enabled = isOrganizationing;
        }
        if (isOrganizationing)
        {
            SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON, 1.0f, -1);
            selectCharaNodeList = new List<CharaNodeClass>();
            // Hides every slot, not only the ones the saved team used.
            for (int i = 0; i < teamCharaTfList.Length; i++)
            {
                GameObject charaNodeObj = teamCharaTfList[i].gameObject;
                SetCharaNodeObj(false, charaNodeObj);
            }
        }
        else
        {
            SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_CLOSE_BUTTON, 1.0f, -1);
            // Cancelling discards partial picks and redraws the saved team, which also resets
            // TotalCost.
            InitTeamtUI();
        }
    }
}
