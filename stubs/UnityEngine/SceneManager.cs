// Stand-in for UnityEngine.SceneManagement: scenes are built by code the host registers under each scene name; objects made
// while a scene is built go into it and start their lifecycle when the whole scene is in place, as on a scene load.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        internal string name;
        internal int handle;
        internal bool building;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        readonly SceneData m_data;

        internal Scene(SceneData data)
        {
            m_data = data;
        }

        public string name => m_data?.name;
        public int handle => m_data?.handle ?? 0;
        public bool isLoaded => m_data != null && SceneManager.s_loaded.Contains(m_data);
        public int rootCount => m_data?.roots.Count ?? 0;

        public bool IsValid() => m_data != null;

        public GameObject[] GetRootGameObjects()
        {
            if (m_data == null)
            {
                throw new ArgumentException("The scene is invalid.");
            }
            return m_data.roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_data == b.m_data;
        public static bool operator !=(Scene a, Scene b) => a.m_data != b.m_data;
        public override bool Equals(object other) => other is Scene scene && scene == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> s_loaded = new List<SceneData>();
        static readonly List<AsyncOperation> s_queue = new List<AsyncOperation>();
        static SceneData s_building;
        static string s_pendingLoad;
        static int s_nextHandle;

        /// <summary>Host-side: the code that builds a scene, as the engine would load it from the build settings.</summary>
        public static void RegisterScene(string sceneName, Action builder) => s_builders[sceneName] = builder;

        public static int sceneCount => s_loaded.Count;

        public static Scene GetSceneAt(int index) => new Scene(s_loaded[index]);

        public static Scene GetActiveScene() => new Scene(s_loaded.FirstOrDefault());

        public static Scene GetSceneByName(string name) => new Scene(s_loaded.FirstOrDefault(s => s.name == name));

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>A single load asked during a frame happens at the end of that frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // An additive load is built at once here, even during a frame, and so is a single load
            // asked outside a frame, whereas Unity loads a scene asked with LoadScene in the next
            // frame.
            if (mode == LoadSceneMode.Additive)
            {
                Build(sceneName);
            }
            else if (Application.s_inFrame)
            {
                s_pendingLoad = sceneName;
            }
            else
            {
                UnloadAll();
                Build(sceneName);
            }
        }

        /// <summary>Loads complete in the order asked, one at a time; progress stops at 0.9 until allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation(sceneName, mode);
            s_queue.Add(operation);
            return operation;
        }

        internal static void ProcessAsync()
        {
            if (s_queue.Count == 0)
            {
                return;
            }
            AsyncOperation operation = s_queue[0];
            // Progress jumps to 0.9 in one call here, where Unity's rises while the scene loads;
            // the scene is built only on a later call made with allowSceneActivation set.
            if (operation.progress < 0.9f)
            {
                operation.progress = 0.9f;
                return;
            }
            if (!operation.allowSceneActivation)
            {
                return;
            }
            s_queue.RemoveAt(0);
            if (operation.m_mode == LoadSceneMode.Single)
            {
                UnloadAll();
            }
            Build(operation.m_sceneName);
            operation.progress = 1f;
            operation.isDone = true;
        }

        internal static void LoadPending()
        {
            if (s_pendingLoad != null)
            {
                string sceneName = s_pendingLoad;
                s_pendingLoad = null;
                LoadScene(sceneName);
            }
        }

        internal static void Reset()
        {
            UnloadAll();
            s_queue.Clear();
            s_pendingLoad = null;
            s_building = null;
        }

        static void UnloadAll()
        {
            foreach (SceneData scene in s_loaded.ToArray())
            {
                foreach (GameObject root in scene.roots.ToArray())
                {
                    Object.DestroyImmediate(root);
                }
            }
            s_loaded.Clear();
        }

        static void Build(string sceneName)
        {
            if (!s_builders.TryGetValue(sceneName, out Action builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            var scene = new SceneData { name = sceneName, handle = ++s_nextHandle, building = true };
            s_loaded.Add(scene);
            SceneData previous = s_building;
            s_building = scene;
            try
            {
                builder();
            }
            finally
            {
                s_building = previous;
                scene.building = false;
            }
            foreach (GameObject root in scene.roots.ToArray())
            {
                if (root.IsLive)
                {
                    root.Activate();
                }
            }
        }

        internal static SceneData SceneForNewObjects()
        {
            if (s_building != null)
            {
                return s_building;
            }
            if (s_loaded.Count == 0)
            {
                s_loaded.Add(new SceneData { name = "Untitled", handle = ++s_nextHandle });
            }
            return s_loaded[0];
        }
    }
}
