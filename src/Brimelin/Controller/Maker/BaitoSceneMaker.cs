/*
 * Runs the Baito game scene as a state machine over GameStatusEnum. OnGameSceneLoaded enters
 * SECENE_INIT, whose coroutine waits for BaitoCanvas.OnInitUI and then sets
 * SceneLoadManager.IsScenePrepareComplete. OnGameEventSwitched then shows the tutorial or moves to
 * READY_ANIMATION. Later changes go through OnSwitchBaitoStatus, which remembers the previous
 * status and, per status, plays a BGM and calls the matching BaitoCanvas init method. Update adds
 * frame time to DataManager.LatestBaitoData.GamingTime only while playing, and
 * SWITCH_GAME_EVENT_TO_HOME leaves the scene for the HOME event.
 */
using UnityEngine;

using Brimelin.Base;
using Brimelin.Manager.Data;
using Brimelin.Manager.Game;
using Brimelin.Manager.SceneLoad;
using Brimelin.Manager.Sound;
using Brimelin.Manager.ThirdParty;
using System.Collections;
using Brimelin.Manager.Mission;

namespace Brimelin.Controller.Maker
{
    /// <summary>
    /// Baito scene maker.
    /// </summary>
    public class BaitoSceneMaker : BaseSingletonMonoBehaviour<BaitoSceneMaker>, ISceneMaker
    {
        /// <summary>
        /// ゲームの進行状態
        /// </summary>
        public enum GameStatusEnum
        {
            /// <summary>
            /// ゲーム初期化
            /// </summary>
            SECENE_INIT,

            /// <summary>
            /// ゲーム解説
            /// </summary>
            READY_ANIMATION,

            /// <summary>
            /// ゲーム中
            /// </summary>
            GAMING,

            /// <summary>
            /// フィーバー中
            /// </summary>
            GAMING_FEVER,

            /// <summary>
            /// ゲーム中断
            /// </summary>
            GAME_PAUSE,

            /// <summary>
            /// ゲーム再開
            /// </summary>
            RETURN_GAMING,

            /// <summary>
            /// ゲームクリア演出
            /// </summary>
            SUCCESS_ANIMATION,

            /// <summary>
            /// ゲームクリア結果表示
            /// </summary>
            RESULT_SUCCESS,

            /// <summary>
            /// ゲームオーバー結果表示
            /// </summary>
            RESULT_FAILURE,

            /// <summary>
            /// ゲームリバイバル
            /// </summary>
            REVIVAL_GAMING,

            /// <summary>
            /// Final status of the flow: switching to it clears canvas objects and loads the HOME
            /// event with LOADING_SINGLE.
            /// </summary>
            SWITCH_GAME_EVENT_TO_HOME
        }

        /// <summary>
        /// The base envet controller.
        /// </summary>
        [Header("Controller")]
        public BaitoCanvas baitoCanvas;

        /// <summary>
        /// 前回のゲーム進行状態
        /// </summary>
        [HideInInspector]
        public GameStatusEnum PrevGameStatus;

        /// <summary>
        /// 現在のゲーム進行状態.
        /// </summary>
        [HideInInspector]
        public GameStatusEnum CurrentGameStatus;

        /// <summary>
        /// ゲームシーンがロードされてら
        /// </summary>
        public void OnGameSceneLoaded()
        {
            OnSwitchBaitoStatus(GameStatusEnum.SECENE_INIT);

            ThirdPartyManager.I.OnHideAdMobBanner();
        }

        /// <summary>
        /// ゲームステータスが切り替わった時
        /// </summary>
        public void OnGameEventSwitched()
        {
            // An unsaved tutorial flag reads false, so a first run goes to the tutorial UI instead
            // of READY_ANIMATION.
            if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_BAITO_EXPLAINED))
            {
                baitoCanvas.OnInitTutorialUI();
            }
            else
            {
                OnSwitchBaitoStatus(GameStatusEnum.READY_ANIMATION);
            }

        }

        private void Update()
        {
            // Only GAMING and GAMING_FEVER count as play time, so time spent in pause, ready,
            // return, revival or result states is excluded; LatestBaitoData must be non-null
            // whenever the status is one of these two.
            if (CurrentGameStatus == GameStatusEnum.GAMING || CurrentGameStatus == GameStatusEnum.GAMING_FEVER)
            {
                DataManager.LatestBaitoData.GamingTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// ゲームステータスを切り替える
        /// </summary>
        public void OnSwitchBaitoStatus(GameStatusEnum gameStatus)
        {
            // The previous status is recorded even when the new status equals the current one, so
            // re-sending a status re-runs its setup and leaves PrevGameStatus equal to
            // CurrentGameStatus.
            PrevGameStatus = CurrentGameStatus;
            CurrentGameStatus = gameStatus;

            // Each case starts the BGM for that phase, where it has one, before building its UI.
            // GAMING passes 0.1f as the second argument where the other BGM calls pass 0.
            // READY_ANIMATION, RETURN_GAMING, SUCCESS_ANIMATION, REVIVAL_GAMING and
            // SWITCH_GAME_EVENT_TO_HOME change no music.
            switch (CurrentGameStatus)
            {
                case GameStatusEnum.SECENE_INIT:
                    // Setup is asynchronous: the status stays SECENE_INIT while the coroutine
                    // waits for the canvas.
                    StartCoroutine(CheckSceneEssential());
                    break;

                case GameStatusEnum.READY_ANIMATION:
                    baitoCanvas.OnInitReadyUI();
                    break;

                case GameStatusEnum.GAMING:
                    SoundManager.I.OnPlay(SoundManager.SoundEnum.BGM_BAITO, 0.1f);
                    baitoCanvas.OnInitGamingUI();
                    break;

                case GameStatusEnum.GAMING_FEVER:
                    SoundManager.I.OnPlay(SoundManager.SoundEnum.BGM_BAITO_FEVER, 0);
                    baitoCanvas.OnInitFeverUI();
                    break;

                case GameStatusEnum.GAME_PAUSE:
                    SoundManager.I.OnPlay(SoundManager.SoundEnum.BGM_BAITO_PAUSE, 0);
                    baitoCanvas.OnInitPauseUI();
                    break;

                case GameStatusEnum.RETURN_GAMING:
                    baitoCanvas.OnInitReturnUI();
                    break;

                case GameStatusEnum.SUCCESS_ANIMATION:
                    baitoCanvas.OnInitSuccessAnimationUI();
                    break;

                case GameStatusEnum.RESULT_FAILURE:
                    SoundManager.I.OnPlay(SoundManager.SoundEnum.BGM_BAITO_FAILURE, 0);
                    baitoCanvas.OnInitFailureUI();
                    break;

                case GameStatusEnum.REVIVAL_GAMING:
                    baitoCanvas.OnInitRevivalReadyUI();
                    break;

                case GameStatusEnum.RESULT_SUCCESS:
                    SoundManager.I.OnPlay(SoundManager.SoundEnum.BGM_BAITO_SUCCESS, 0);
                    baitoCanvas.OnInitResultSuccessUI();
                    break;

                case GameStatusEnum.SWITCH_GAME_EVENT_TO_HOME:
                    // Canvas objects are cleared before the event switch starts the HOME load.
                    baitoCanvas.OnClearASSObjUI();
                    GameManager.OnSwitchEvent(GameManager.GameEventEnum.HOME, SceneLoadManager.SceneLoadEnum.LOADING_SINGLE);
                    break;
            }
        }

        /// <summary>
        /// baitoSceneのメッセージ受け取り
        /// </summary>
        private IEnumerator CheckSceneEssential()
        {
            // Waits for the canvas's own setup coroutine, so the loader is told the scene is ready
            // only after the UI has been built.
            yield return baitoCanvas.OnInitUI();

            //
            // ロードの完了
            //
            SceneLoadManager.IsScenePrepareComplete = true;
        }
    }
}
