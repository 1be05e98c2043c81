// Stand-in for the Unity engine's player loop: the Host runs frames, lifecycle messages, coroutines, Invoke and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
            internal float rate;
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static bool loading;

        public static Dictionary<string, Action> Scenes { get; } = new Dictionary<string, Action>();
        public static List<string> BuildScenes { get; } = new List<string>();
        public static bool Quit { get; set; }
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static List<Exception> Errors { get; } = new List<Exception>();
        public static List<Touch> Touches { get; } = new List<Touch>();

        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            gameObjects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Scenes.Clear();
            BuildScenes.Clear();
            SceneManager.Clear();
            PlayerPrefs.DeleteAll();
            Time.Reset();
            Input.Reset();
            Touches.Clear();
            Random.InitState(0);
            Physics.Reset();
            AudioListener.volume = 1f;
            Quit = false;
            OpenedUrls.Clear();
            Errors.Clear();
            Object.byId.Clear();
        }

        public static GameObject MakePrefab(string name)
        {
            var go = new GameObject(name);
            go.prefab = true;
            return go;
        }

        public static void Press(KeyCode key) => Input.pendingKeys.Add(key);
        public static void Click(int button = 0) => Input.pendingButtons.Add(button);

        public static void LoadScene(string name) => LoadSceneNow(name);

        public static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in SceneComponents<MonoBehaviour>(false))
            {
                Message(mb, message, arg);
            }
        }

        public static void Run(float seconds, float step = 1f / 60f)
        {
            int n = (int)Math.Ceiling(seconds / step - 1e-4);
            for (int i = 0; i < n; i++)
            {
                Frame(step);
            }
        }

        /// <summary>
        /// FixedUpdate and the physics step run at most once per frame, with the frame's own step
        /// and only when Time.deltaTime is above zero, while Unity runs them on a fixed timestep
        /// zero or more times per frame.
        /// </summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            RunStarts();
            if (Time.deltaTime > 0f)
            {
                CallAll("FixedUpdate");
                Physics.Step();
            }
            CallAll("Update");
            RunInvokes();
            RunCoroutines(false);
            CallAll("LateUpdate");
            RunDestroys();
            RunCoroutines(true);
            RunDestroys();
            SceneManager.EndOfFrame();
        }

        internal static List<T> SceneComponents<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.InScene || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (go is T g)
                {
                    list.Add(g);
                }
                foreach (Component c in go.components)
                {
                    if (c is T t && !c.destroyed)
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in SceneComponents<MonoBehaviour>(false))
            {
                if (mb.onEnabled && !mb.started)
                {
                    DoStart(mb);
                }
            }
        }

        static void DoStart(MonoBehaviour mb)
        {
            mb.started = true;
            if (Call(mb, "Start", null) is IEnumerator e)
            {
                StartCoroutine(mb, e);
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in SceneComponents<MonoBehaviour>(false))
            {
                if (!mb.onEnabled || mb.destroyed)
                {
                    continue;
                }
                if (!mb.started)
                {
                    DoStart(mb);
                }
                if (mb.onEnabled && !mb.destroyed)
                {
                    Call(mb, message, null);
                }
            }
        }

        internal static void Activate(GameObject root)
        {
            if (loading)
            {
                return;
            }
            var list = new List<MonoBehaviour>();
            CollectBehaviours(root, list);
            foreach (MonoBehaviour mb in list)
            {
                ActivateOne(mb);
            }
        }

        static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    list.Add(mb);
                }
            }
            foreach (Transform t in go.transform.children)
            {
                CollectBehaviours(t.gameObject, list);
            }
        }

        internal static void ActivateOne(MonoBehaviour mb)
        {
            if (loading || mb.destroyed || !mb.go.activeInHierarchy || !mb.go.InScene)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabledFlag && !mb.onEnabled && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.onEnabled = true;
                Call(mb, "OnEnable", null);
            }
        }

        internal static void Deactivate(GameObject root)
        {
            var list = new List<MonoBehaviour>();
            CollectBehaviours(root, list);
            foreach (MonoBehaviour mb in list)
            {
                if (!mb.go.activeInHierarchy || !mb.go.InScene)
                {
                    StopCoroutines(mb, c => true);
                    if (mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        Call(mb, "OnDisable", null);
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabledFlag)
            {
                ActivateOne(mb);
            }
            else if (mb.onEnabled)
            {
                mb.onEnabled = false;
                Call(mb, "OnDisable", null);
            }
        }

        internal static void Message(MonoBehaviour mb, string name, object arg) => Call(mb, name, arg);

        internal static object Call(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, arg);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Console.Error.WriteLine("Exception in " + target.GetType().Name + "." + name + ": " + e.InnerException);
                return null;
            }
        }

        static MethodInfo Find(Type type, string name, object arg)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                methods[(type, name)] = found;
            }
            MethodInfo none = null;
            foreach (MethodInfo m in found)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    none ??= m;
                }
                else if (ps[0].ParameterType.IsInstanceOfType(arg))
                {
                    return m;
                }
            }
            return none;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // A routine on an inactive game object gives null silently here, while Unity logs an
            // error that the coroutine could not start because the game object is inactive.
            if (routine == null || (owner.go != null && !owner.go.activeInHierarchy))
            {
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner && match(c))
                {
                    c.done = true;
                }
            }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Errors.Add(e);
                    Console.Error.WriteLine("Exception in coroutine of " + c.owner.GetType().Name + ": " + e);
                    c.done = true;
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other && other.done)
                {
                    continue;
                }
                c.wait = y;
                c.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    c.waitUntil = Time.time + w.seconds;
                }
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.wait is WaitForEndOfFrame != endOfFrame)
                {
                    continue;
                }
                bool ready = c.wait switch
                {
                    WaitForEndOfFrame _ => true,
                    WaitForSeconds _ => Time.time >= c.waitUntil && Time.frameCount > c.waitFrame,
                    Coroutine other => other.done,
                    AsyncOperation op => op.isDone,
                    _ => Time.frameCount > c.waitFrame
                };
                if (ready)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || e.due > Time.time)
                {
                    continue;
                }
                // A rate of zero or less turns the entry into a one-shot Invoke here, while
                // Unity's InvokeRepeating throws when the repeat rate is not above a small
                // positive minimum.
                if (e.rate > 0f)
                {
                    e.due += e.rate;
                }
                else
                {
                    invokes.Remove(e);
                }
                if (!e.owner.destroyed)
                {
                    Call(e.owner, e.method, null);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (!(obj is null))
            {
                destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var list = new List<MonoBehaviour>();
                CollectBehaviours(go, list);
                foreach (MonoBehaviour mb in list)
                {
                    if (mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        Call(mb, "OnDisable", null);
                    }
                }
                foreach (MonoBehaviour mb in list)
                {
                    if (mb.awoken && !mb.destroyed)
                    {
                        Call(mb, "OnDestroy", null);
                    }
                }
                go.transform.SetParentRaw(null);
                MarkDestroyed(go);
            }
            else if (obj is Transform)
            {
                // Destroying a Transform is silently skipped, whereas Unity refuses it with an
                // error.
                return;
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        Call(mb, "OnDisable", null);
                    }
                    if (mb.awoken)
                    {
                        Call(mb, "OnDestroy", null);
                    }
                    Forget(mb);
                }
                c.go?.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                Call(obj, "OnDestroy", null);
                obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform t in go.transform.children.ToArray())
            {
                MarkDestroyed(t.gameObject);
            }
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    Forget(mb);
                }
            }
            go.destroyed = true;
            gameObjects.Remove(go);
        }

        static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb, c => true);
            invokes.RemoveAll(i => i.owner == (object)mb);
        }

        /// <summary>
        /// The whole load happens inside this call, with old roots destroyed and the new scene's
        /// Awake and OnEnable run before it returns, while Unity's SceneManager.LoadScene completes
        /// in the next frame.
        /// </summary>
        internal static void LoadSceneNow(string name)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.transform.parent == null && !go.prefab && !go.keep)
                {
                    DestroyNow(go);
                }
            }
            SceneManager.activeName = name;
            loading = true;
            try
            {
                if (Scenes.TryGetValue(name, out Action place))
                {
                    place();
                }
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.transform.parent == null && go.InScene)
                {
                    Activate(go);
                }
            }
            SceneManager.RaiseLoaded();
        }
    }
}
