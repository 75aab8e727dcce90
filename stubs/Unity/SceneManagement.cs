// Stand-in for the Unity engine's UnityEngine.SceneManagement (SceneManager, Scene): scenes are
// built by the host through the SceneLoadRequested hook, which the frame loop calls at the end of
// the frame in which LoadScene was asked for.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        internal int handle;

        public string name => SceneManager.Info(handle)?.name;
        public int buildIndex => SceneManager.Info(handle)?.buildIndex ?? -1;
        public bool isLoaded => SceneManager.Info(handle)?.loaded ?? false;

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
        private static readonly List<(SceneInfo scene, AsyncOperation op)> pendingUnloads = new List<(SceneInfo, AsyncOperation)>();
        private static SceneInfo active;
        private static int nextHandle = 1;
        private static (string name, int index)? pendingLoad;

        // Stand-in only: the scenes of the build, by build index; LoadScene(int) and LoadScene(string)
        // map through it. The first one names the scene that is active at start (else "SampleScene").
        public static List<string> BuildScenes { get; } = new List<string>();

        // Stand-in only: called with (scene name, build index) at the end of the frame that asked for
        // LoadScene, after the old scenes' objects are destroyed and the new scene is the active one.
        // The host builds the scene's objects there.
        public static Action<string, int> SceneLoadRequested;

        static SceneManager()
        {
            ResetState();
        }

        internal static int ActiveHandle => active.handle;

        internal static SceneInfo Info(int handle)
        {
            return handle == DontDestroyOnLoadHandle ? dontDestroyOnLoad : loadedScenes.FirstOrDefault(s => s.handle == handle);
        }

        public static int sceneCount => loadedScenes.Count;

        public static Scene GetActiveScene() => new Scene { handle = active.handle };

        public static Scene GetSceneAt(int index) => new Scene { handle = loadedScenes[index].handle };

        public static void LoadScene(string sceneName) => pendingLoad = (sceneName, BuildScenes.IndexOf(sceneName));

        public static void LoadScene(int sceneBuildIndex)
        {
            string n = sceneBuildIndex >= 0 && sceneBuildIndex < BuildScenes.Count ? BuildScenes[sceneBuildIndex] : "Scene" + sceneBuildIndex;
            pendingLoad = (n, sceneBuildIndex);
        }

        // The scene's objects are destroyed and the scene dropped at the end of the frame. As in Unity,
        // the last loaded scene cannot be unloaded (null is returned).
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

        // Called by EngineLoop at the end of the frame: pending unloads, then a pending single-mode load.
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
            }
            loadedScenes.Clear();
            active = new SceneInfo { handle = nextHandle++, name = n, buildIndex = index, loaded = true };
            loadedScenes.Add(active);
            SceneLoadRequested?.Invoke(n, index);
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
