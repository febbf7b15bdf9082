// Stand-in for Unity's UnityEngine.SceneManagement. Scene files are not written here: the host registers a
// builder for each scene name (SceneManager.RegisterScene), and loading a scene runs it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded;
    }

    public struct Scene : IEquatable<Scene>
    {
        internal SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => isLoaded;
        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return Engine.SceneObjects().Where(g => g.transform.parent == null && g.sceneRef.data == d).ToArray();
        }
        public bool Equals(Scene other) => data == other.data;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> registry = new List<(string, Action)>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData active;
        static SceneData dontDestroy;
        static readonly List<(AsyncOperation op, int frame)> pending = new List<(AsyncOperation, int)>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host hook: what a scene file would hold. The builder creates the scene's objects; the scene's
        /// build index is its place in the order of registration.</summary>
        public static void RegisterScene(string name, Action build)
        {
            registry.RemoveAll(r => r.name == name);
            registry.Add((name, build));
        }

        static SceneManager() => Reset();

        /// <summary>Forgets every loaded scene, as at a new start of the program.</summary>
        internal static void Reset()
        {
            loadedScenes.Clear();
            pending.Clear();
            dontDestroy = null;
            // The program starts in an empty scene named Untitled, whereas a Unity player starts
            // in the scene at build index 0.
            active = new SceneData { name = "Untitled", loaded = true };
            loadedScenes.Add(active);
            sceneLoaded = null;
        }

        public static Scene GetActiveScene() => new Scene(active);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex, mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= registry.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            return LoadSceneAsync(registry[sceneBuildIndex].name, mode);
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = registry.FindIndex(r => r.name == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            // Progress is 0.9 from the start and the load waits only for the next frame, whereas
            // Unity's progress climbs while the scene loads.
            var op = new AsyncOperation { progress = 0.9f };
            op.onActivate = () => Load(index, mode);
            pending.Add((op, Time.frameCount));
            return op;
        }

        /// <summary>Runs at the start of each frame: scene loads asked for in an earlier frame take place.</summary>
        internal static void ProcessPending()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.frame >= Time.frameCount || !p.op.allowSceneActivation) continue;
                pending.Remove(p);
                p.op.Complete();
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in loadedScenes.ToArray())
                    if (s != dontDestroy) Unload(s);
            var data = new SceneData { name = registry[index].name, loaded = true };
            loadedScenes.Add(data);
            if (mode == LoadSceneMode.Single) active = data;
            Time.levelLoadTime = Time.time;
            Engine.BuildScene(data, registry[index].build);
            // Only sceneLoaded is raised here; Unity also raises sceneUnloaded for each unloaded
            // scene and activeSceneChanged when the active scene changes.
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        static void Unload(SceneData s)
        {
            foreach (GameObject go in new Scene(s).GetRootGameObjects()) go.DestroyNow();
            s.loaded = false;
            loadedScenes.Remove(s);
            if (active == s) active = loadedScenes.FirstOrDefault(x => x != dontDestroy);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (dontDestroy == null)
            {
                dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
                loadedScenes.Add(dontDestroy);
            }
            root.sceneRef = new Scene(dontDestroy);
        }
    }
}
