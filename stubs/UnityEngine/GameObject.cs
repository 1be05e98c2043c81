// Stand-in for the Unity engine's GameObject: components, active flags, tags, layers, Find and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keep;
        internal bool prefab;
        readonly Transform trans;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            trans = new Transform();
            Attach(trans);
            Host.gameObjects.Add(this);
        }

        public Transform transform => trans;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (trans.parent == null || trans.parent.gameObject.activeInHierarchy);
        internal bool InScene => !destroyed && !trans.root.gameObject.prefab;

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (!was && activeInHierarchy)
            {
                Host.Activate(this);
            }
            else if (was && !activeInHierarchy)
            {
                Host.Deactivate(this);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                Host.ActivateOne(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive, false);
            return list.ToArray();
        }

        static bool Collect<T>(GameObject go, List<T> list, bool inactive, bool first)
        {
            if (!inactive && !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.components)
            {
                if (c is T t && !c.destroyed)
                {
                    list.Add(t);
                    if (first)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.trans.children.ToArray())
            {
                if (Collect(child.gameObject, list, inactive, first) && first)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every parent is searched whether it is active or not, unlike Unity, whose
        /// GetComponentInParent without includeInactive returns components only from active game
        /// objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = trans; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>
        /// The options argument is ignored, so with RequireReceiver and no method of that name
        /// nothing happens here, while Unity logs an error for the missing receiver.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Host.Message(mb, methodName, value);
                }
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Host.gameObjects.ToArray())
            {
                if (go.name != parts[parts.Length - 1] || !go.InScene || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.trans;
                int i = parts.Length - 2;
                while (i >= 0 && t.parent != null && t.parent.name == parts[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!name.StartsWith("/") || t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// No list of defined tags exists here, so an unknown tag just gives null (and an empty
        /// array in FindGameObjectsWithTag), unlike Unity, which throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Host.gameObjects)
            {
                if (go.tag == tag && go.InScene && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.gameObjects.FindAll(go => go.tag == tag && go.InScene && go.activeInHierarchy).ToArray();
        }
    }
}
