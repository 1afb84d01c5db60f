/*
 * Prepares the power-up scene. The load coroutine waits for PowerUpCanvas.OnInitUI and then flags
 * the scene ready. After the event switch, the level-up tutorial is shown while its saved flag is
 * false; otherwise OnSwitchGrayScale(false) is called. No banner call is made here.
 */
using System.Collections;

using UnityEngine;

using Brimelin.Base;
using Brimelin.Manager.Data;
using Brimelin.Manager.SceneLoad;

namespace Brimelin.Controller.Maker
{
    /// <summary>
    /// Power up scene maker.
    /// </summary>
    public class PowerUpSceneMaker : BaseSingletonMonoBehaviour<PowerUpSceneMaker>, ISceneMaker
    {
        /// <summary>
        /// The power up canvas.
        /// </summary>
        [Header("Controller")]
        public PowerUpCanvas powerUpCanvas;

        /// <summary>
        /// ゲームシーンがロードされてら
        /// </summary>
        public void OnGameSceneLoaded()
        {
            StartCoroutine(CheckSceneEssential());
        }

        /// <summary>
        /// ゲームステータスが切り替わった時
        /// </summary>
        public void OnGameEventSwitched()
        {
            // An unsaved flag reads false, so the first visit takes the tutorial branch.
            if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UPED))
            {
                powerUpCanvas.OnInitTutorialUI();
            }
            else
            {
                powerUpCanvas.OnSwitchGrayScale(false);
            }
        }

        /// <summary>
        /// powerUpSceneのメッセージ受け取り
        /// </summary>
        private IEnumerator CheckSceneEssential()
        {
            yield return powerUpCanvas.OnInitUI();

            //
            // ロードの完了
            //
            SceneLoadManager.IsScenePrepareComplete = true;
        }
    }
}
