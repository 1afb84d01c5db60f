/*
 * Drives one tutorial stage as a sequence of data-driven events. OnInitUI resets the overlay and
 * loads the shared tutorial JSON once. It then picks the first stage whose save flag is still
 * false and shows that stage's first event. Each later call to OnAdvanceTutorialEvent, from a
 * screen tap or an animation, applies the next event's spotlight target, mask, tap hint, input
 * routing, animation and message. When the list runs out, the stage's flag is saved and the
 * caller's callback runs once; OnInitUI must run before any advance because it sets the list,
 * counter and callback.
 */
using Coffee.UIExtensions;
using Brimelin.Base;
using Brimelin.Class;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Data;
using Brimelin.Manager.Resource;
using Brimelin.Manager.Sound;
using Brimelin.Utility;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.ParticleSystem;
using ColorUtility = Brimelin.Utility.ColorUtility;

public class TutorialUI : MonoBehaviour
{
    /// <summary>
    /// Callback run once, after the last event of the stage has been passed.
    /// </summary>
    public delegate void AfterUIOutFunc();

    private Animation uiAnim;

    [Header("UnMask")]
    [SerializeField]
    private RectTransform unmaskImageRTf = null;
    [SerializeField]
    private Unmask unmask = null;
    [SerializeField]
    private Image unmaskImage = null;
    [SerializeField]
    private UnmaskRaycastFilter unmaskRaycast = null;

    [Header("UI")]
    [SerializeField]
    private RectTransform bkgRTf = null;
    [SerializeField]
    private Image bkgImage = null;
    [SerializeField]
    private Image characterIamge = null;
    [SerializeField]
    private Transform messageBalloonTf = null;
    [SerializeField]
    private Text messageText = null;
    [SerializeField]
    private Button screenButton = null;
    [SerializeField]
    private Text tapMessageText = null;

    /// <summary>
    /// Events of the chosen stage; the counter below is one past the index of the event on screen,
    /// so 0 means none has been shown yet.
    /// </summary>
    private TutorialEventClass[] currentTutoriaEventList;
    private int currentTutorialEventNumber;
    /// <summary>
    /// Save flag set to true when this stage finishes.
    /// </summary>
    private DataManager.SaveKeyEnum currentDataSaveKey;
    private AfterUIOutFunc _afterUIOutFunc;

    /// <summary>
    /// Static, so the tutorial JSON is loaded once and shared by every instance and every later
    /// stage.
    /// </summary>
    private static TutorialClass tutorialData = null;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Everything runs synchronously, because the coroutine reaches yield break on its first step.
    /// </summary>
    public IEnumerator OnInitUI(AfterUIOutFunc afterUIOutFunc)
    {
        if (uiAnim == null)
        {
            uiAnim = GetComponent<Animation>();
        }
        _afterUIOutFunc = afterUIOutFunc;

        // Start with the spotlight off and all input blocked; the first event applied below
        // decides what to turn on.
        SwitchUnmaskUIEnable(false);
        unmaskRaycast.enabled = false;
        screenButton.interactable = false;


        characterIamge.sprite = ResourceManager.OnLoadResurce<Sprite>(ResourceManager.ResurceEnum.SPRITE_CHARACTER, "chara_single_1");

        bkgImage.color = Color.clear;

        // Character, balloon and tap hint start hidden (transparent or scaled to zero) so the
        // event animations can bring them in.
        characterIamge.color = ColorUtility.Alpha;
        messageBalloonTf.localScale = Vector3.zero;
        tapMessageText.color = ColorUtility.Alpha;
        tapMessageText.enabled = false;

        currentTutorialEventNumber = 0;

        if (tutorialData == null)
        {
            tutorialData = ResourceManager.OnLoadResurce<TutorialClass>(ResourceManager.ResurceEnum.JSON, "tutorial");
        }

        // Stages are checked in a fixed order and the first unfinished one wins, mapping to
        // taskList entries 0 to 3; finishing one stage makes the next OnInitUI call start the
        // following one.
        if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED))
        {
            currentDataSaveKey = DataManager.SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED;
            currentTutoriaEventList = tutorialData.taskList[0].eventList;
        }
        else if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_BAITO_EXPLAINED))
        {
            currentDataSaveKey = DataManager.SaveKeyEnum.TUTORIAL_BAITO_EXPLAINED;
            currentTutoriaEventList = tutorialData.taskList[1].eventList;
        }
        else if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UP_TRANSITION))
        {
            currentDataSaveKey = DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UP_TRANSITION;
            currentTutoriaEventList = tutorialData.taskList[2].eventList;
        }
        else if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UPED))
        {
            currentDataSaveKey = DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UPED;
            currentTutoriaEventList = tutorialData.taskList[3].eventList;
        }

        OnAdvanceTutorialEvent();

        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_CHARA_FALLING, 1);
        yield break;
    }

    public void OnAdvanceTutorialEvent()
    {
        // With 3 events, calls 1 to 3 show events 0 to 2 and leave the counter at 3; the fourth
        // call fails this test and ends the stage.
        if (currentTutoriaEventList.Length > currentTutorialEventNumber)
        {
            currentTutorialEventNumber++;

            TutorialEventClass eventClass = currentTutoriaEventList[currentTutorialEventNumber - 1];

            // An unknown or empty target name yields null, so the mask keeps fitting the previous
            // event's target.
            if (GetRTfByFitTraget(eventClass.fitTarget) != null)
            {
                unmask.fitTarget = GetRTfByFitTraget(eventClass.fitTarget);
            }

            // String flags from the JSON count as true only for a case-insensitive "true"; empty
            // or any other value turns the feature off for this event.
            if (!string.IsNullOrEmpty(eventClass.unmaskEnabled))
            {
                SwitchUnmaskUIEnable(string.Equals(eventClass.unmaskEnabled.ToLower(), "true"));
            }
            else
            {
                SwitchUnmaskUIEnable(false);
            }


            tapMessageText.color = ColorUtility.Alpha;
            if (!string.IsNullOrEmpty(eventClass.tapMessageEnabled))
            {
                tapMessageText.enabled = string.Equals(eventClass.tapMessageEnabled.ToLower(), "true");
            }
            else
            {
                tapMessageText.enabled = false;
            }

            // "unmask" lets taps through only at the spotlight hole, "screen" makes the
            // whole-screen button advance the tutorial, and any other value blocks both, so only
            // an animation can move on.
            if (!string.IsNullOrEmpty(eventClass.raycastTarget))
            {
                if (string.Equals(eventClass.raycastTarget.ToLower(), "unmask"))
                {
                    unmaskRaycast.enabled = true;
                    screenButton.interactable = false;
                }
                else if (string.Equals(eventClass.raycastTarget.ToLower(), "screen"))
                {
                    unmaskRaycast.enabled = false;
                    screenButton.interactable = true;
                }
                else
                {
                    unmaskRaycast.enabled = false;
                    screenButton.interactable = false;
                }
            }
            else
            {
                unmaskRaycast.enabled = false;
                screenButton.interactable = false;
            }

            // Stopping the running clip first keeps a new event from continuing the previous one;
            // with no clip named, the UI stays where the last clip left it.
            if (uiAnim.isPlaying)
            {
                uiAnim.Stop();
            }

            if (!string.IsNullOrEmpty(eventClass.animation))
            {
                uiAnim.Play(eventClass.animation);
            }

            // An empty message keeps the previous text in the balloon.
            if (!string.IsNullOrEmpty(eventClass.message))
            {
                messageText.text = eventClass.message;
            }


        }
        else
        {
            AllTutorialEventEnd();
        }
    }

    private void SwitchUnmaskUIEnable(bool isEnabled)
    {
        unmaskImage.enabled = isEnabled;
        unmask.enabled = isEnabled;
    }

    /// <summary>
    /// Maps JSON target names to rectangles owned by scene singletons, so those scenes must be
    /// loaded; the city-button case also re-enables touch on the city scroll view on every lookup.
    /// </summary>
    private RectTransform GetRTfByFitTraget(string fitTarget)
    {
        RectTransform fitRtf = null;
        switch (fitTarget)
        {
            case "mapSelectCityButton":
                fitRtf = HomeSceneMaker.I.homeCanvas.selectCityNodeRTf;
                HomeSceneMaker.I.homeCanvas.selectCityScrollViewUI.IsTouchEnabled = true;
                break;
            case "mapSelectPlayButton":
                fitRtf = HomeSceneMaker.I.homeCanvas.playButtonRTf;
                break;
            case "baitoExplainHeaderBkg":
                fitRtf = BaitoSceneMaker.I.baitoCanvas.laneFieldRTf;
                break;
            case "baitoExplainPriceBoard":
                fitRtf = BaitoSceneMaker.I.baitoCanvas.targetPriceBoardRtf;
                break;
            case "homeLevelUpButton":
                fitRtf = HomeSceneMaker.I.homeCanvas.levelUpButtonRTf;
                break;
            case "levelUpButton":
                fitRtf = PowerUpSceneMaker.I.powerUpCanvas.holdingCharaBaseNode.GetComponent<RectTransform>();
                break;

        }
        return fitRtf;
    }

    private void AllTutorialEventEnd()
    {
        // Clearing the callback after calling it makes repeated end calls do nothing, so the flag
        // is saved and the caller notified once.
        if (_afterUIOutFunc != null)
        {
            if (!DataManager.OnGet<bool>(currentDataSaveKey))
            {
                DataManager.OnSave(currentDataSaveKey, true, true);
            }

            _afterUIOutFunc();
            _afterUIOutFunc = null;
        }
    }

    public void OnClickScreen()
    {
        SoundManager.I.OnPlay(SoundManager.SoundEnum.SE_SELECT_BUTTON, 1);

        // Disabled before advancing so a quick second tap cannot skip an event; the next event
        // turns it back on only if its raycastTarget is "screen".
        screenButton.interactable = false;
        OnAdvanceTutorialEvent();
    }

    /// <summary>
    /// Private and not bound to a button; an animation event on a clip can call it by name to
    /// advance without a tap.
    /// </summary>
    private void AnimForceAdvanceTutorialEvent()
    {
        OnAdvanceTutorialEvent();
    }
}
