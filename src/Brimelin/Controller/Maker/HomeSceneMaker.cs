/*
 * Prepares the home scene. It starts BGM_MAIN and the banner, loads the map and character master
 * data into DataManager if they are absent, initialises MissionManager and the home canvas, then
 * flags the scene ready. After the event switch, OnGameEventSwitched chooses what comes first: the
 * map-select tutorial, a reward after returning from a cleared or failed Baito, or a call to
 * OnSwitchGrayScale(false).
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Brimelin.Base;
using Brimelin.Class;
using Brimelin.Manager.Data;
using Brimelin.Manager.Game;
using Brimelin.Manager.Resource;
using Brimelin.Manager.SceneLoad;
using Brimelin.Manager.Sound;
using Brimelin.Manager.ThirdParty;
using Brimelin.Manager.Mission;

namespace Brimelin.Controller.Maker
{
    /// <summary>
    /// Home scene maker.
    /// </summary>
    public class HomeSceneMaker : BaseSingletonMonoBehaviour<HomeSceneMaker>, ISceneMaker
    {
        /// <summary>
        /// The base envet controller.
        /// </summary>
        [Header("Controller")]
        public HomeCanvas homeCanvas;

        /// <summary>
        /// ゲームシーンがロードされてら
        /// </summary>
        public void OnGameSceneLoaded()
        {
            StartCoroutine(CheckSceneEssential());

            ThirdPartyManager.I.OnShowAdMobBanner();

            SoundManager.I.OnPlay(SoundManager.SoundEnum.BGM_MAIN, 0.5f);
        }

        /// <summary>
        /// ゲームステータスが切り替わった時
        /// </summary>
        public void OnGameEventSwitched()
        {
            if (!DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_MAP_SELECT_ENDED))
            {
                homeCanvas.OnInitTutorialBaitoTransitionUI();
            }
            else
            {
                // Rewards are considered only when the previous event was BAITO, reading the
                // result left in DataManager.LatestBaitoData.
                if (GameManager.PreviousGameEvent == GameManager.GameEventEnum.BAITO)
                {
                    // A clear takes priority. The failure reward appears only once the level-up
                    // transition tutorial flag is true; every other case just calls
                    // OnSwitchGrayScale(false).
                    if (DataManager.LatestBaitoData.IsCleared)
                    {
                        homeCanvas.OnInstBaitoReward();
                    }
                    else if (DataManager.LatestBaitoData.IsFailure &&
                        DataManager.OnGet<bool>(DataManager.SaveKeyEnum.TUTORIAL_LEVEL_UP_TRANSITION))
                    {
                        homeCanvas.OnInstBaitoFailureReward();
                    }
                    else
                    {
                        homeCanvas.OnSwitchGrayScale(false);
                    }
                }
                else
                {
                    homeCanvas.OnSwitchGrayScale(false);
                }
            }
        }

        /// <summary>
        /// homeSceneのメッセージ受け取り
        /// </summary>
        private IEnumerator CheckSceneEssential()
        {
            // Master data is loaded once per run: DataManager's static fields keep it across scene
            // loads, so later visits skip these blocks.
            if (DataManager.MapData == null)
            {
                DataManager.MapData = ResourceManager.OnLoadResurce<MapClass>(ResourceManager.ResurceEnum.JSON, "map");
            }

            if (DataManager.CharaDic == null)
            {
                CharaClass[] charaDataList = ResourceManager.OnLoadResurce<CharacterClass>(ResourceManager.ResurceEnum.JSON, "characters").charaList;

                DataManager.CharaDic = new Dictionary<string, CharaClass>();

                // Each character gets its single sprite from its key, so key "12" loads
                // chara_single_12; Dictionary.Add throws ArgumentException if two entries share a
                // key.
                for (int i = 0; i < charaDataList.Length; i++)
                {
                    charaDataList[i].singleSprite = ResourceManager.OnLoadResurce<Sprite>(ResourceManager.ResurceEnum.SPRITE_CHARACTER, "chara_single_" + charaDataList[i].key);
                    DataManager.CharaDic.Add(charaDataList[i].key, charaDataList[i]);

                    // Yields one frame per character, so the loading is spread over several frames
                    // instead of blocking a single one.
                    yield return null;
                }
            }

            // Runs after the master data is in place and before the canvas builds its UI.
            MissionManager.I.OnInit();

            yield return homeCanvas.OnInitUI();

            //
            // ロードの完了
            //
            SceneLoadManager.IsScenePrepareComplete = true;
        }
    }
}
