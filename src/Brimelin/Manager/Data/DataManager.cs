/*
 * Holds the game's shared runtime data and its save storage. Static fields keep the map, the
 * character dictionary and the latest Baito result across scenes. The OnSave and OnGet overloads
 * turn SaveKeyEnum or SaveInitialKeyEnum values into string keys (the enum name, or a prefix plus
 * suffix) and forward to the string-keyed versions, which pick a PlayerPrefs setter or getter by
 * type. OnGet by enum also supplies each key's default when nothing is saved. OnBaitoClear updates
 * progress and counters through these helpers, then flushes with OnHardSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brimelin.Base;
using Brimelin.Class;
using Brimelin.Manager.Resource;
using Brimelin.Utility;
using Brimelin.Manager.Mission;
using Brimelin.Manager.ThirdParty;

namespace Brimelin.Manager.Data
{
    /// <summary>
    /// Data manager.
    /// </summary>
    public static class DataManager
    {
        //
        // プロダクト非依存なプロパティ
        //
        #region プロダクト非依存な

        /// <summary>
        /// マップ情報
        /// </summary>
        public static MapClass MapData;
        /// <summary>
        /// キャラクター情報
        /// </summary>
        public static Dictionary<string, CharaClass> CharaDic;

        /// <summary>
        /// バイト情報
        /// </summary>
        public static BaitoClass LatestBaitoData;

        /// <summary>
        /// バイト成功
        /// </summary>
        public static void OnBaitoClear()
        {
            // The result is marked as cleared first; HomeSceneMaker reads IsCleared to choose the
            // reward.
            LatestBaitoData.IsCleared = true;

            // CurrentCityIndex is 1-based (saved city indexes default to 1), hence the - 1: index
            // 1 reads cityList[0].
            CityClass city = MapData.cityList[LatestBaitoData.CurrentCityIndex - 1];

            //
            // OPEND_CURRENT_CITY_STORE_COUNTを増やす
            // 
            bool isFirstClear = !OnGet<bool>(LatestBaitoData.CurrentStore.clearedKey, false);
            // isFirstClear is read before clearedKey is saved as true below; with the two steps
            // reversed, every clear would look like a repeat and the store count and city would
            // never advance.
            if (isFirstClear)
            {
                // The first clear of a store opens one more store in the current city, for example
                // 2 becomes 3.
                int openedCurrentCityStoreCount = OnGet<int>(SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT);
                OnSave(SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT, openedCurrentCityStoreCount + 1);
            }

            // Saved under the store's own string key, so each store keeps a separate cleared flag.
            OnSave(LatestBaitoData.CurrentStore.clearedKey, true);

            //
            // DAILY_BAITO_CLEAR_COUNNTを増やす
            // 
            int dailyBaitoClearCounnt = OnGet<int>(SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT);
            // The daily and weekly clear counts go up on every clear, first or repeat.
            OnSave(SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT, dailyBaitoClearCounnt + 1);

            //
            // WEEK_BAITO_CLEAR_COUNNTを増やす
            // 
            int weekBaitoClearCounnt = OnGet<int>(SaveKeyEnum.WEEK_BAITO_CLEAR_COUNT);
            OnSave(SaveKeyEnum.WEEK_BAITO_CLEAR_COUNT, weekBaitoClearCounnt + 1);

            //
            // DAILY_CHAIN_MAX_COUNTを更新する
            //
            int dailyChainMaxCount = OnGet<int>(SaveKeyEnum.DAILY_CHAIN_MAX_COUNT);
            // Only raises the daily best; a lower chain count from this run leaves the saved value
            // alone.
            if (dailyChainMaxCount < LatestBaitoData.ChainMaxCount)
            {
                OnSave(SaveKeyEnum.DAILY_CHAIN_MAX_COUNT, LatestBaitoData.ChainMaxCount);
            }

            //
            // DAILY_COMBO_MAX_COUNTを更新する
            //
            int dailyComboMaxCount = OnGet<int>(SaveKeyEnum.DAILY_COMBO_MAX_COUNT);
            // Combo counts follow the same keep-the-higher rule.
            if (dailyComboMaxCount < LatestBaitoData.ComboMaxCount)
            {
                OnSave(SaveKeyEnum.DAILY_COMBO_MAX_COUNT, LatestBaitoData.ComboMaxCount);
            }

            //
            // OPEND_CITY_INDEXを増やす(最後の店舗の初回クリア時のみ)
            //
            TownClass town = ResourceManager.OnLoadResurce<TownClass>(ResourceManager.ResurceEnum.JSON_TOWN, city.townJsonFileName);
            // The town JSON is loaded on every clear to learn how many stores this city has.
            StoreClass[] storeList = town.storeList;
            // The store number is the second underscore-separated part of clearedKey, parsed as an
            // int, so the key must contain '_' followed by digits; otherwise Split or int.Parse
            // throws.
            int storeIndex = int.Parse(LatestBaitoData.CurrentStore.clearedKey.Split('_')[1]);
            // The next city opens only on the first clear of the last store, for example store
            // number 5 in a town whose storeList has 5 entries; city 47 never advances.
            if (isFirstClear && storeList.Length == storeIndex && LatestBaitoData.CurrentCityIndex != 47) // 47は東京都で一旦終了
            {
                // Unlocking moves both the opened and the current city forward by one and resets
                // the opened store count to 0 for the new city.
                OnSave(SaveKeyEnum.OPEND_CITY_INDEX, LatestBaitoData.CurrentCityIndex + 1);

                // CURRENT_CITY_INDEXも増やす
                OnSave(SaveKeyEnum.CURRENT_CITY_INDEX, LatestBaitoData.CurrentCityIndex + 1);
                // OPEND_CURRENT_CITY_STORE_COUNTを元通りにする
                OnSave(SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT, 0);
            }

            // One flush after all the saves above, none of which pass the hard-save flag.
            OnHardSave();

            //
            // city_index_XXのログ送信
            //
            ThirdPartyManager.I.OnFirebaseAnalyticsSendLogEvent("city_index_" + LatestBaitoData.CurrentCityIndex);
        }

        /// <summary>
        /// 値の保存.
        /// </summary>
        public static void OnSave(SaveKeyEnum saveKeyEnum, object value, bool isSaveHard = false)
        {
            // The two key lists are stored as comma-joined strings, for example {1,2,3} becomes
            // "1,2,3". For those keys only an int[] is written, and any other value is ignored.
            // Every other key is saved under its enum name through the string overload.
            switch (saveKeyEnum)
            {
                case SaveKeyEnum.HOLDING_CHARA_KEY_LIST:
                case SaveKeyEnum.TEAM_CHARA_KEY_LIST:
                    if (value is int[])
                    {
                        int[] intArray = (int[])value;
                        string keyListString = "";

                        for (int i = 0; i < intArray.Length; i++)
                        {
                            keyListString += intArray[i];

                            // No comma is added after the last element.
                            if (i < intArray.Length - 1)
                            {
                                keyListString += ",";
                            }
                        }

                        OnSave(saveKeyEnum.ToString(), keyListString);
                    }

                    break;

                default:
                    OnSave(saveKeyEnum.ToString(), value);

                    break;
            }

            // isSaveHard adds an immediate flush after the write.
            if (isSaveHard)
            {
                OnHardSave();
            }
        }

        /// <summary>
        /// 変更された値の Hard 保存
        /// </summary>
        public static void OnHardSave()
        {
            PlayerPrefs.Flush();
        }

        /// <summary>
        /// 値の取得.
        /// </summary>
        public static T OnGet<T>(SaveKeyEnum saveKeyEnum)
        {
            // Each key has a fixed stored type and default, and T must match that type exactly
            // because (T)(object) unboxing throws InvalidCastException otherwise. For example,
            // OnGet<long>(STAMINA) fails, while OnGet<int>(STAMINA) returns 160 when nothing is
            // saved.
            switch (saveKeyEnum)
            {
                case SaveKeyEnum.OPEND_CITY_INDEX:
                case SaveKeyEnum.CURRENT_CITY_INDEX:
                case SaveKeyEnum.MISSION_REWARDED_CITY_INDEX:
                    // City indexes are 1-based, so an unset value reads as the first city.
                    return (T)(object)OnGet<int>(saveKeyEnum.ToString(), 1);

                case SaveKeyEnum.HOLDING_CHARA_KEY_LIST:
                case SaveKeyEnum.TEAM_CHARA_KEY_LIST:
                    // The comma string is split and parsed back into ints; an unset list reads as
                    // {1,2,3,4,5}.
                    return (T)(object)OnGet<string>(saveKeyEnum.ToString(), "1,2,3,4,5").Split(',').Select(key => int.Parse(key)).ToArray();

                case SaveKeyEnum.STAMINA:
                case SaveKeyEnum.STAMINA_MAX:
                    return (T)(object)OnGet<int>(saveKeyEnum.ToString(), 160);

                case SaveKeyEnum.STAMINA_REST_SEC:
                    return (T)(object)OnGet<int>(saveKeyEnum.ToString(), 180); // 3 * 60

                case SaveKeyEnum.APP_QUIT_TIME_TICKS:
                case SaveKeyEnum.REWARD_MOVIE_ENABLE_TIME_TIKS:
                    // Unset time keys read as the current DateTime.Now.Ticks, so an unsaved value
                    // behaves as if it had just been saved.
                    return (T)(object)OnGet<long>(saveKeyEnum.ToString(), DateTime.Now.Ticks);

                case SaveKeyEnum.OPEND_CURRENT_CITY_STORE_COUNT:
                case SaveKeyEnum.OTYA_COUNT:
                case SaveKeyEnum.APP_WAKE_PREV_YMD:
                case SaveKeyEnum.DAILY_BAITO_CLEAR_COUNT:
                case SaveKeyEnum.DAILY_CHAIN_MAX_COUNT:
                case SaveKeyEnum.DAILY_COMBO_MAX_COUNT:
                case SaveKeyEnum.DAILY_MISSION_YMD:
                case SaveKeyEnum.WEEK_BAITO_CLEAR_COUNT:
                case SaveKeyEnum.WEEK_LOGIN_COUNT:
                case SaveKeyEnum.WEEK_MISSION_YMD:
                case SaveKeyEnum.SCREEN_SHOT_COUNT:
                    return (T)(object)OnGet<int>(saveKeyEnum.ToString(), 0);

                case SaveKeyEnum.GOLD:
                    // GOLD is a long, unlike the int counters above, so it must be read with T =
                    // long.
                    return (T)(object)OnGet<long>(saveKeyEnum.ToString(), 0);

                case SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED:
                case SaveKeyEnum.TUTORIAL_BAITO_EXPLAINED:
                case SaveKeyEnum.TUTORIAL_LEVEL_UP_TRANSITION:
                case SaveKeyEnum.TUTORIAL_LEVEL_UPED:
                case SaveKeyEnum.APP_REVIEWED:
                case SaveKeyEnum.GACHA_EXCUTED:
                    return (T)(object)OnGet<bool>(saveKeyEnum.ToString(), false);

                default:
                    // Every named SaveKeyEnum member has a case above, so this is reached only for
                    // an integer cast to SaveKeyEnum that names no member.
                    return default(T);
            }
        }

        /// <summary>
        /// Member names are used verbatim as storage keys through ToString(), so renaming a member
        /// leaves values saved under the old name unreachable.
        /// </summary>
        public enum SaveKeyEnum
        {
            /// <summary>
            /// 都市の開放数
            /// </summary>
            OPEND_CITY_INDEX,

            /// <summary>
            /// バイトの開放数
            /// </summary>
            OPEND_CURRENT_CITY_STORE_COUNT,

            /// <summary>
            /// 現在の都市インデックス
            /// </summary>
            CURRENT_CITY_INDEX,

            /// <summary>
            /// 所持しているキャラクター名カンマ区切りリスト
            /// </summary>
            HOLDING_CHARA_KEY_LIST,

            /// <summary>
            /// バイトで使用可能なキャラクター名カンマ区切りリスト
            /// </summary>
            TEAM_CHARA_KEY_LIST,

            /// <summary>
            /// スタミナ
            /// </summary>
            STAMINA,

            /// <summary>
            /// スタミナの最大値
            /// </summary>
            STAMINA_MAX,

            /// <summary>
            /// スタミナの回復までの秒数
            /// </summary>
            STAMINA_REST_SEC,

            /// <summary>
            /// 最後に終了したときの時刻
            /// </summary>
            APP_QUIT_TIME_TICKS,

            /// <summary>
            /// 通算「おつかれさま」数
            /// </summary>
            OTYA_COUNT,

            /// <summary>
            /// ゲーム内通貨
            /// </summary>
            GOLD,

            /// <summary>
            /// 最後に起動した日時
            /// </summary>
            APP_WAKE_PREV_YMD,

            /// <summary>
            /// 本日のバイトクリア数
            /// </summary>
            DAILY_BAITO_CLEAR_COUNT,

            /// <summary>
            /// 本日のチェインカウント
            /// </summary>
            DAILY_CHAIN_MAX_COUNT,

            /// <summary>
            /// 本日のコンボカウント
            /// </summary>
            DAILY_COMBO_MAX_COUNT,

            /// <summary>
            /// デイリーミッションの日付
            /// </summary>
            DAILY_MISSION_YMD,

            /// <summary>
            /// 今週のバイトクリア数
            /// </summary>
            WEEK_BAITO_CLEAR_COUNT,

            /// <summary>
            /// 今週のログイン回数
            /// </summary>
            WEEK_LOGIN_COUNT,

            /// <summary>
            /// ウィークリーミッションの日付
            /// </summary>
            WEEK_MISSION_YMD,

            /// <summary>
            /// ミッション報酬を受け取った都市インデックス
            /// </summary>
            MISSION_REWARDED_CITY_INDEX,

            /// <summary>
            /// チュートリアルの都市選択が終わったか
            /// </summary>
            TUTORIAL_MAP_SELECT_ENDED,

            /// <summary>
            /// チュートリアルのバイト説明が終わったか
            /// </summary>
            TUTORIAL_BAITO_EXPLAINED,

            /// <summary>
            /// チュートリアルのちょい盛り画面移行説明が終わったか
            /// </summary>
            TUTORIAL_LEVEL_UP_TRANSITION,

            /// <summary>
            /// チュートリアルのちょい盛り説明が終わったか
            /// </summary>
            TUTORIAL_LEVEL_UPED,

            /// <summary>
            /// 本日、スクリーンショットを取った回数
            /// </summary>
            SCREEN_SHOT_COUNT,

            /// <summary>
            /// リワードビデオの再生可能になる時間
            /// </summary>
            REWARD_MOVIE_ENABLE_TIME_TIKS,

            /// <summary>
            /// アプリレビュー有無
            /// </summary>
            APP_REVIEWED,

            /// <summary>
            /// ガチャを回したかどうか
            /// </summary>
            GACHA_EXCUTED
        }

        /// <summary>
        /// The save initial key enum.
        /// </summary>
        public enum SaveInitialKeyEnum
        {
            /// <summary>
            /// Key prefixes for per-item entries: the name is joined with a suffix, so CHARA_LEVEL
            /// with suffix 3 gives the key "CHARA_LEVEL3".
            /// </summary>
            CHARA_LEVEL,
            DAILY_MISSION_KEY,
            WEEK_MISSION_KEY
        }

        /// <summary>
        /// 値の保存
        /// </summary>
        public static void OnSave(SaveInitialKeyEnum saveInitialKeyEnum, object lastSaveKey, object saveValue, bool isSaveHard = false)
        {
            // lastSaveKey becomes text through string concatenation, so any object can serve as
            // the suffix; the value then goes through the string-keyed OnSave and its type rules.
            OnSave(saveInitialKeyEnum.ToString() + lastSaveKey, saveValue);

            if (isSaveHard)
            {
                OnHardSave();
            }
        }

        /// <summary>
        /// 値の取得
        /// </summary>
        public static T OnGet<T>(SaveInitialKeyEnum saveInitialKeyEnum, object lastSaveKey)
        {
            switch (saveInitialKeyEnum)
            {
                case SaveInitialKeyEnum.CHARA_LEVEL:
                    // Character levels default to 1; the mission flags below default to false.
                    return (T)(object)OnGet<int>(saveInitialKeyEnum.ToString() + lastSaveKey, 1);

                case SaveInitialKeyEnum.DAILY_MISSION_KEY:
                case SaveInitialKeyEnum.WEEK_MISSION_KEY:
                    return (T)(object)OnGet<bool>(saveInitialKeyEnum.ToString() + lastSaveKey, false);

                default:
                    return default(T);
            }
        }
        #endregion

        //
        // 以下、DataManager独自の処理
        // 

        /// <summary>
        /// 値の保存.
        /// </summary>
        public static void OnSave(string key, object value, bool isSaveHard = false)
        {
            // The setter is chosen from the value's runtime type; a value of any other type, such
            // as double or int[], writes nothing.
            if (value is string)
            {
                PlayerPrefs.SetString(key, (string)value);
            }
            else if (value is int)
            {
                PlayerPrefs.SetInt(key, (int)value);
            }
            else if (value is float)
            {
                PlayerPrefs.SetFloat(key, (float)value);
            }
            else if (value is long)
            {
                PlayerPrefs.SetLong(key, (long)value);
            }
            else if (value is bool)
            {
                PlayerPrefs.SetBool(key, (bool)value);
            }

            if (isSaveHard)
            {
                OnHardSave();
            }
        }

        /// <summary>
        /// 値の取得.
        /// </summary>
        public static T OnGet<T>(string key, T def)
        {
            // Dispatches on T rather than on the default value; for an unsupported T nothing is
            // read and default(T) is returned.
            Type type = typeof(T);

            if (type == typeof(string))
            {
                return (T)(object)PlayerPrefs.GetString(key, (string)(object)def);
            }
            else if (type == typeof(int))
            {
                return (T)(object)PlayerPrefs.GetInt(key, (int)(object)def);
            }
            else if (type == typeof(bool))
            {
                return (T)(object)PlayerPrefs.GetBool(key, (bool)(object)def);
            }
            else if (type == typeof(long))
            {
                return (T)(object)PlayerPrefs.GetLong(key, (long)(object)def);
            }
            else if (type == typeof(float))
            {
                return (T)(object)PlayerPrefs.GetFloat(key, (float)(object)def);
            }

            return default(T);
        }

    }
}
