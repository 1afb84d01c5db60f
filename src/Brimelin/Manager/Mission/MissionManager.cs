/*
 * Tracks daily, weekly and main mission progress through DataManager save keys. OnInit must run
 * before the getters, which read MissionData. It loads the "mission" JSON into the static
 * MissionData, counts the day's first launch toward the weekly login count, and clears daily or
 * weekly progress when the saved date key is older than today's or this week's. The IsGetEnable
 * getters walk the task lists and report whether any task not yet flagged in save data has met its
 * target. IsGetEnableMission combines all three.
 */
using System;
using UnityEngine;
using Brimelin.Base;
using Brimelin.Manager.Data;
using Brimelin.Manager.Resource;
using Brimelin.Class;

/// <summary>
/// ミッション管理クラス
/// </summary>
namespace Brimelin.Manager.Mission {
    public class MissionManager : BaseSingletonMonoBehaviour<MissionManager> {

        public static MissionClass MissionData;

        /**************************************************
         *
         * 初期化処理
         * 
         **************************************************/

        /// <summary>
        /// 初期化
        /// </summary>
        public void OnInit() {
            // ミッションデータ読み込み
            if(MissionData == null) {
                // Loaded once into a static field, so later OnInit calls reuse it.
                MissionData = ResourceManager.OnLoadResurce<MissionClass>(ResourceManager.ResurceEnum.JSON, "mission");
            }

            // ウィークミッションログイン可能回数加算判定
            CheckWeekLoginSaveData();

            // デイリーミッション初期化判定
            if(IsNeedInitDailyMission) {
                InitDailyMissionSaveData();
            }

            // ウィークミッション初期化判定
            if(IsNeedInitWeekMission) {
                // CheckWeekLoginSaveData has already run, so on the first launch of a new week it
                // raises the login count and this reset then overwrites it with 1.
                InitWeekMissionSaveData();
            }
        }

        public bool IsGetEnableMission{
            get{
                // Evaluated left to right with short-circuit, so when the daily check returns true
                // the others are not read; the daily getter can also write save data while it
                // runs.
                return IsGetEnableDailyMission || IsGetEnableWeekMission || IsGetEnableMainMission;
            }
        }

        /// <summary>
        /// デイリー初期化判定
        /// </summary>
        private bool IsNeedInitDailyMission{
            get{
                // Dates are compared as integers made of the four-digit year, two-digit month and
                // two-digit day, so any later day gives a larger number.
                int cacheYmd = DataManager.OnGet<int>(DataManager.SaveKeyEnum.DAILY_MISSION_YMD);
                int currentYmd = int.Parse(DateTime.Now.Year.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") );
                return cacheYmd < currentYmd;
            }
        }

        /// <summary>
        /// ウィークミッション初期化判定
        /// </summary>
        private bool IsNeedInitWeekMission{
            get{
                int cacheYmd = DataManager.OnGet<int>(DataManager.SaveKeyEnum.WEEK_MISSION_YMD);
                // DayOfWeek runs from Sunday (0) to Saturday (6), so this lands on the Saturday
                // that ends the current Sunday-to-Saturday week: a Wednesday adds 3 days and a
                // Saturday adds 0. The reset fires on the first launch after the saved Saturday
                // has passed.
                DateTime weeklyResetDate = DateTime.Now.AddDays(6 - (int)(DateTime.Now.DayOfWeek));
                int currentYmd = int.Parse(weeklyResetDate.Year.ToString("0000") + weeklyResetDate.Month.ToString("00") + weeklyResetDate.Day.ToString("00") );

                return (cacheYmd < currentYmd);
            }
        }

        /// <summary>
        /// ログイン可能回数
        /// </summary>
        private void CheckWeekLoginSaveData(){
            int cacheYmd = DataManager.OnGet<int>(DataManager.SaveKeyEnum.APP_WAKE_PREV_YMD);
            int CurrentYmd = int.Parse(DateTime.Now.Year.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") );
            // Counts at most once per calendar day, because the stored date moves to today and
            // later launches that day no longer pass the check.
            if(cacheYmd < CurrentYmd) {
                int weekLoginCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.WEEK_LOGIN_COUNT);
              
                DataManager.OnSave(
                    DataManager.SaveKeyEnum.WEEK_LOGIN_COUNT,
                    weekLoginCount + 1,
                    false
                );

                DataManager.OnSave(
                    DataManager.SaveKeyEnum.APP_WAKE_PREV_YMD,
                    CurrentYmd,
                    false
                );
            }

            // OnHardSave runs whether or not anything changed.
            DataManager.OnHardSave();
        }

        /// <summary>
        /// デイリーミッションデータ初期化
        /// </summary>
        private void InitDailyMissionSaveData() {
            int ymd = int.Parse(DateTime.Now.Year.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") );
            DataManager.OnSave(
                DataManager.SaveKeyEnum.DAILY_MISSION_YMD,
                ymd,
                false
            );

            DataManager.OnSave(
                DataManager.SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT,
                0,
                false
            );

            DataManager.OnSave(
                DataManager.SaveKeyEnum.DAILY_CHAIN_MAX_COUNT,
                0,
                false
            );

            DataManager.OnSave(
                DataManager.SaveKeyEnum.DAILY_COMBO_MAX_COUNT,
                0,
                false
            );

            // Writes each daily task's flag as false under its taskIndex, which reopens the task;
            // the getters treat a true flag as no longer receivable.
            foreach(MissionTaskClass taskData in MissionData.dailyTaskList) {
                DataManager.OnSave(
                    DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY,
                    taskData.taskIndex,
                    false,
                    false
                );
            }
            
            DataManager.OnHardSave();
        }

        /// <summary>
        /// ウィークミッションデータ初期化
        /// </summary>
        private void InitWeekMissionSaveData() {
            DateTime weeklyResetDate = DateTime.Now.AddDays(6 - (int)(DateTime.Now.DayOfWeek));
            int ymd = int.Parse(weeklyResetDate.Year.ToString("0000") + weeklyResetDate.Month.ToString("00") + weeklyResetDate.Day.ToString("00") );
            DataManager.OnSave(
                DataManager.SaveKeyEnum.WEEK_MISSION_YMD,
                ymd,
                false
            );

            DataManager.OnSave(
                DataManager.SaveKeyEnum.WEEK_BAITO_CLEAR_COUNT,
                0,
                false
            );

            // Starts at 1 rather than 0, so the launch that caused the reset counts as this week's
            // first login.
            DataManager.OnSave(
                DataManager.SaveKeyEnum.WEEK_LOGIN_COUNT,
                1,
                false
            );

            foreach(MissionTaskClass taskData in MissionData.weekTaskList) {
                DataManager.OnSave(
                    DataManager.SaveInitialKeyEnum.WEEK_MISSION_KEY,
                    taskData.taskIndex,
                    false,
                    false
                );
            }
            
            DataManager.OnHardSave();
        }

        /**************************************************
         *
         * 各ミッションの、受注可能判定
         * 
         **************************************************/

        /// <summary>
        /// デイリーの受注可能判定
        /// </summary>
        public bool IsGetEnableDailyMission{
            get{
                bool result = false;

                int saveBaitoCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT);
                int saveChainMaxCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.DAILY_CHAIN_MAX_COUNT);
                int saveComboMaxCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.DAILY_COMBO_MAX_COUNT);

                foreach(MissionTaskClass taskClass in MissionData.dailyTaskList) {
                    // Tasks already flagged true are skipped. For baito, chain and combo, a task
                    // qualifies once the saved progress reaches taskValue; an unknown taskType
                    // leaves result false.
                    if(!DataManager.OnGet<bool>(DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY, taskClass.taskIndex)) {
                        switch(taskClass.taskType) {
                            case "baito":
                                result = taskClass.taskValue <= saveBaitoCount;
                                break;
                            case "login":
                                // For login, taskValue is an hour, and the task can be received
                                // only in the two hours starting there. With taskValue 12 it
                                // qualifies from 12:00 to 13:59; from 14:00 on, this getter writes
                                // its flag true, which closes it for the day without a hard save.
                                if(taskClass.taskValue + 2 <= DateTime.Now.Hour) {
                                    DataManager.OnSave(
                                        DataManager.SaveInitialKeyEnum.DAILY_MISSION_KEY,
                                        taskClass.taskIndex,
                                        true,
                                        false
                                    );
                                } else {
                                    result = taskClass.taskValue <= DateTime.Now.Hour && taskClass.taskValue + 2 > DateTime.Now.Hour;
                                }
                                break;
                            case "chain":
                                result = taskClass.taskValue <= saveChainMaxCount;
                                break;
                            case "combo":
                                result = taskClass.taskValue <= saveComboMaxCount;
                                break;
                        }
                    }

                    // Stops at the first receivable task; result is false at the start of every
                    // iteration, so no earlier value carries over.
                    if(result) break;
                }

                return result;
            }
        }

        /// <summary>
        /// ウィークの受注可能判定
        /// </summary>
        public bool IsGetEnableWeekMission{
            get{
                bool result = false;

                int saveWeekBaitoCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.WEEK_BAITO_CLEAR_COUNT);
                int saveWeekLoginCount = DataManager.OnGet<int>(DataManager.SaveKeyEnum.WEEK_LOGIN_COUNT);
                
                foreach(MissionTaskClass taskClass in MissionData.weekTaskList) {
                    if(!DataManager.OnGet<bool>(DataManager.SaveInitialKeyEnum.WEEK_MISSION_KEY, taskClass.taskIndex)) {
                        switch(taskClass.taskType) {
                            case "baito":
                                result = taskClass.taskValue <= saveWeekBaitoCount;
                                break;
                            case "login":
                                // Weekly login tasks compare taskValue with the number of distinct
                                // days launched this week, so taskValue 3 qualifies on the third
                                // day.
                                result = taskClass.taskValue <= saveWeekLoginCount;
                                break;
                        }
                    }

                    if(result) break;
                }

                return result;
            }
        }

        // メインミッション受注可能判定
        /// <summary>
        /// メインミッションの受注可能判定
        /// </summary>
        public bool IsGetEnableMainMission{
            get{
                int saveOpendCityIndex = DataManager.OnGet<int>(DataManager.SaveKeyEnum.OPEND_CITY_INDEX);
                int saveMissionRewardedCityIndex = DataManager.OnGet<int>(DataManager.SaveKeyEnum.MISSION_REWARDED_CITY_INDEX);
                // True while some opened city has no mission reward yet: an opened index of 3 with
                // a rewarded index of 2 gives true, and equal indexes give false.
                return saveMissionRewardedCityIndex < saveOpendCityIndex;
            }
        }
    }
}
