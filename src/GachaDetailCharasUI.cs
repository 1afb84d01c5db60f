/// <summary>
/// ガチャシーンのコンテンツのUIの機能をもつクラス
/// </summary>

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Class;

/// <summary>
/// Builds the gacha detail list with one node per character the player doesn't hold, followed by
/// three currency rows. It reuses existing siblings of the template node before instantiating new
/// ones, and copies each entry's sprite onto an image behind the door.
/// </summary>
public class GachaDetailCharasUI : MonoBehaviour
{
    [Header("UI")]
    [SerializeField]
    private GameObject charaBaseNodeObj;

    [SerializeField]
    private Transform doorBkfCharaParent;

    /// <summary>
    /// Holds only character nodes, keyed by the same keys as unHoldingCharaDic, so
    /// OnHideCharaNodeObj cannot hide the currency rows.
    /// </summary>
    private Dictionary<string, GameObject> charaNodeObjDic;

    public IEnumerator OnInitUI()
    {
        // Recreated on each run, so keys from an earlier call are forgotten, while nodes already
        // under the parent stay and are reused by slot index.
        charaNodeObjDic = new Dictionary<string, GameObject>();
        charaBaseNodeObj.SetActive(false);

        // Every door image starts hidden and only the ones assigned below become visible again;
        // GetComponentsInChildren also includes an Image on doorBkfCharaParent itself.
        foreach(Image image in doorBkfCharaParent.GetComponentsInChildren<Image>())
        {
            image.enabled = false;
        }

        // One slot counter shared by both loops, so the currency rows continue after the character
        // nodes; with 4 characters they take slots 4, 5 and 6.
        int nodeCount = 0;
        foreach (string charaKey in GachaSceneMaker.I.unHoldingCharaDic.Keys)
        {
            CharaClass charaClass = GachaSceneMaker.I.unHoldingCharaDic[charaKey];

            GameObject nodeObj = null;
            // Reuses the sibling at this slot if there is one, and the hidden template itself can
            // be such a sibling and gets reactivated. Otherwise the template is cloned under the
            // same parent.
            if (charaBaseNodeObj.transform.parent.childCount > nodeCount)
            {
                nodeObj = charaBaseNodeObj.transform.parent.GetChild(nodeCount).gameObject;
            }
            else
            {
                nodeObj = GameObject.Instantiate(charaBaseNodeObj, charaBaseNodeObj.transform.parent, false);
            }
            nodeObj.transform.GetChild(0).GetComponent<Image>().sprite = charaClass.singleSprite;
            // The format "#,0" adds group separators, so 12345 becomes "12,345".
            nodeObj.transform.GetChild(2).GetComponent<Text>().text = charaClass.powerMin.ToString("#,0");
            nodeObj.SetActive(true);
            charaNodeObjDic.Add(charaKey, nodeObj);

            Image targetImage = null;
            // For slots past the number of door images, a random one is picked with Random.Range,
            // whose upper bound is exclusive, so an earlier sprite may be overwritten.
            if (doorBkfCharaParent.childCount > nodeCount)
            {
                targetImage = doorBkfCharaParent.GetChild(nodeCount).GetComponent<Image>();
            }
            else
            {
                targetImage = doorBkfCharaParent.GetChild(Random.Range(0, doorBkfCharaParent.childCount)).GetComponent<Image>();
            }
            targetImage.sprite = charaClass.singleSprite;
            targetImage.enabled = true;

            nodeCount++;
            // Yielding after each node spreads the list building over several frames.
            yield return null;
        }

        string[] kobanDescriptionList = new string[] {"大量の小判", "小判の束", "小判数枚"};
        Sprite[] kobanImageList = new Sprite[] { GachaSceneMaker.I.gachaCanvas.kobanBoxSprite, GachaSceneMaker.I.gachaCanvas.kobanBundleSprite, GachaSceneMaker.I.gachaCanvas.kobanSprite };
        // Both arrays are indexed by the same i, so their order pairs each sprite with its
        // description.
        for (int i = 0; i < 3; i++)
        {
            GameObject nodeObj = null;
            if (charaBaseNodeObj.transform.parent.childCount > nodeCount)
            {
                nodeObj = charaBaseNodeObj.transform.parent.GetChild(nodeCount).gameObject;
            }
            else
            {
                nodeObj = GameObject.Instantiate(charaBaseNodeObj, charaBaseNodeObj.transform.parent, false);
            }
            nodeObj.transform.GetChild(0).GetComponent<Image>().sprite = kobanImageList[i];
            nodeObj.transform.GetChild(1).GetComponent<Text>().text = kobanDescriptionList[i];
            // Child 2 holds the formatted power for characters, so it is blanked for currency
            // rows.
            nodeObj.transform.GetChild(2).GetComponent<Text>().text = "";
            nodeObj.SetActive(true);

            Image targetImage = null;
            if (doorBkfCharaParent.childCount > nodeCount)
            {
                targetImage = doorBkfCharaParent.GetChild(nodeCount).GetComponent<Image>();
            }
            else
            {
                targetImage = doorBkfCharaParent.GetChild(Random.Range(0, doorBkfCharaParent.childCount)).GetComponent<Image>();
            }
            targetImage.sprite = kobanImageList[i];
            targetImage.enabled = true;

            nodeCount++;
            yield return null;
        }
    }

    /// <summary>
    /// キャラノードを非表示にするメソッド
    /// </summary>
    public void OnHideCharaNodeObj(string charaKey)
    {
        // A key that isn't in the dictionary is ignored.
        if (charaNodeObjDic.ContainsKey(charaKey))
        {
            charaNodeObjDic[charaKey].SetActive(false);
        }
    }
}
