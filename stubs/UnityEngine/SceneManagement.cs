/*
 * Stand-in for UnityEngine.SceneManagement. The scene files are missing: a load builds the scene
 * from World.SceneRoots at once (its objects wake) and its AsyncOperation is done; an unload
 * destroys the scene's objects. A single load unloads every other scene and makes the new one
 * active; the DontDestroyOnLoad scene is not in the scene list.
 */
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal SceneData data;

        public string name => data?.name;
    }

    public static class SceneManager
    {
        public static int sceneCount => World.Scenes.Count;

        public static Scene GetSceneAt(int index)
        {
            return new Scene { data = World.Scenes[index] };
        }

        public static Scene GetActiveScene()
        {
            return new Scene { data = World.ActiveScene };
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { data = World.Scenes.FirstOrDefault(s => s.name == name) };
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !World.Scenes.Contains(scene.data)) return false;
            World.ActiveScene = scene.data;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!World.SceneRoots.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded");
                return null;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData other in World.Scenes.ToList()) World.UnloadScene(other);
            }
            World.LoadScene(sceneName, mode == LoadSceneMode.Single);
            return new AsyncOperation { isDone = true };
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.data == null || !World.Scenes.Contains(scene.data)) return null;
            World.UnloadScene(scene.data);
            return new AsyncOperation { isDone = true };
        }
    }
}
