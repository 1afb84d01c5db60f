/*
 * Controls the title scene and the app's startup check. The scene reports ready at once on load,
 * and one frame after Start it turns on full-screen mode and initialises purchasing.
 * OnStartAppEssentialLoading opens the loading UI. Its first callback runs CheckAppEssential,
 * which marks a failure when there is no network and ends the loading UI either way. Its second
 * callback enables screen taps or shows an error dialog, depending on isAppEssentialFailure.
 */
using System.Collections;

using UnityEngine;

using Brimelin.Base;
using Brimelin.Manager.Game;
using Brimelin.Manager.IAP;
using Brimelin.Manager.SceneLoad;
using Brimelin.Manager.UI;
using Brimelin.Manager.ThirdParty;
using Brimelin.Utility;

namespace Brimelin.Controller.Maker
{
    /// <summary>
    /// Title scene maker.
    /// </summary>
    public class TitleSceneMaker : BaseSingletonMonoBehaviour<TitleSceneMaker>, ISceneMaker
    {
        /// <summary>
        /// The title canvas.
        /// </summary>
        [Header("Controller")]
        public TitleCanvas titleCanvas;

        /// <summary>
        /// アプリケーションのエッセンシャル失敗
        /// </summary>
        private bool isAppEssentialFailure;

        /// <summary>
        /// フレーム初回の更新.
        /// </summary>
        private IEnumerator Start()
        {
            // Waits one frame before switching the screen mode and starting IAP initialisation.
            yield return null;

            SystemUtility.FullScreenMode = true;

            IAPManager.I.OnInitializePurchasing();
        }

        /// <summary>
        /// ゲームシーンがロードされてら
        /// </summary>
        public void OnGameSceneLoaded()
        {
            // Re-applies the current screen size with fullscreen set to false, then reports the
            // scene ready without waiting for any canvas setup.
            Screen.SetResolution(Screen.width, Screen.height, false);

            SceneLoadManager.IsScenePrepareComplete = true;

            ThirdPartyManager.I.OnHideAdMobBanner();
        }

        /// <summary>
        /// ゲームステータスが切り替わった時
        /// </summary>
        public void OnGameEventSwitched()
        {
            titleCanvas.OnSetCautionTapEnabled();
        }

        /// <summary>
        /// アプリケーションへ必要なエッセンシャル読み込み開始.
        /// </summary>
        public void OnStartAppEssentialLoading()
        {
            // Reset on each attempt, so a failure from an earlier try does not carry over.
            isAppEssentialFailure = false;

            UIManager.I.OnInitLoadingUI(titleCanvas.transform.GetChild(0), delegate()
            {
                OnStartCheckAppEssential();
            }, delegate()
            {
                if (!isAppEssentialFailure)
                {
                    titleCanvas.OnSwitchScreenTapEnabled(true);
                }
                else
                {
                    titleCanvas.OnInstErrorDialog();
                }
            });
        }

        /// <summary>
        /// アプリケーションが必要なエッセンシャルのチェック開始.
        /// </summary>
        public void OnStartCheckAppEssential()
        {
            StartCoroutine(CheckAppEssential());
        }

        /// <summary>
        /// アプリケーションが必要なエッセンシャルの確認.
        /// </summary>
        private IEnumerator CheckAppEssential()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Set before the loading UI is ended, so the flag already reads true when loading
                // is reported finished.
                isAppEssentialFailure = true;

                UIManager.I.OnEndLoadingUI();

                yield break;
            }

            UIManager.I.OnEndLoadingUI();
        }
    }
}
