using UnityEngine;

using Brimelin.Manager.Game;
using Brimelin.Manager.SceneLoad;
using Brimelin.Utility;

namespace Brimelin.Controller.Maker
{
    /// <summary>
    /// Pre title scene maker.
    /// </summary>
    public class BootSceneMaker : MonoBehaviour, ISceneMaker
    {
        /// <summary>
        /// The init canvas fitter ctrl.
        /// </summary>
        [SerializeField]
        private CanvasFitter InitCanvasFitterCtrl;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            SystemUtility.FullScreenMode = true;
        }

        /// <summary>
        /// ゲーム処理前の一度だけの初期化.
        /// </summary>
        private void Start()
        {
            InitCanvasFitterCtrl.OnInitOnce();
            OnGameSceneLoaded();
        }

        /// <summary>
        /// ゲームシーンがロードされてら
        /// </summary>
        public void OnGameSceneLoaded()
        {
            //
            // タイトル画面へ移動
            //
            GameManager.OnSwitchEvent(GameManager.GameEventEnum.TITLE, SceneLoadManager.SceneLoadEnum.NONE_SINGLE);
        }

        /// <summary>
        /// ゲームステータスが切り替わった時
        /// </summary>
        public void OnGameEventSwitched()
        {
        }
    }
}
