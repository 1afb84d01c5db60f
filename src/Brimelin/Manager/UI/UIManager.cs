/*
 * Creates the game's shared overlays from prefabs loaded through ResourceManager. Each overlay is
 * placed as the last child of a parent the caller gives, so it draws above its siblings, and is
 * set to be destroyed once its own close callback fires. Callers usually pass CurrentParent,
 * which, like CurrentStatusHeaderUI and the Otya update, switches on GameManager.CurrentGameEvent
 * to reach the active scene's canvas. The loading overlay is the only one kept as a single shared
 * instance; every other call creates a fresh overlay. Tutorial and talk overlays hide the AdMob
 * banner while open and bring it back on close, except in the BAITO event.
 */
using System;
using Brimelin.Base;
using Brimelin.Controller.Maker;
using Brimelin.Manager.Game;
using Brimelin.Manager.Resource;
using Brimelin.Manager.ThirdParty;
using UnityEngine;

namespace Brimelin.Manager.UI
{
    /// <summary>
    /// UIを管理
    /// </summary>
    public class UIManager : BaseSingletonMonoBehaviour<UIManager>
    {

        /// <summary>
        /// The single shared loading overlay. While it is non-null, further init calls add
        /// callbacks to it instead of creating a second one.
        /// </summary>
        GameObject loadingUIObject = null;
        /// <summary>
        /// Set by OnInitPurchaseUI and read again by that method's close lambda. That lambda reads
        /// this field when it runs, not when it is made, so the field must still point at the
        /// closing purchase overlay at that moment.
        /// </summary>
        [HideInInspector] public GameObject purchaseUIObject = null;
        /// <summary>
        /// Component of the most recent tutorial overlay. Each tutorial's close lambda destroys its
        /// own overlay, whatever this field refers to by then.
        /// </summary>
        [HideInInspector] public TutorialUI tutorialUI = null;
        /// <summary>
        /// Component of the most recent talk overlay. Each talk's close lambda destroys its own
        /// overlay, whatever this field refers to by then.
        /// </summary>
        [HideInInspector] public TalkUI talkUI = null;
        /// <summary>
        /// The latest dialog made by OnInitDialogUI. It is never cleared here, but once that dialog
        /// destroys itself, Unity's overloaded equality makes this reference compare equal to null.
        /// </summary>
        [HideInInspector] public GameObject CurrentDialogObject = null;

        /// <summary>
        /// LoadingUIのInit
        /// </summary>
        /// <param name="parent">親になるTransform</param>
        /// <param name="afterFadeInFunc">LoadingUIがフェードインした後に実行する処理</param>
        /// <param name="afterFadeOutFunc">LoadingUIがフェードアウトした後に実行する処理</param>
        public void OnInitLoadingUI(Transform parent, Action afterFadeInFunc = null, Action afterFadeOutFunc = null)
        {
            // The first call creates the overlay. Later calls made while it exists only register
            // more fade callbacks, so one loading screen serves loads that overlap.
            if (this.loadingUIObject == null)
            {
                // The loaded prefab must carry a LoadingUI component, because the result of
                // GetComponent is used without a null check.
                GameObject loadingUIResurce = ResourceManager.OnLoadResurce<GameObject>
                                                             (ResourceManager.ResurceEnum.UI_LOADING, "LoadingUI");
                this.loadingUIObject = Instantiate(loadingUIResurce, parent, false);
                LoadingUI loadingUI = loadingUIObject.GetComponent<LoadingUI>();
                // As the last sibling it is drawn in front of everything already under the parent.
                loadingUI.transform.SetAsLastSibling();
                loadingUI.OnInit(afterFadeInFunc, afterFadeOutFunc);
            }
            else
            {
                // In this branch the parent argument is ignored; the new callbacks are attached to
                // the overlay that already exists, wherever it sits.
                this.loadingUIObject.GetComponent<LoadingUI>().OnAddInit(afterFadeInFunc, afterFadeOutFunc);
            }
        }

        /// <summary>
        /// LoadingUIを削除し、LoadingUIを表示しているフラグをFlaseにする
        /// </summary>
        public void OnEndLoadingUI()
        {
            if (this.loadingUIObject != null)
            {
                // The reference is dropped only when OnEnd returns true. On false it stays set, so
                // the next OnInitLoadingUI goes to OnAddInit rather than creating a new overlay.
                if (this.loadingUIObject.GetComponent<LoadingUI>().OnEnd())
                {
                    this.loadingUIObject = null;
                }
            }
        }

        /// <summary>
        /// DialogUIのInit
        /// </summary>
        /// <param name="parent">親になるTransform</param>
        /// <param name="dialogType">ダイアログの種類</param>
        /// <param name="title">ダイアログのタイトル文字列</param>
        /// <param name="description">ダイアログの説明文字列</param>
        /// <param name="yesButtonLabel">YesButtonのラベル文字列</param>
        /// <param name="noButtonLabel">NoButtonのラベル文字列</param>
        /// <param name="yesClickFunc">YesButtonを押した時の処理</param>
        /// <param name="noClickFunc">NoButtonを押した時の処理</param>
        public void OnInitDialogUI(Transform parent, DialogUI.DialogEnum dialogType,
                                    string title, string description, string yesButtonLabel, string noButtonLabel = "",
                                    DialogUI.YesClickFunc yesClickFunc = null, DialogUI.NoClickFunc noClickFunc = null)
        {
            GameObject dialogUIResource = ResourceManager.OnLoadResurce<GameObject>
                                                         (ResourceManager.ResurceEnum.UI_DIALOG, "DialogUI");
            // Every call makes a new dialog, so two calls in a row stack two dialogs, with the
            // newer one on top and recorded in CurrentDialogObject.
            GameObject dialogUIObject = Instantiate(dialogUIResource, parent, false);
            this.CurrentDialogObject = dialogUIObject;
            dialogUIObject.transform.SetAsLastSibling();
            DialogUI dialogUI = dialogUIObject.GetComponent<DialogUI>();
            // The final lambda is DialogUI's close action. It destroys exactly this instance,
            // because it captures the local dialogUIObject rather than the field.
            dialogUI.OnInit(dialogType, title, description, yesButtonLabel, noButtonLabel, yesClickFunc, noClickFunc,
                                () =>
                                {
                                    Destroy(dialogUIObject);
                                });
        }

        /// <summary>
        /// PurchaseUIのInit
        /// </summary>
        /// <param name="parent">親になるTransform</param>
        public void OnInitPurchaseUI(Transform parent, PurchaseUI.AfterUIOutFunc _afterUIOutFunc)
        {
            GameObject purchaseUIResurce = ResourceManager.OnLoadResurce<GameObject>
                                                          (ResourceManager.ResurceEnum.UI_PURCHASE, "PurchaseUI");
            // Overwrites purchaseUIObject, so any earlier purchase overlay is no longer reachable
            // through the field.
            this.purchaseUIObject = Instantiate(purchaseUIResurce, parent, false);
            purchaseUIObject.transform.SetAsLastSibling();
            PurchaseUI purchaseUI = purchaseUIObject.GetComponent<PurchaseUI>();
            // Combining onto the caller's delegate runs the caller's code first and the destroy
            // last. A null argument just yields the destroy lambda on its own.
            _afterUIOutFunc += () =>
            {
                Destroy(this.purchaseUIObject);
            };
            purchaseUI.OnInit(_afterUIOutFunc);
        }

        /// <summary>
        /// TutorialUIのInit
        /// </summary>
        /// <param name="parent">親になるTransform</param>
        /// <param name="_afterUIOutFunc">TutorialUIがフェードアウトした後に実行する処理</param>
        public void OnInitTutorialUI(Transform parent, TutorialUI.AfterUIOutFunc _afterUIOutFunc)
        {
            // The banner is hidden before the tutorial appears and is restored by the close lambda
            // below.
            ThirdPartyManager.I.OnHideAdMobBanner();
            GameObject tutorialUIResurce = ResourceManager.OnLoadResurce<GameObject>
                                                          (ResourceManager.ResurceEnum.UI_TUTORIAL, "TutorialUI");
            GameObject tutorialUIObject = Instantiate(tutorialUIResurce, parent, false);
            tutorialUIObject.transform.SetAsLastSibling();
            tutorialUI = tutorialUIObject.GetComponent<TutorialUI>();
            _afterUIOutFunc += () =>
            {
                Destroy(tutorialUIObject);
                // In the BAITO event the banner stays hidden after the tutorial closes; in every
                // other event it is shown again.
                if (GameManager.CurrentGameEvent != GameManager.GameEventEnum.BAITO)
                {
                    ThirdPartyManager.I.OnShowAdMobBanner();
                }
            };
            // The coroutine runs on this manager, not on the tutorial object, so it stops if the
            // manager's GameObject is deactivated or destroyed.
            StartCoroutine(tutorialUI.OnInitUI(_afterUIOutFunc));
        }

        /// <summary>
        /// TalkUIのInit
        /// </summary>
        /// <param name="parent">親になるTransform</param>
        /// <param name="talkType">会話の種類</param>
        /// <param name="_afterUIOutFunc">会話が終わった後に実行する処理</param>
        public void OnInitTalkUI(Transform parent, TalkUI.TalkEnum talkType, TalkUI.AfterUIOutFunc _afterUIOutFunc,
                                    TalkUI.RunningUIFunc _runningUIFunc = null, string replaceWord = "")
        {
            // Same banner handling as the tutorial: hidden while the conversation is open,
            // restored on close except in BAITO.
            ThirdPartyManager.I.OnHideAdMobBanner();
            GameObject talkUIResurce = ResourceManager.OnLoadResurce<GameObject>
                                                      (ResourceManager.ResurceEnum.UI_TALK, "TalkUI");
            GameObject talkUIObject = Instantiate(talkUIResurce, parent, false);
            talkUIObject.transform.SetAsLastSibling();
            talkUI = talkUIObject.GetComponent<TalkUI>();
            // The caller's code runs before the destroy and the banner restore; the lambda destroys
            // this talk's own overlay even if the caller has opened the next one.
            _afterUIOutFunc += () =>
            {
                Destroy(talkUIObject);
                if (GameManager.CurrentGameEvent != GameManager.GameEventEnum.BAITO)
                {
                    ThirdPartyManager.I.OnShowAdMobBanner();
                }
            };
            if (talkUIObject == null) Debug.Log("talkUIObject is Null");
            if (talkUI == null) Debug.Log("talkUI is Null");
            // replaceWord and _runningUIFunc are passed through to TalkUI unchanged; the coroutine
            // belongs to this manager.
            StartCoroutine(talkUI.OnInitUI(talkType, _afterUIOutFunc, _runningUIFunc, replaceWord));
        }

        /// <summary>
        /// MenuUIのInit
        /// </summary>
        /// <param name="parent">親になるTransform</param>
        /// <param name="_afterUIOutFunc">MenuUIがフェードアウトした後に実行する処理</param>
        public void OnInitMenuUI(Transform parent, MenuUI.AfterUIOutFunc _afterUIOutFunc)
        {
            GameObject menuUIResurce = ResourceManager.OnLoadResurce<GameObject>
                                                      (ResourceManager.ResurceEnum.UI_MENU, "MenuUI");
            // Each menu call creates its own instance, so several menus can be open at once.
            GameObject menuUIObject = Instantiate(menuUIResurce, parent, false);
            menuUIObject.transform.SetAsLastSibling();
            MenuUI menuUI = menuUIObject.GetComponent<MenuUI>();
            // Captures the local menuUIObject, so each menu's close destroys only that menu, even
            // if several are open.
            _afterUIOutFunc += () =>
            {
                Destroy(menuUIObject);
            };
            menuUI.OnInit(_afterUIOutFunc);
        }

        /// <summary>
        /// LerpParticleSystemObjectのInit
        /// </summary>
        /// <param name="fromPos">スタート地点</param>
        /// <param name="toPos">ゴール地点</param>
        /// <param name="afterUIOutFunc">動き終わった後に実行する処理</param>
        public void OnInitLerpParticleSystemObject(Vector3 fromPos, Vector3 toPos,
                                                    LerpParticleSystemController.AfterUIOutFunc afterUIOutFunc)
        {
            GameObject lerpPSResurce = ResourceManager.OnLoadResurce<GameObject>
                                                      (ResourceManager.ResurceEnum.OBJECT, "LerpParticleSystem");
            // Unlike the overlays, the particle object goes under this manager's own parent rather
            // than a parent the caller gives, and it is not moved to the last sibling.
            GameObject lerpPSObject = Instantiate(lerpPSResurce, base.transform.parent, false);
            LerpParticleSystemController lerpPSController = lerpPSObject.GetComponent<LerpParticleSystemController>();
            afterUIOutFunc += () =>
            {
                Destroy(lerpPSObject);
            };
            // OnInitAtoB receives the caller's callback combined with the destroy, so the object
            // is removed right after that callback runs.
            lerpPSController.OnInitAtoB(fromPos, toPos, afterUIOutFunc);
        }

        /// <summary>
        /// 現在親を返す
        /// </summary>
        /// <value>The current parent.</value>
        public Transform CurrentParent
        {
            get
            {
                // Five scenes use the first child of their canvas transform as the overlay parent,
                // while BAITO uses its canvas's layer4. Any other event leaves the result null,
                // and a caller that passes null to Instantiate gets an object at the scene root.
                Transform parent = null;
                switch (GameManager.CurrentGameEvent)
                {
                    case GameManager.GameEventEnum.HOME:
                        // GetChild(0) throws if the canvas has no children, so each of these scene
                        // canvases needs at least one child.
                        parent = HomeSceneMaker.I.homeCanvas.transform.GetChild(0);
                        break;

                    case GameManager.GameEventEnum.TEAM_SELECT:
                        parent = TeamSelectSceneMaker.I.teamSelectCanvas.transform.GetChild(0);
                        break;

                    case GameManager.GameEventEnum.POWER_UP:
                        parent = PowerUpSceneMaker.I.powerUpCanvas.transform.GetChild(0);
                        break;

                    case GameManager.GameEventEnum.MISSION:
                        parent = MissionSceneMaker.I.missionCanvas.transform.GetChild(0);
                        break;

                    case GameManager.GameEventEnum.GACHA:
                        parent = GachaSceneMaker.I.gachaCanvas.transform.GetChild(0);
                        break;

                    case GameManager.GameEventEnum.BAITO:
                        parent = BaitoSceneMaker.I.baitoCanvas.layer4;
                        break;
                }
                return parent;
            }
        }

        /// <summary>
        /// 現在のStatusHeaderUIを返す
        /// </summary>
        /// <value>The current status header U.</value>
        public StatusHeaderUI CurrentStatusHeaderUI
        {
            get
            {
                // There is no BAITO case, so in BAITO and in any unlisted event this returns null,
                // and callers must handle that.
                StatusHeaderUI statusHeaderUI = null;
                switch (GameManager.CurrentGameEvent)
                {
                    case GameManager.GameEventEnum.HOME:
                        statusHeaderUI = HomeSceneMaker.I.homeCanvas.statusHeaderUI;
                        break;

                    case GameManager.GameEventEnum.TEAM_SELECT:
                        statusHeaderUI = TeamSelectSceneMaker.I.teamSelectCanvas.statusHeaderUI;
                        break;

                    case GameManager.GameEventEnum.POWER_UP:
                        statusHeaderUI = PowerUpSceneMaker.I.powerUpCanvas.statusHeaderUI;
                        break;

                    case GameManager.GameEventEnum.MISSION:
                        statusHeaderUI = MissionSceneMaker.I.missionCanvas.statusHeaderUI;
                        break;

                    case GameManager.GameEventEnum.GACHA:
                        statusHeaderUI = GachaSceneMaker.I.gachaCanvas.statusHeaderUI;
                        break;
                }
                return statusHeaderUI;
            }
        }

        #region OtyaUI

        /// <summary>
        /// 現在のシーンのStatusHeaderUIのOtyaUIを徐々に増やす（減らす）
        /// </summary>
        /// <param name="prevOtyaCount">Previous otya count.</param>
        public void OnGraduallySetOtyaUIByCurrentGameEvent(int prevOtyaCount)
        {
            // For the five header scenes this starts that header's OnGraduallySetOtyaUI as a
            // coroutine on this manager, passing prevOtyaCount along. Events not listed do
            // nothing.
            switch (GameManager.CurrentGameEvent)
            {
                case GameManager.GameEventEnum.HOME:
                    StartCoroutine(HomeSceneMaker.I.homeCanvas.statusHeaderUI.OnGraduallySetOtyaUI(prevOtyaCount));
                    break;
                case GameManager.GameEventEnum.TEAM_SELECT:
                    StartCoroutine(TeamSelectSceneMaker.I.teamSelectCanvas.statusHeaderUI.OnGraduallySetOtyaUI(prevOtyaCount));
                    break;
                case GameManager.GameEventEnum.POWER_UP:
                    StartCoroutine(PowerUpSceneMaker.I.powerUpCanvas.statusHeaderUI.OnGraduallySetOtyaUI(prevOtyaCount));
                    break;
                case GameManager.GameEventEnum.MISSION:
                    StartCoroutine(MissionSceneMaker.I.missionCanvas.statusHeaderUI.OnGraduallySetOtyaUI(prevOtyaCount));
                    break;
                case GameManager.GameEventEnum.GACHA:
                    StartCoroutine(GachaSceneMaker.I.gachaCanvas.statusHeaderUI.OnGraduallySetOtyaUI(prevOtyaCount));
                    break;

                case GameManager.GameEventEnum.BAITO:
                    // BAITO has no status header here; it calls failureUI.OnCallbackIAP instead,
                    // and prevOtyaCount is unused.
                    BaitoSceneMaker.I.baitoCanvas.failureUI.OnCallbackIAP();
                    break;
            }
        }

        #endregion

    }
}
