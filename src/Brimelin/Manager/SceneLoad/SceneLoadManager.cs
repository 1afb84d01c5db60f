/*
 * Drives scene transitions. The chosen SceneLoadEnum name is split into an animation part and a
 * scene-mode part, stored in two fields, and a coroutine then loads or removes the scene named
 * after GameManager.CurrentGameEvent. With LOADING, an additive "Load" scene is shown first. The
 * real transition runs only after its LoadCanvas reports that the fade-in is done; then the
 * previous event's scene is unloaded and the fade-out is released. After the scene work, and again
 * at the end, a SceneMaker component in the active scene is found by name and called through
 * reflection.
 */
using Brimelin.Base;
using Brimelin.Controller;
using Brimelin.Controller.Enum;
using Brimelin.Manager.Game;
using Brimelin.Utility;
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brimelin.Manager.SceneLoad
{

    /// <summary>
    /// シーン管理
    /// </summary>
    public class SceneLoadManager : BaseSingletonMonoBehaviour<SceneLoadManager>
    {
        /// <summary>
        /// 読み込み時のアニメーション有無
        /// </summary>
        private enum LoadAnimationModeEnum
        {
            NONE,
            LOADING
        }
        /// <summary>
        /// Written by OnForceScene before the coroutine starts and read later by ForceScene,
        /// LoadSceneCore and LoadScene, so the running coroutine sees whatever value is current at
        /// each read.
        /// </summary>
        private LoadAnimationModeEnum m_loadAnimMode;


        /// <summary>
        /// シーンの読み込み方法
        /// </summary>
        public enum SceneLoadEnum
        {
            NONE_ADD,
            NONE_REMOVE,
            NONE_SINGLE,
            LOADING_ADD,
            LOADING_REMOVE,
            LOADING_SINGLE
        }

        /// <summary>
        /// シーンの指定方法
        /// </summary>
        private enum LoadSceneModeEnum
        {
            ADD,
            REMOVE,
            SINGLE
        }
        private LoadSceneModeEnum m_loadSceneMode;

        /// <summary>
        /// シーン遷移中判定
        /// </summary>
        public static bool IsSceneProcessing { get; set; }

        /// <summary>
        /// シーン準備判定
        /// </summary>
        public static bool IsScenePrepareComplete { get; set; }


        /// <summary>
        /// 次のシーンを強制的にロードする
        /// </summary>
        /// <param name="sceneLoadEnum">シーン読み込み時の設定</param>
        public void OnForceScene(SceneLoadEnum sceneLoadEnum)
        {
            // ForceScene's LOADING path waits for IsScenePrepareComplete to become true, and this
            // class only ever sets it to false.
            IsSceneProcessing = true;
            IsScenePrepareComplete = false;

            // 効率化の為、文字列をもとに enum を設定する
            string[] words = sceneLoadEnum.ToString().Split(new char[] { '_' });

            // Example: LOADING_SINGLE splits into "LOADING" and "SINGLE", which sets the animation
            // mode to LOADING and the scene mode to SINGLE. Every SceneLoadEnum name has exactly
            // these two parts, so both fields are set on each call.
            for (int i = 0; i < words.Length; i++)
            {
                switch (words[i])
                {
                    case "NONE":
                        m_loadAnimMode = LoadAnimationModeEnum.NONE;
                        break;
                    case "LOADING":
                        m_loadAnimMode = LoadAnimationModeEnum.LOADING;
                        break;
                    case "ADD":
                        m_loadSceneMode = LoadSceneModeEnum.ADD;
                        break;
                    case "REMOVE":
                        m_loadSceneMode = LoadSceneModeEnum.REMOVE;
                        break;
                    case "SINGLE":
                        m_loadSceneMode = LoadSceneModeEnum.SINGLE;
                        break;
                }
            }

            StartCoroutine(ForceScene());
        }

        /// <summary>
        /// シーンロードを行う
        /// </summary>
        private IEnumerator ForceScene()
        {
            // ロード画面を挟む場合
            switch (m_loadAnimMode)
            {
                case LoadAnimationModeEnum.NONE:

                    // 画面遷移本処理
                    yield return LoadSceneCore();

                    break;

                case LoadAnimationModeEnum.LOADING:

                    // 独自のロード画面を加算読み込み
                    AsyncOperation async = SceneManager.LoadSceneAsync("Load", LoadSceneMode.Additive);

                    // The "Load" scene must be fully loaded before GameObject.Find can locate its
                    // LoadCanvas.
                    while (!async.isDone)
                    {
                        yield return null;
                    }

                    // 独自のロードシーンの制御判定に使用するスクリプトの取得
                    LoadCanvas loadSceneUI = GameObject.Find("LoadCanvas").GetComponent(nameof(LoadCanvas)) as LoadCanvas;

                    // ロード画面のフェードアウトが完了するまでのループ判定
                    // 実行時はヒエラルキー上には存在しない（ロード時に加算読み込みを行い、ロード完了後削除する為）
                    while (loadSceneUI.LoadSceneStatus != LoadSceneEnum.FADE_OUT_COMPLETE)
                    {
                        // ロード画面のフェードインが完了し、フェードアウト処理に移行する直前の状態
                        if (loadSceneUI.LoadSceneStatus == LoadSceneEnum.FADE_IN_COMPLETE)
                        {
                            // 画面遷移本処理
                            yield return LoadSceneCore();

                            // 一つ前のシーンの削除（ロード画面自身の破棄はステータス取得以下で実行する）
                            string sceneName = GameManager.PreviousGameEvent.ToString().ToSceneFormat();

                            // In SINGLE mode LoadScene has already unloaded every scene except the
                            // new one and "Load", so this check keeps an already removed scene
                            // from being unloaded again.
                            if (ContainsScene(sceneName))
                            {
                                yield return SceneManager.UnloadSceneAsync(sceneName);
                            }

                            // シーン遷移処理の完了判定
                            while (!IsScenePrepareComplete)
                            {
                                // シーン遷移処理が未完了
                                yield return null;
                            }

                            // ロード画面の表示を次に進める
                            loadSceneUI.LoadSceneStatus = LoadSceneEnum.FADE_OUT_START;
                        }

                        // Polled once per frame. Because FADE_OUT_START is written after the core
                        // load, the status leaves FADE_IN_COMPLETE and the load block runs once
                        // per transition.
                        yield return null;
                    }

                    // 独自のロード画面を削除
                    yield return SceneManager.UnloadSceneAsync("Load");

                    break;
            }

            // Cleared only after the loading screen has been removed, so IsSceneProcessing stays
            // true for the whole transition.
            IsSceneProcessing = false;

            // Acts on whichever scene is active now: the one LoadScene activated or, for REMOVE,
            // the one RemoveScene activated.
            GameEventSwitched();
        }

        /// <summary>
        /// コアシーン制御処理
        /// </summary>
        private IEnumerator LoadSceneCore()
        {
            // ADD and SINGLE both load the current event's scene and differ only inside LoadScene.
            // REMOVE loads nothing and only drops the active scene.
            switch (m_loadSceneMode)
            {
                case LoadSceneModeEnum.ADD:
                case LoadSceneModeEnum.SINGLE:
                    yield return LoadScene();
                    break;

                case LoadSceneModeEnum.REMOVE:
                    yield return RemoveScene();
                    break;
            }

            // Runs right after the scene work in both animation modes. In the LOADING path this is
            // before the old scene and the loading screen are unloaded.
            GameSceneLoaded();
        }

        /// <summary>
        /// 読み込みシーンの設定
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadScene()
        {
            // 親シーン名を "Sample"、子シーン名を "SampleScene" と命名する
            string nextSceneName = GameManager.CurrentGameEvent.ToString().ToSceneFormat();

            // nextScene を additive で読み込んでくる
            LoadSceneMode loadSceneMode = (m_loadSceneMode == LoadSceneModeEnum.ADD) ? LoadSceneMode.Additive : LoadSceneMode.Single;

            // With a loading screen the load is always additive, because a Single load would also
            // unload the "Load" scene still on screen; SINGLE then clears the other scenes itself
            // below. So NONE_SINGLE uses LoadSceneMode.Single, while LOADING_SINGLE, LOADING_ADD
            // and NONE_ADD load additively.
            loadSceneMode = (m_loadAnimMode == LoadAnimationModeEnum.LOADING) ? LoadSceneMode.Additive : loadSceneMode;

            // シーンの読み込みを実行するかどうかの判定（シーンが加算状態ならば読み込まない）
            bool isLoad = true;

            // Only SINGLE skips the load when a scene of that name is already open. ADD loads
            // regardless.
            if (m_loadSceneMode == LoadSceneModeEnum.SINGLE)
            {
                // 重複チェック
                for (int i = 0; i < SceneManager.sceneCount; i++)
                {
                    if (nextSceneName == SceneManager.GetSceneAt(i).name)
                    {
                        isLoad = false;
                        break;
                    }
                }
            }

            if (isLoad)
            {
                AsyncOperation async = SceneManager.LoadSceneAsync(nextSceneName, loadSceneMode);

                // シーンの読み込みが終わるまで待つ
                while (!async.isDone)
                {
                    yield return null;
                }
            }

            // 読み込んだシーンをアクティブにする
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(nextSceneName));

            // 複数シーンの読み込みでなければ、他シーンを破棄する
            if (m_loadSceneMode == LoadSceneModeEnum.SINGLE)
            {
                // クリア対象の特定(破棄で後ろのシーンの番号が詰まるため、末尾から辿る)
                for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
                {
                    string sceneName = SceneManager.GetSceneAt(i).name;

                    // "Load" is kept so that ForceScene can still run its fade-out and unload it
                    // afterwards.
                    if (nextSceneName != sceneName && sceneName != "Load")
                    {
                        yield return SceneManager.UnloadSceneAsync(sceneName);
                    }
                }
            }
        }

        /// <summary>
        /// 新たな読み込みを行わず、既存のシーンを破棄する
        /// </summary>
        /// <returns></returns>
        private IEnumerator RemoveScene()
        {
            // バグ回避の為アクティブシーンの変更用 Scene
            Scene preActiveScene = SceneManager.GetActiveScene();

            // The current event's scene must already be loaded for SetActiveScene to make it
            // active. The previously active scene is then unloaded without waiting, so
            // GameSceneLoaded can run while that unload is still in progress.
            string sceneName = GameManager.CurrentGameEvent.ToString().ToSceneFormat();

            // アクティブシーンを一時的に変更
            yield return SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));

            // シーンのアンロード
            SceneManager.UnloadSceneAsync(preActiveScene);
        }

        /// <summary>
        /// ゲームシーン読み込み完了後の処理
        /// </summary>
        private void GameSceneLoaded()
        {
            // Expects a GameObject named after the active scene plus "SceneMaker", carrying a
            // component whose type has that same name. If Find returns null, or GetMethod finds no
            // OnGameSceneLoaded, this chain throws. The method is invoked with no arguments.
            Component sceneMaker = GameObject.Find(SceneManager.GetActiveScene().name + "SceneMaker").GetComponent(SceneManager.GetActiveScene().name + "SceneMaker");
            MethodInfo methodInfo = sceneMaker.GetType().GetMethod("OnGameSceneLoaded");
            methodInfo.Invoke(sceneMaker, null);
        }

        /// <summary>
        /// ゲームイベント切り替え後の処理
        /// </summary>
        private void GameEventSwitched()
        {
            // Same lookup as GameSceneLoaded, but calls OnGameEventSwitched once the whole
            // transition, including any loading screen, has finished.
            Component sceneMaker = GameObject.Find(SceneManager.GetActiveScene().name + "SceneMaker").GetComponent(SceneManager.GetActiveScene().name + "SceneMaker");
            MethodInfo methodInfo = sceneMaker.GetType().GetMethod("OnGameEventSwitched");
            methodInfo.Invoke(sceneMaker, null);
        }

        /// <summary>
        /// Hierarchy 上のシーン存在判定
        /// </summary>
        /// <param name="sceneName">ユニークなシーン名</param>
        /// <returns></returns>
        private bool ContainsScene(string sceneName)
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (SceneManager.GetSceneAt(i).name == sceneName)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
