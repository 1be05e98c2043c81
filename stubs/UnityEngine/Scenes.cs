// Stand-in for the Unity engine's SceneManagement: named scenes whose contents the Host places, loaded at the end of a frame.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.UI
{
    internal static class NamespaceAnchor
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        internal string sceneName;

        public string name => sceneName ?? "";
    }

    public static class SceneManager
    {
        internal static string activeName = "";
        static string pending;
        static readonly List<AsyncOperation> ops = new List<AsyncOperation>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { sceneName = activeName };

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(Host.BuildScenes[sceneBuildIndex]);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { scene = sceneName };
            ops.Add(op);
            return op;
        }

        internal static void EndOfFrame()
        {
            if (pending != null)
            {
                string name = pending;
                pending = null;
                Host.LoadSceneNow(name);
            }
            if (ops.Count > 0)
            {
                AsyncOperation op = ops[0];
                if (op.progressValue < 0.9f)
                {
                    // Progress here rises by a fixed 0.3 each frame, so it reaches 0.9 on the
                    // third frame. In Unity it follows the actual loading.
                    op.progressValue = Mathf.Min(0.9f, op.progressValue + 0.3f);
                }
                else if (op.allowSceneActivation)
                {
                    ops.RemoveAt(0);
                    Host.LoadSceneNow(op.scene);
                    op.progressValue = 1f;
                    op.done = true;
                }
            }
        }

        internal static void RaiseLoaded()
        {
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void Clear()
        {
            activeName = "";
            pending = null;
            ops.Clear();
            sceneLoaded = null;
        }
    }
}
