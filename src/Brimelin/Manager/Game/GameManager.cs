/*
 * Keeps a fixed-length history of game events, newest in slot 0, and asks SceneLoadManager to
 * switch scenes. OnSwitchEvent picks the event to push, and AddGameEventHistory shifts older
 * entries back before writing it. The CurrentGameEvent and PreviousGameEvent getters read slots 0
 * and 1 and allocate the array on first read.
 */
using System;
using UnityEngine.SceneManagement;
using Brimelin.Base;
using Brimelin.Manager.SceneLoad;
using Brimelin.Utility;

/// <summary>
/// ゲームシーン全体の制御クラス
/// </summary>
namespace Brimelin.Manager.Game {
    public class GameManager {
        /// <summary>
        /// Sets how many older entries the editor log prints; the logging branch stops raising it
        /// once it reaches 9.
        /// </summary>
        private static int loadcount = 0;
        
        // シーン遷移の列挙体
        public enum GameEventEnum {
            BOOT,
            TITLE,
            HOME,
            BAITO,
            TEAM_SELECT,
            POWER_UP,
            MISSION,
            GACHA,
            START,
            STAGE,
            UNIT,
            ARENA,
            RANKING,
            REWARD_PRESENT,
            SETTINGS_SOUND
        }

        // 現在のシーンが何なのかを示す列挙体
        public static GameEventEnum CurrentGameEvent {
            get {
                // A new array starts with every slot set to BOOT, the enum's first value.
                if(GameEventHistory == null) GameEventHistory = new GameEventEnum[Config.GAME_EVENT_HISTORY_COUNT];
                return GameEventHistory[0];
            }
        }

        // 最後に読み込んだシーンが何なのかを示す列挙体
        public static GameEventEnum PreviousGameEvent {
            get {
                if(GameEventHistory == null) GameEventHistory = new GameEventEnum[Config.GAME_EVENT_HISTORY_COUNT];
                return GameEventHistory[1];
            }
        }

        // シーンの遷移を履歴を保持する用の配列
        public static GameEventEnum[] GameEventHistory { get; private set; } = null;

        // イベントを切り替え、ローディング画面も含めて指定したシーンに遷移させる
        public static void OnSwitchEvent(GameEventEnum g_event, SceneLoadManager.SceneLoadEnum sceneLoadEnum) {
            // Both *_REMOVE modes push the previous event again, so from [HOME, TITLE, ...] a
            // return gives [TITLE, HOME, TITLE, ...]; any other mode pushes g_event. The history
            // is updated before the scene load is requested.
            if(sceneLoadEnum == SceneLoadManager.SceneLoadEnum.NONE_REMOVE || sceneLoadEnum == SceneLoadManager.SceneLoadEnum.LOADING_REMOVE) {
                AddGameEventHistory(PreviousGameEvent);
            } else {
                AddGameEventHistory(g_event);
            }
            SceneLoadManager.I.OnForceScene(sceneLoadEnum);
        }

        // イベント履歴を指定の数だけずらして解放する
        public void OnDecreaseEventHistory(int decreaseCount = 1) {
            // Moves entries decreaseCount slots toward 0, and the last slots keep their old
            // values, so [A,B,C,D] with 1 becomes [B,C,D,D]. The array must already exist.
            for(int index = decreaseCount; index < GameEventHistory.Length; index++) {
                GameEventHistory[index - decreaseCount] = GameEventHistory[index];
            }
        }

        // ゲームイベントの履歴を保存する
        private static void AddGameEventHistory(GameEventEnum gameEvent) {
            // もし1度もシーンに入った事がない時はシーン名から履歴を生成する
            if(gameEvent != GameEventEnum.BOOT && CurrentGameEvent == GameEventEnum.BOOT && PreviousGameEvent == GameEventEnum.BOOT) {
                // Turns the PascalCase scene name into the enum name by upper-casing it and
                // putting an underscore before each later capital, so "TeamSelect" gives
                // "TEAM_SELECT".
                string sceneName = SceneManager.GetActiveScene().name;
                string eventName = sceneName[0].ToString().ToUpper();
                for(int index = 1; index < sceneName.Length; index++) {
                    if(char.IsUpper(sceneName[index])) {
                        eventName += "_" + sceneName[index].ToString();
                    } else {
                        eventName += sceneName[index].ToString().ToUpper();
                    }
                }
                // Parse ignores case and throws when no member matches; the push below then moves
                // this seeded event to slot 1.
                GameEventHistory[0] = (GameEventEnum)Enum.Parse(typeof(GameEventEnum), eventName, true);
                loadcount++;
            }

            // 保存済みの履歴を追記する
            for(int index = GameEventHistory.Length - 1; index > 0; index--) {
                // Copying from the end backwards moves each entry one slot older before that slot
                // is overwritten, so the oldest entry drops off.
                GameEventHistory[index] = GameEventHistory[index - 1];
            }
            GameEventHistory[0] = gameEvent;

            // 履歴をデバッグログに表示
            if(SystemUtility.IsEditor) {
                string output = "[GameEventHistory] ";
                // Prints slots 0 to loadcount, newest first, so loadcount 2 gives "C <- B <- A".
                for(int index = 0; index <= loadcount; index++) {
                    output +=  GameEventHistory[index];
                    output += ((loadcount - index) == 0) ? "" : " <- ";
                }
                loadcount = (loadcount == 9) ? 9 : loadcount + 1;
                UnityEngine.Debug.Log(output);
            }
        }
    }
}
