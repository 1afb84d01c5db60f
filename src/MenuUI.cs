/// <summary>
/// メニュー表示中のUI機能を持つクラス
/// </summary>

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Brimelin.Manager.Resource;
using Brimelin.Manager.UI;
using Brimelin.Class;
using Brimelin.Base;
using Brimelin.Manager.Sound;

/// <summary>
/// Menu panel built from the "menu" JSON resource, with one button per menu event that shows that
/// event's message when clicked. It has in and out animations and runs a callback after closing.
/// </summary>
public class MenuUI : MonoBehaviour
{
    private Animation uiAnim;

    [SerializeField]
    private GameObject baseNodeObj;
    [SerializeField]
    private Text messageText;

    public delegate void AfterUIOutFunc();
    private AfterUIOutFunc _afterUIOutFunc;

    private Dictionary<int, MenuEventClass> menuEventDic;

    private void Awake()
    {
        uiAnim = GetComponent<Animation>();
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void OnInit(AfterUIOutFunc afterUIOutFunc)
    {
        // Clears the background and scales both panels to zero, so the UIIn animation starts from
        // a hidden state.
        transform.GetChild(0).GetComponent<Image>().color = Color.clear;
        transform.GetChild(1).localScale = Vector3.zero;
        transform.GetChild(2).localScale = Vector3.zero;

        _afterUIOutFunc = afterUIOutFunc;

        menuEventDic = new Dictionary<int, MenuEventClass>();
        MenuEventClass[] menuEventList = ResourceManager.OnLoadResurce<MenuClass>(ResourceManager.ResurceEnum.JSON, "menu").menuEventList;
        for (int i = 0; i < menuEventList.Length; i++)
        {
            MenuEventClass menuEvent = menuEventList[i];
            // Dictionary.Add throws if two events share the same index.
            menuEventDic.Add(menuEvent.index, menuEvent);

            GameObject buttonObj = null;
            if (i == 0)
            {
                // The first event reuses the template node, and its message is the one shown at
                // first.
                buttonObj = baseNodeObj;
                messageText.text = menuEventDic[menuEvent.index].message;
            }
            else
            {
                buttonObj = Instantiate(baseNodeObj, baseNodeObj.transform.parent, false);
            }
            Button button = buttonObj.GetComponent<Button>();
            Animation menuEventAnim = buttonObj.GetComponent<Animation>();
            buttonObj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = menuEvent.title;

            // Clears listeners left on a reused template from an earlier OnInit, so one click
            // doesn't run twice.
            button.onClick.RemoveAllListeners();
            // menuEvent is declared inside the loop, so each listener captures its own event.
            button.onClick.AddListener(() =>
            {
                SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON);

                // Stopping first lets a quick second click restart the animation from the
                // beginning.
                if (menuEventAnim.isPlaying)
                {
                    menuEventAnim.Stop();
                }
                menuEventAnim.Play("ClickMenuEventButton");
                messageText.text = menuEventDic[menuEvent.index].message;
                // Resets the message position to zero each time a new message is shown.
                messageText.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            });
        }

        uiAnim.Play("UIIn");
    }

    /// <summary>
    /// 閉じるボタンを押した時の処理
    /// </summary>
    public void OnClickClose()
    {
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_CLOSE_BUTTON);

        // Only the animation starts here; the callback runs later through AnimUIOutCmpEvent.
        uiAnim.Play("UIOut");
    }

    /// <summary>
    /// UIが下がり切ったイベント処理
    /// </summary>
    public void AnimUIOutCmpEvent()
    {
        // Runs the callback given to OnInit; if it is null, nothing happens.
        if (_afterUIOutFunc != null)
        {
            _afterUIOutFunc();
        }
    }
}
