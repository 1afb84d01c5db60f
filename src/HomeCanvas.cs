/*
 * Runs the home screen: it starts the child UI panels, pays out the reward from the latest
 * part-time job ("baito"), and then moves the player on through tutorials, new-city and
 * map-cleared talks, and an app review prompt. Every reward path saves the new gold total first,
 * then shows a dialog or talk. Confirming it plays a particle effect that flies from that UI to
 * the gold text in the header, and the header counts up from the old amount. Most paths end by
 * calling OnSwitchGrayScale(false), which lifts the gray scale and touch lock that OnInitUI sets
 * at start-up.
 */
using UnityEngine;
using System.Collections;
using Brimelin.Manager;
using Brimelin.Manager.Data;
using Brimelin.Manager.UI;
using Brimelin.Manager.SceneLoad;
using Brimelin.Manager.Game;
using Brimelin.Manager.Sound;
using Brimelin.Manager.ThirdParty;
using Brimelin.Utility;
using Brimelin.Base;

/// <summary>
/// Holds references to the home screen's panels and to the buttons the tutorial points at, and
/// routes reward, tutorial and progress checks through the shared UIManager and DataManager
/// singletons.
/// </summary>
public class HomeCanvas : MonoBehaviour
{
    private Animation uiAnim;

    [Header("SceneMaker")]
    public SelectCityScrollViewUI selectCityScrollViewUI;
    [SerializeField] MapContentUI mapContentUI;
    public StatusHeaderUI statusHeaderUI;
    [SerializeField] FooterUI footerUI;
    [SerializeField] BackgroundRepeatUI bkgRepeatUI;

    [Header("UI For Tutorial")]
    public RectTransform selectCityNodeRTf;
    public RectTransform playButtonRTf;
    public RectTransform levelUpButtonRTf;

    /// <summary>
    /// UIの初期化
    /// </summary>
    public IEnumerator OnInitUI()
    {
        uiAnim = GetComponent<Animation>();

        // Each child's initialisation coroutine runs to completion before the next one starts, so
        // the city list, the map and then the footer are ready in that order.
        yield return selectCityScrollViewUI.OnInitUI();
        yield return mapContentUI.OnInitUI();
        yield return footerUI.OnInitUI();

        bkgRepeatUI.OnSetRepeateType(BackgroundRepeatUI.RepeatEnum.UP_RIGHT);

        // The screen starts gray and city selection starts locked; a later reward or tutorial flow
        // has to call OnSwitchGrayScale(false) to unlock it.
        OnSwitchGrayScale(true);
    }

    /// <summary>
    /// ばいとの報酬付与関連のダイアログUIを開く
    /// </summary>
    public void OnInstBaitoReward()
    {
        // The normal reward is saved before any dialog opens, so gold is credited even if the
        // player never confirms. With 1,000 gold and a TotalPrice of 300, 1,300 is saved and shown
        // as the new amount.
        long prevGold = DataManager.OnGet<long> (DataManager.SaveKeyEnum.GOLD);
        long currentGold = prevGold + DataManager.LatestBaitoData.TotalPrice;

        DataManager.OnSave(DataManager.SaveKeyEnum.GOLD, currentGold, true);
       
        // Until the level-up tutorial flag is set, the player gets a one-button dialog that leads
        // into the tutorial and then the power-up scene. After that, the dialog offers a second
        // choice that doubles the reward by watching a video.
        if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UP_TRANSITION)) 
        {
            UIManager.I.OnInitDialogUI(
               transform.GetChild(0),
               DialogUI.DialogEnum.SUBMIT,
               "ばいと報酬が付与されます",
               "￥" + prevGold.ToString("#,0") + "\n↓\n￥" + currentGold.ToString("#,0"),
               "わかった",
               "",
               () =>
               {
                   UIManager.I.OnInitLerpParticleSystemObject(
                       UIManager.I.CurrentDialogObject.transform.position,
                       UIManager.I.CurrentStatusHeaderUI.GoldText.transform.position,
                      () =>
                      {
                          StartCoroutine(statusHeaderUI.OnGraduallySetGoldUI(prevGold));
                          // The tutorial's completion callback switches the game to the power-up
                          // event, which loads a single scene.
                          UIManager.I.OnInitTutorialUI (
                              transform.GetChild(0),
                              () =>
                              {
                                  GameManager.OnSwitchEvent(GameManager.GameEventEnum.POWER_UP, SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
                              }
                          );
                           // Only the level-up button in the footer is taken out of gray scale,
                           // which steers the player to it during the tutorial.
                           footerUI.OnSwitchGrayScaleToTarget (false, levelUpButtonRTf.GetComponent<UnityEngine.UI.Button> ());
                      }
                  );
               },
               null
           );
        } 
        else 
        {
            UIManager.I.OnInitDialogUI(
               UIManager.I.CurrentParent,
               DialogUI.DialogEnum.SELECT,
               "ばいと報酬が付与されます",
               "￥" + prevGold.ToString("#,0") + "\n↓\n￥" + currentGold.ToString("#,0"),
               "わかった",
               "報酬2倍\n動画を観る",
               () =>
               {
                   UIManager.I.OnInitLerpParticleSystemObject(
                       UIManager.I.CurrentDialogObject.transform.position,
                       UIManager.I.CurrentStatusHeaderUI.GoldText.transform.position,
                      () =>
                      {
                          StartCoroutine(statusHeaderUI.OnGraduallySetGoldUI(prevGold));
                          // Passing true lets the new-city check go on to the review prompt after
                          // its talk closes.
                          CheckCityProcess (true);
                      }
                  );
               },
               () =>
               {
                   ThirdPartyManager.I.OnPlayAdMobRewardMovie
                   (
                       () =>
                       {
                           // Overwrites the captured currentGold, so the saved total becomes
                           // prevGold plus twice the price rather than adding to the amount
                           // already saved. With 1,000 gold and a price of 300, 1,300 becomes
                           // 1,600.
                           currentGold = prevGold + DataManager.LatestBaitoData.TotalPrice * 2;

                           DataManager.OnSave(DataManager.SaveKeyEnum.GOLD, currentGold, true);

                           UIManager.I.OnInitDialogUI(
                           UIManager.I.CurrentParent,
                           DialogUI.DialogEnum.SUBMIT,
                           "2倍のばいと報酬が付与されます",
                           "￥" + prevGold.ToString("#,0") + "\n↓\n￥" + currentGold.ToString("#,0"),
                           "わかった",
                           "",
                           () =>
                           {
                               UIManager.I.OnInitLerpParticleSystemObject(
                                   UIManager.I.CurrentDialogObject.transform.position,
                                   UIManager.I.CurrentStatusHeaderUI.GoldText.transform.position,
                                  () =>
                                  {
                                      StartCoroutine(statusHeaderUI.OnGraduallySetGoldUI(prevGold));
                                      CheckCityProcess(true);
                                  }
                              );
                           },
                           null
                       );
                       },
                   () =>
                   {
                       // When the video fails, the normal reward saved earlier stays in place, and
                       // the dialog shows that same currentGold value.
                       UIManager.I.OnInitDialogUI(
                           UIManager.I.CurrentParent,
                           DialogUI.DialogEnum.SUBMIT,
                           "動画の再生に失敗しました",
                           "通常のバイト報酬が付与されます。" + "\n" + "￥" + prevGold.ToString("#,0") + "\n↓\n￥" + currentGold.ToString("#,0"),
                           "わかった",
                           "",
                           () =>
                           {
                               UIManager.I.OnInitLerpParticleSystemObject(
                                   UIManager.I.CurrentDialogObject.transform.position,
                                   UIManager.I.CurrentStatusHeaderUI.GoldText.transform.position,
                                  () =>
                                  {
                                      StartCoroutine(statusHeaderUI.OnGraduallySetGoldUI(prevGold));
                                      CheckCityProcess(true);
                                  }
                              );
                           },
                           null
                       );
                   },
                   () =>
                   {
                       // The third callback given to the ad call only lifts the gray scale and the
                       // touch lock, and shows no dialog.
                       OnSwitchGrayScale(false);
                   }
                       );
               }
           );
        }
    }

    /// <summary>
    /// ばいと失敗時の報酬付与のトークUIを開く
    /// </summary>
    public void OnInstBaitoFailureReward()
    {
        long prevGold = DataManager.OnGet<long>(DataManager.SaveKeyEnum.GOLD);
        // The failure reward still adds the full TotalPrice to gold before the talk opens.
        DataManager.OnSave (DataManager.SaveKeyEnum.GOLD, prevGold + DataManager.LatestBaitoData.TotalPrice, false);

        // In the failure talk, the first callback moves the game to the power-up scene. The second
        // callback runs the gold particle effect, which flies from the talk UI to the header.
        UIManager.I.OnInitTalkUI(
                                     transform.GetChild(0),
                                     TalkUI.TalkEnum.BAITO_FAILURE,
                       () =>
                           {
                               GameManager.OnSwitchEvent(GameManager.GameEventEnum.POWER_UP, SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
                           },
                       () =>
                           {
                               UIManager.I.OnInitLerpParticleSystemObject(
                                    UIManager.I.talkUI.transform.position,
                                    UIManager.I.CurrentStatusHeaderUI.GoldText.transform.position,
                                    () =>
                                    {
                                        StartCoroutine(statusHeaderUI.OnGraduallySetGoldUI(prevGold));
                                    }
                               );
                           },
                       ""
                       );
        // The level-up button is ungrayed straight after the talk opens, not inside one of its
        // callbacks.
        footerUI.OnSwitchGrayScaleToTarget (false, levelUpButtonRTf.GetComponent<UnityEngine.UI.Button> ());
    }

    /// <summary>
    /// ばいとへ遷移するチュートリアルUIを開く
    /// </summary>
    public void OnInitTutorialBaitoTransitionUI()
    {
        UIManager.I.OnInitTutorialUI(
            transform.GetChild(0),
            () =>
            {
                // The BGM is stopped over 0.5 before the scene switch to the baito event.
                SoundManager.I.OnStopBGM(0.5f);

                GameManager.OnSwitchEvent(GameManager.GameEventEnum.BAITO, SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
            }
        );
    }

    /// <summary>
    /// 各種UIドキュメントのグレイスケール処理
    /// </summary>
    /// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
    public void OnSwitchGrayScale(bool isEnabled)
    {
        // Until both tutorial flags are saved, the header and the footer stay gray whatever value
        // is passed, but the city list's touch lock still follows isEnabled.
        if (!DataManager.OnGet<bool> (DataManager.SaveKeyEnum.TUTORIAL_BAITO_EXPLAINED) || !DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UP_TRANSITION))
        {
            statusHeaderUI.OnSwitchGrayScale(true);
            footerUI.OnSwitchGrayScale(true);
        }
        else
        {
            statusHeaderUI.OnSwitchGrayScale(isEnabled);
            footerUI.OnSwitchGrayScale(isEnabled);
        }

        // Gray scale and touch are opposite: enabling gray scale disables touch on the city scroll
        // view.
        selectCityScrollViewUI.IsTouchEnabled = !isEnabled;
    }

    /// <summary>
    /// 初めて入った街のチェック
    /// </summary>
    private void CheckCityProcess (bool isReviewCheckEnabled) 
    {
        // Both values come from saved progress: the index of the newest opened city and how many
        // stores are open in it.
        int cityIndex = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CITY_INDEX);
        int storeCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT);

        // A store count of zero in any city past the first means a new city has just opened. With
        // cityIndex 3, the talk receives the name at cityList[2], since the list index is one
        // lower.
        if (cityIndex > 1 && storeCount == 0) 
        {
            UIManager.I.OnInitTalkUI(
                transform.GetChild(0), 
                TalkUI.TalkEnum.NEXT_CITY, 
                () =>
                {
                    // The review prompt is only reached from here, and only when the caller asks
                    // for it. Otherwise the screen is unlocked directly.
                    if (isReviewCheckEnabled)
                        CheckReviewProcess();
                    else
                        OnSwitchGrayScale(false);
                },
                null, 
                DataManager.MapData.cityList[cityIndex - 1].cityName
            );
        }
        else if (cityIndex == 47 && storeCount == 10) 
        {
            UIManager.I.OnInitTalkUI(
                transform.GetChild(0),
                TalkUI.TalkEnum.JAPAN_MAP_CLEARED,
                () =>
                {
                    OnSwitchGrayScale(false);
                },
                null,
                ""
            );
        }
        else 
            OnSwitchGrayScale(false);
    }

    /// <summary>
    /// アプリのレビュー依頼のチェック
    /// </summary>
    private void CheckReviewProcess()
    {
        int cityIndex = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CITY_INDEX);
        int storeCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT);

        // Once a review has been recorded, the prompt is never shown again.
        if (DataManager.OnGet<bool>(DataManager.SaveKeyEnum.APP_REVIEWED))
        {
            OnSwitchGrayScale(false);
        }
        else
        {
            // The prompt appears only on the first visit to an even-numbered city past the first,
            // so cities 2, 4 and 6 qualify but 3 does not.
            if (cityIndex > 1 && cityIndex % 2 == 0 && storeCount == 0)
            {
                if (PluginUtility.IsCanReviewInApp)
                {
                    // On iOS the native review request is made at once and APP_REVIEWED is not
                    // saved, so later qualifying cities request it again.
                    if (SystemUtility.IsIOS)
                    {
                        OnSwitchGrayScale(false);
                        PluginUtility.OnAppReview();
                    }
                    else
                    {
                        // On other platforms a two-button dialog asks first. Only accepting saves
                        // APP_REVIEWED, and choosing "later" leaves the prompt active for the next
                        // qualifying city.
                        UIManager.I.OnInitDialogUI(
                                   UIManager.I.CurrentParent,
                                   DialogUI.DialogEnum.SELECT,
                                   "レビューのお願い",
                                   "高評価のレビューを頂けると" + "\n" + "励みになります！",
                                   "レビューする",
                                   "あとで",
                                   () =>
                                   {
                                       DataManager.OnSave(DataManager.SaveKeyEnum.APP_REVIEWED, true, true);
                                       OnSwitchGrayScale(false);
                                       PluginUtility.OnAppReview();
                                   },
                                   () =>
                                   {
                                       OnSwitchGrayScale(false);
                                   }
                               );
                    }
                }
                else
                    OnSwitchGrayScale(false);
            }
            else
                OnSwitchGrayScale(false);
        }
    }
}
