/*
 * Prepares the mission scene. Loading starts a coroutine that waits for MissionCanvas.OnInitUI and
 * then sets SceneLoadManager.IsScenePrepareComplete, and the AdMob banner is shown. Nothing is
 * done after the event switch.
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
    /// Mission scene maker.
    /// </summary>
    public class MissionSceneMaker : BaseSingletonMonoBehaviour<MissionSceneMaker>, ISceneMaker
    {
        /// <summary>
        /// The mission canvas.
        /// </summary>
        [Header("Controller")]
        public MissionCanvas missionCanvas;

        /// <summary>
        /// ゲームシーンがロードされてら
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
        /// missionSceneのメッセージ受け取り
        /// </summary>
        private IEnumerator CheckSceneEssential()
        {
            // The ready flag is set only after the canvas coroutine has finished.
            yield return missionCanvas.OnInitUI();

            //
            // ロードの完了
            //
            SceneLoadManager.IsScenePrepareComplete = true;
        }
    }
}
