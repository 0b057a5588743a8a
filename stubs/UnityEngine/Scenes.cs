// Stand-in for Unity's UnityEngine.SceneManagement: the active scene, its root objects, the
// build list of scene paths (set by the host with SetBuildScenes, not Unity API) and LoadScene.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        internal int buildIndex;
        internal string path;
    }

    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        private readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public int buildIndex => _data?.buildIndex ?? -1;

        public string name => System.IO.Path.GetFileNameWithoutExtension(_data?.path ?? string.Empty);

        public bool IsValid()
        {
            return _data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            var data = _data;
            return Engine.objects.Where(x => x.transform.parent == null && x.sceneData == data).ToArray();
        }
    }

    public static class SceneManager
    {
        private static readonly List<string> _buildScenes = new List<string>();
        internal static SceneData activeScene = new SceneData { buildIndex = -1, path = string.Empty };
        internal static readonly SceneData dontDestroyScene = new SceneData { buildIndex = -1, path = "DontDestroyOnLoad" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings => _buildScenes.Count;

        public static Scene GetActiveScene()
        {
            return new Scene(activeScene);
        }

        /// <summary>
        /// Stand-in only: the host names the scenes of the build, in build order.
        /// </summary>
        public static void SetBuildScenes(params string[] paths)
        {
            _buildScenes.Clear();
            _buildScenes.AddRange(paths);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            // Unloads and switches scenes at once, unlike Unity, which loads the new scene in the
            // next frame.
            var old = activeScene;
            foreach (var go in Engine.objects.Where(x => x.transform.parent == null && x.sceneData == old).ToArray())
            {
                Engine.DestroyNow(go);
            }
            activeScene = new SceneData { buildIndex = sceneBuildIndex, path = SceneUtility.GetScenePathByBuildIndex(sceneBuildIndex) };
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName)
        {
            // A name not in the build list gives index -1, which still unloads the current scene,
            // unlike Unity, which logs an error and loads nothing.
            LoadScene(_buildScenes.FindIndex(x => x == sceneName || System.IO.Path.GetFileNameWithoutExtension(x) == sceneName));
        }

        internal static string PathOf(int index)
        {
            return index >= 0 && index < _buildScenes.Count ? _buildScenes[index] : string.Empty;
        }

        internal static void ResetScenes()
        {
            _buildScenes.Clear();
            sceneLoaded = null;
            activeScene = new SceneData { buildIndex = -1, path = string.Empty };
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return SceneManager.PathOf(buildIndex);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
