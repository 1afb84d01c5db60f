namespace Brimelin.Controller.Maker
{
    /// <summary>
    /// 各シーンの SceneMaker が実装する（SceneLoadManager がシーン遷移の区切りで呼ぶ）
    /// </summary>
    public interface ISceneMaker
    {
        /// <summary>
        /// ゲームシーンがロードされたら
        /// </summary>
        void OnGameSceneLoaded();

        /// <summary>
        /// ゲームステータスが切り替わった時
        /// </summary>
        void OnGameEventSwitched();
    }
}
