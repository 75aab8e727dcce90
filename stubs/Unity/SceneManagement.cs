// Stand-in for the Unity engine's UnityEngine.SceneManagement (SceneManager, Scene): scenes are
// built by the host through the SceneLoadRequested hook, which the frame loop calls at the end of
// the frame in which LoadScene was asked for.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;

        public string name => SceneManager.Info(handle)?.name;
        public int buildIndex => SceneManager.Info(handle)?.buildIndex ?? -1;
        public bool isLoaded => SceneManager.Info(handle)?.loaded ?? false;
        public string path => name;
        public int rootCount => GetRootGameObjects().Length;
        public int handleValue => handle;

        public bool IsValid() => SceneManager.Info(handle) != null;

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Runtime.gameObjects.Where(g => g.transform.parent == null && g.sceneHandle == h && !g.destroyed).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            internal int handle;
            internal string name;
            internal int buildIndex;
            internal bool loaded;
        }

        internal const int DontDestroyOnLoadHandle = -1;

        private static readonly List<SceneInfo> loadedScenes = new List<SceneInfo>();
        private static readonly SceneInfo dontDestroyOnLoad = new SceneInfo { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
        private static SceneInfo active;
        private static int nextHandle = 1;
        private static (string name, int index)? pendingLoad;
        private static readonly List<(SceneInfo scene, AsyncOperation op)> pendingUnloads = new List<(SceneInfo, AsyncOperation)>();

        // Stand-in only: the scenes of the build, by build index; LoadScene(int) and LoadScene(string) map through it.
        public static List<string> BuildScenes { get; } = new List<string>();

        // Stand-in only: called with (scene name, build index) at the end of the frame that asked for
        // LoadScene, after the old scene's objects are destroyed and the new scene is the active one.
        // The host builds the scene's objects in it.
        public static Action<string, int> SceneLoadRequested;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        static SceneManager()
        {
            ResetState();
        }

        internal static int ActiveHandle => active.handle;

        internal static SceneInfo Info(int handle)
        {
            if (handle == DontDestroyOnLoadHandle)
            {
                return dontDestroyOnLoad;
            }
            return loadedScenes.FirstOrDefault(s => s.handle == handle);
        }

        internal static Scene GetByHandle(int handle) => new Scene { handle = handle };

        public static int sceneCount => loadedScenes.Count;
        public static int loadedSceneCount => loadedScenes.Count;
        public static int sceneCountInBuildSettings => BuildScenes.Count;

        public static Scene GetActiveScene() => new Scene { handle = active.handle };
        public static Scene GetSceneAt(int index) => new Scene { handle = loadedScenes[index].handle };

        public static Scene GetSceneByName(string name)
        {
            SceneInfo s = loadedScenes.FirstOrDefault(x => x.name == name);
            return new Scene { handle = s?.handle ?? 0 };
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneInfo s = loadedScenes.FirstOrDefault(x => x.handle == scene.handle);
            if (s == null)
            {
                return false;
            }
            active = s;
            return true;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => RequestLoad(sceneName, BuildScenes.IndexOf(sceneName), mode);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            string n = sceneBuildIndex >= 0 && sceneBuildIndex < BuildScenes.Count ? BuildScenes[sceneBuildIndex] : "Scene" + sceneBuildIndex;
            RequestLoad(n, sceneBuildIndex, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(sceneName, mode);
            return loadOperation;
        }

        private static AsyncOperation loadOperation = new AsyncOperation();

        private static void RequestLoad(string n, int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Additive)
            {
                SceneInfo s = new SceneInfo { handle = nextHandle++, name = n, buildIndex = index, loaded = true };
                loadedScenes.Add(s);
                SceneInfo previous = active;
                active = s;
                SceneLoadRequested?.Invoke(n, index);
                active = previous;
                sceneLoaded?.Invoke(new Scene { handle = s.handle }, mode);
                return;
            }
            pendingLoad = (n, index);
            loadOperation = new AsyncOperation();
        }

        // Destroys the scene's objects and drops it from the loaded scenes at the end of the frame.
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneInfo s = loadedScenes.FirstOrDefault(x => x.handle == scene.handle);
            if (s == null || pendingUnloads.Any(u => u.scene == s))
            {
                return null;
            }
            if (loadedScenes.Count(x => !pendingUnloads.Any(u => u.scene == x)) <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + s.name + " is not supported.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pendingUnloads.Add((s, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        // Called by EngineLoop at the end of the frame.
        internal static void ProcessPendingLoad()
        {
            foreach (var (scene, op) in pendingUnloads.ToArray())
            {
                foreach (GameObject go in new Scene { handle = scene.handle }.GetRootGameObjects())
                {
                    Runtime.DestroyNow(go);
                }
                scene.loaded = false;
                loadedScenes.Remove(scene);
                if (active == scene)
                {
                    active = loadedScenes.FirstOrDefault() ?? scene;
                }
                sceneUnloaded?.Invoke(new Scene { handle = scene.handle });
                op.Complete();
            }
            pendingUnloads.Clear();
            if (pendingLoad == null)
            {
                return;
            }
            var (n, index) = pendingLoad.Value;
            pendingLoad = null;
            foreach (GameObject go in Runtime.gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && go.sceneHandle != DontDestroyOnLoadHandle)
                {
                    Runtime.DestroyNow(go);
                }
            }
            foreach (SceneInfo old in loadedScenes)
            {
                old.loaded = false;
                sceneUnloaded?.Invoke(new Scene { handle = old.handle });
            }
            loadedScenes.Clear();
            active = new SceneInfo { handle = nextHandle++, name = n, buildIndex = index, loaded = true };
            loadedScenes.Add(active);
            Time.LevelLoaded();
            SceneLoadRequested?.Invoke(n, index);
            loadOperation.Complete();
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void ResetState()
        {
            loadedScenes.Clear();
            pendingUnloads.Clear();
            pendingLoad = null;
            active = new SceneInfo { handle = nextHandle++, name = BuildScenes.Count > 0 ? BuildScenes[0] : "SampleScene", buildIndex = 0, loaded = true };
            loadedScenes.Add(active);
        }
    }
}
