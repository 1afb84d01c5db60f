/*
 * Prepares the gacha scene. On load it builds a dictionary of characters the player does not hold,
 * waits for GachaCanvas.OnInitUI, flags the scene as ready and shows the AdMob banner. The
 * dictionary is public, and OnInitUnHoldingCharaList can be called again to rebuild it from the
 * current saved holdings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Brimelin.Base;
using Brimelin.Class;
using Brimelin.Manager.Data;
using Brimelin.Manager.Game;
using Brimelin.Manager.Resource;
using Brimelin.Manager.SceneLoad;
using Brimelin.Manager.ThirdParty;

namespace Brimelin.Controller.Maker
{
    /// <summary>
    /// Gacha scene maker.
    /// </summary>
    public class GachaSceneMaker : BaseSingletonMonoBehaviour<GachaSceneMaker>, ISceneMaker
    {
        /// <summary>
        /// The base envet controller.
        /// </summary>
        [Header("Controller")]
        public GachaCanvas gachaCanvas;

        /// <summary>
        /// 未保有キャラクターの辞書
        /// </summary>
        public Dictionary<string, CharaClass> unHoldingCharaDic;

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
        /// 未保有キャラクターの辞書生成
        /// </summary>
        public void OnInitUnHoldingCharaList()
        {
            unHoldingCharaDic = new Dictionary<string, CharaClass>();

            // Reads the saved comma list as ints; with nothing saved this is {1,2,3,4,5}.
            // DataManager.CharaDic must already be loaded, since it is iterated below.
            int[] holdingKeys = DataManager.OnGet<int[]>(DataManager.SaveKeyEnum.HOLDING_CHARA_KEY_LIST);

            foreach (string charaKey in DataManager.CharaDic.Keys)
            {
                CharaClass charaData = DataManager.CharaDic[charaKey];

                // FirstOrDefault returns 0 when no held key matches, so 0 means not held. Example:
                // with holdings {1,2,3}, character key "7" finds no match, gives 0 and is added;
                // key "2" returns 2 and is skipped.
                if (holdingKeys.FirstOrDefault(holdingCharaKey => holdingCharaKey.ToString() == charaData.key) == 0)
                {
                    unHoldingCharaDic.Add(charaKey, charaData);
                }
            }
        }

        /// <summary>
        /// gachaSceneのメッセージ受け取り
        /// </summary>
        private IEnumerator CheckSceneEssential()
        {
            // Built before the canvas setup starts, so the dictionary already exists while the UI
            // initialises.
            OnInitUnHoldingCharaList();

            yield return gachaCanvas.OnInitUI();

            //
            // ロードの完了
            //
            SceneLoadManager.IsScenePrepareComplete = true;
        }
    }
}
