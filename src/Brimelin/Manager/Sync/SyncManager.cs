/*
 * Keeps a stamina value advancing with real time across app exits and resumes. On exit it saves
 * the current time and forces a save. On start it works out how many 180-second recoveries passed
 * while away and applies them. While running, it counts the remaining seconds down each frame and
 * adds one stamina when they run out. appStatusType stops start and end work from repeating when
 * several Unity callbacks fire in a row. On resume in some game events it also alternates an
 * interstitial ad call.
 */
using Brimelin.Base;
using Brimelin.Manager.Data;
using Brimelin.Manager.Game;
using Brimelin.Manager.ThirdParty;
using System;
using UnityEngine;

namespace Brimelin.Manager.Sync
{
    public class SyncManager : BaseSingletonMonoBehaviour<SyncManager>
    {

        // ステータス
        private enum AppStatusEnum
        {
            NONE,
            START,
            END
        }
        /// <summary>
        /// Starts as NONE. AppStart runs only when this is not START and AppEnd only when it is not
        /// END, so the first of pause, quit, disable or destroy does the end work and the rest
        /// return at once.
        /// </summary>
        private AppStatusEnum appStatusType;

        // Update() 用
        // /// <summary>
        // STAMINA 秒経過カウント中
        // </summary>
        [HideInInspector] public static bool IsStaminaUpdateSec;
        // /// <summary>
        // STAMINA 値 回復中
        // </summary>
        [HideInInspector] public static bool IsStaminaUpdateCure;

        /// <summary>
        /// リバイバル直後の AdClosed イベント監視用
        /// </summary>
        [HideInInspector] public bool IsBlockAdByRevivalToAdClosed;

        /// <summary>
        /// Coroutime 時間単位取得に使用する
        /// </summary>
        private float staminaUpdateDeltaTime;


        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
            AppStart();
        }

        /// <summary>
        /// Update
        /// </summary>
        private void Update()
        {
            StaminaUpdate();
        }

        /// <summary>
        /// アプリケーション一時停止 (停止・再開時) 処理
        /// </summary>
        /// <param name="isPause"></param>
        private void OnApplicationPause(bool isPause)
        {
            if (isPause)
            {
                AppEnd();
            }
            else
            {
                // Resuming in the START event skips AppRevival, so appStatusType stays END and
                // StaminaUpdate does nothing until AppStart runs again.
                if (GameManager.CurrentGameEvent != GameManager.GameEventEnum.START)
                {
                    AppRevival();
                }
            }
        }

        /// <summary>
        /// アプリケーション終了処理
        /// </summary>
        private void OnApplicationQuit()
        {
            AppEnd();
        }

        private void OnDisable()
        {
            AppEnd();
        }

        private void OnDestroy()
        {
            AppEnd();
        }

        /// <summary>
        /// アプリケーション開始処理
        /// </summary>
        private void AppStart()
        {
            if (appStatusType != AppStatusEnum.START)
            {
                // スタミナ回復
                long quitTimeTicks = DataManager.OnGet<long>(DataManager.SaveKeyEnum.APP_QUIT_TIME_TICKS);

                // Only a saved time earlier than now is used. If the clock reads earlier, no
                // recovery is applied, but the status still becomes START.
                if (DateTime.Now.Ticks > quitTimeTicks)
                {
                    // セーブした停止時間に対し現在の時間が大きいことを保証
                    // 回復時間の算出
                    int cureSec = 180;
                    // The tick difference divided by Const.NUM_10000000 is used as whole elapsed
                    // seconds. Example with 400: cureCount = (400 - 40) / 180 = 2 and cureRestSec
                    // = 40.
                    int elapsedSec = (int)((DateTime.Now.Ticks - quitTimeTicks) / Const.NUM_10000000);
                    int cureCount = (elapsedSec - elapsedSec % cureSec) / cureSec;
                    int cureRestSec = elapsedSec % cureSec;

                    // 値の設定
                    int stamina = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA);
                    int staminaMaxValue = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_MAX);
                    int staminaRestSec = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_REST_SEC);

                    // Continuing the example, stamina 3 with a max of 4 becomes 4. A saved
                    // countdown of 30 minus 40 is clamped to 0, and one of 100 becomes 60.
                    stamina = (stamina + cureCount > staminaMaxValue) ? staminaMaxValue : stamina + cureCount;
                    staminaRestSec = (staminaRestSec - cureRestSec < 0) ? 0 : staminaRestSec - cureRestSec;

                    DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA, stamina, false);
                    DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA_REST_SEC, staminaRestSec, false);

                    // Nothing in this class sets this flag back to false.
                    IsStaminaUpdateCure = (cureCount > 0) ? true : false;
                }

                appStatusType = AppStatusEnum.START;
            }
        }

        private void AppRevival()
        {
            if (GameManager.CurrentGameEvent == GameManager.GameEventEnum.HOME ||
                GameManager.CurrentGameEvent == GameManager.GameEventEnum.STAGE ||
                GameManager.CurrentGameEvent == GameManager.GameEventEnum.UNIT ||
                GameManager.CurrentGameEvent == GameManager.GameEventEnum.BAITO ||
                GameManager.CurrentGameEvent == GameManager.GameEventEnum.ARENA)
            {
                // Alternates on each resume in these events. If the flag is false and
                // IsBuyPprocessing is false, the flag is set and OnShowAdMobInterstitial is
                // called. Otherwise the flag is cleared and nothing is shown.
                if ((IsBlockAdByRevivalToAdClosed == false) && !IAP.IAPManager.I.IsBuyPprocessing)
                {
                    IsBlockAdByRevivalToAdClosed = true;
                    ThirdPartyManager.I.OnShowAdMobInterstitial();
                }
                else
                {
                    IsBlockAdByRevivalToAdClosed = false;
                }
            }

            // The stamina catch-up runs after the ad decision, whichever branch was taken.
            AppStart();
        }

        /// <summary>
        /// アプリケーション終了処理
        /// </summary>
        private void AppEnd()
        {
            if (appStatusType != AppStatusEnum.END)
            {
                // 終了直前の時間をセーブ
                long ticks = DataManager.OnGet<long>(DataManager.SaveKeyEnum.APP_QUIT_TIME_TICKS);

                // Keeps the saved quit time from moving backwards when the clock is behind it.
                if (DateTime.Now.Ticks > ticks)
                {
                    // セーブされた値より今回終了時の時間が大きいことを保証する
                    DataManager.OnSave(DataManager.SaveKeyEnum.APP_QUIT_TIME_TICKS, DateTime.Now.Ticks, false);
                }

                // ここまでのセーブの一致性を保証するため Save を行う
                DataManager.OnHardSave();

                appStatusType = AppStatusEnum.END;
            }
        }

        /// <summary>
        /// スタミナの時間経過による回復量更新
        /// </summary>
        private void StaminaUpdate()
        {
            // The countdown runs only between AppStart and AppEnd, and only while stamina is below
            // the maximum.
            if (appStatusType != AppStatusEnum.START)
            {
                return;
            }

            int staminaValue = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA);
            int staminaMaxValue = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_MAX);

            if (staminaValue < staminaMaxValue)
            {
                staminaUpdateDeltaTime += Time.deltaTime;

                // Frame times accumulate until they reach Const.NUM_ONE. Only that amount is
                // subtracted, so leftover time carries into the next step.
                if (staminaUpdateDeltaTime >= Const.NUM_ONE)
                {
                    int staminaRestSec = DataManager.OnGet<int>(DataManager.SaveKeyEnum.STAMINA_REST_SEC);

                    staminaUpdateDeltaTime -= Const.NUM_ONE;
                    staminaRestSec -= Const.NUM_ONE;

                    // A countdown at 0 or below adds one stamina and restarts at 180, the same
                    // period AppStart uses. That save passes true as its third argument, where the
                    // others pass false.
                    if (staminaRestSec > 0)
                    {
                        DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA_REST_SEC, staminaRestSec, false);

                        // Set to true only; like IsStaminaUpdateCure, nothing in this class clears
                        // it.
                        IsStaminaUpdateSec = true;
                    }
                    else
                    {
                        staminaValue++;
                        staminaRestSec = 180;
                        DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA, staminaValue, false);
                        DataManager.OnSave(DataManager.SaveKeyEnum.STAMINA_REST_SEC, staminaRestSec, true);
                        IsStaminaUpdateCure = true;
                    }
                }
            }
        }
    }
}
