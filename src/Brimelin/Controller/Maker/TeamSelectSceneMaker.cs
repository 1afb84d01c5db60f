/*
 * Prepares the team-select scene. Loading starts a coroutine that waits for
 * TeamSelectCanvas.OnInitUI before setting SceneLoadManager.IsScenePrepareComplete, and the AdMob
 * banner is shown. Nothing happens after the event switch.
 */
using System.Collections;
using UnityEngine;

using Brimelin.Base;
using Brimelin.Manager.Game;
using Brimelin.Manager.SceneLoad;
using Brimelin.Manager.ThirdParty;

namespace Brimelin.Controller.Maker
{
    /// <summary>
    /// Team select scene maker.
    /// </summary>
    public class TeamSelectSceneMaker : BaseSingletonMonoBehaviour<TeamSelectSceneMaker>, ISceneMaker
    {
        /// <summary>
        /// The team select canvas.
        /// </summary>
        [Header("Controller")]
        public TeamSelectCanvas teamSelectCanvas;

        /// <summary>
        /// ゲームシーンがロードされてら.
        /// </summary>
        public void OnGameSceneLoaded()
        {
            StartCoroutine(CheckSceneEssential());

            ThirdPartyManager.I.OnShowAdMobBanner();
        }

        /// <summary>
        /// ゲームステータスが切り替わった時
        /// </summary>
        public void OnGameEventSwitched()
        {
        }

        /// <summary>
        /// teamSelectSceneのメッセージ受け取り
        /// </summary>
        private IEnumerator CheckSceneEssential()
        {
            // The loader sees the scene as ready only once this yield returns.
            yield return teamSelectCanvas.OnInitUI();

            //
            // ロードの完了
            //
            SceneLoadManager.IsScenePrepareComplete = true;
        }
    }
}
