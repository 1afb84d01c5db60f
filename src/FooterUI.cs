/// <summary>
/// FOOTERのUIの機能をもつクラス
/// </summary>

using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using Brimelin.Base;
using Brimelin.Manager.Game;
using Brimelin.Manager.Mission;
using Brimelin.Manager.Data;
using Brimelin.Manager.Sound;
using Brimelin.Manager.UI;
using Brimelin.Manager.SceneLoad;

/// <summary>
/// Footer bar of buttons. At startup it sets its two notification badges, and it grays out buttons
/// on request. On each button click it plays the open sound and a click animation, then asks
/// GameManager to switch to the matching event with a single loading screen.
/// </summary>
public class FooterUI : MonoBehaviour
{
    /// <summary>
    /// Cached in OnInitUI, so the click handlers rely on OnInitUI having run first.
    /// </summary>
    private Animation uiAnim;

    [SerializeField]
    private NotificaitonUI missionNotificaitonUI, gachaNotificaitonUI;

    [Header("EnableSwitchCotent")]
    [SerializeField]
    private Material grayScaleMat;

    [SerializeField]
    private Button[] footerButtonList;

    /// <summary>
    /// Finishes in a single step through yield break, but is still a coroutine so callers can yield
    /// on it the same way as the other UI OnInitUI methods.
    /// </summary>
    public IEnumerator OnInitUI()
    {
        uiAnim = GetComponent<Animation>();

        // The mission badge shows whenever MissionManager reports a mission is available.
        missionNotificaitonUI.OnSwitchEnabled(MissionManager.I.IsGetEnableMission);
        // The gacha badge shows until the GACHA_EXCUTED save flag becomes true.
        gachaNotificaitonUI.OnSwitchEnabled(!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.GACHA_EXCUTED));

        yield break;
    }

    /// <summary>
    /// フッター全体のスイッチのオンオフ
    /// </summary>
    public void OnSwitchGrayScale(bool isEnabled)
    {
        // Applies the same state to every button in footerButtonList; an empty array changes
        // nothing.
        foreach (Button button in footerButtonList)
        {
            OnSwitchGrayScaleToTarget(isEnabled, button);
        }
    }

    /// <summary>
    /// 指定スイッチのオンオフ
    /// </summary>
    public void OnSwitchGrayScaleToTarget(bool isEnabled, Button targetButton)
    {
        // The flag is inverted: true makes the button non-interactable and draws it with
        // grayScaleMat, while false restores interaction and sets the material back to null.
        targetButton.interactable = !isEnabled;
        targetButton.image.material = isEnabled ? grayScaleMat : null;
    }

    /// <summary>
    /// チーム編成ボタンを押した時の処理
    /// </summary>
    public void OnClickTeamSelect()
    {
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_OPEN_BUTTON);

        uiAnim.Play("ClickTeamSelectButton");
        GameManager.OnSwitchEvent(GameManager.GameEventEnum.TEAM_SELECT, SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
    }

    /// <summary>
    /// パワーアップボタンを押した時の処理
    /// </summary>
    public void OnClickLevelUp()
    {
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_OPEN_BUTTON);

        uiAnim.Play("ClickLevelUpButton");

        // Until the TUTORIAL_LEVEL_UP_TRANSITION flag is saved as true, the click only advances
        // the tutorial and no scene switch happens.
        if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UP_TRANSITION))
        {
            UIManager.I.tutorialUI.OnAdvanceTutorialEvent();
        }
        else
        {
            GameManager.OnSwitchEvent(GameManager.GameEventEnum.POWER_UP, SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
        }
    }

    /// <summary>
    /// ミッションボタンを押した時の処理
    /// </summary>
    public void OnClickMission()
    {
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_OPEN_BUTTON);

        uiAnim.Play("ClickMissionButton");
        GameManager.OnSwitchEvent(GameManager.GameEventEnum.MISSION, SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
    }

    /// <summary>
    /// ガチャのボタンを押した時の処理
    /// </summary>
    public void OnClickGacha()
    {
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_OPEN_BUTTON);

        uiAnim.Play("ClickGachaButton");
        GameManager.OnSwitchEvent(GameManager.GameEventEnum.GACHA, SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
    }
}
