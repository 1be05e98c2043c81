// Stand-in for the Unity engine's Object: ids, names, Unity's null rules, Instantiate as a deep copy, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal static readonly Dictionary<int, WeakReference<Object>> byId = new Dictionary<int, WeakReference<Object>>();

        readonly int id;
        string objName = "";
        internal bool destroyed;

        public Object()
        {
            id = ++nextId;
            byId[id] = new WeakReference<Object>(this);
        }

        public virtual string name
        {
            // The stored name is returned even after the object is destroyed, whereas Unity throws
            // a MissingReferenceException when a destroyed object's name is read.
            get => objName;
            set => objName = value;
        }

        public int GetInstanceID() => id;

        internal static Object FromId(int id)
        {
            return byId.TryGetValue(id, out WeakReference<Object> w) && w.TryGetTarget(out Object o) && !o.destroyed ? o : null;
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null, bn = b is null;
            if (an && bn)
            {
                return true;
            }
            if (an)
            {
                return b.destroyed;
            }
            if (bn)
            {
                return a.destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static void Destroy(Object obj) => Host.QueueDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Host.QueueDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keep = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T t in Host.SceneComponents<T>(false))
            {
                return t;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Host.SceneComponents<T>(false).ToArray();

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, null, null, false);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, position, rotation, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, null, null, parent, false);
        }

        static T Clone<T>(T original, Vector3? pos, Quaternion? rot, Transform parent, bool worldSpace) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var plain = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
                CopyFields(original, copy, plain, typeof(Object));
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CreateShells(srcGo, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map, typeof(Component));
                }
            }
            root.name = srcGo.name + "(Clone)";
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.SetParent(parent, false);
                if (worldSpace)
                {
                    rt.position = srcGo.transform.position;
                    rt.rotation = srcGo.transform.rotation;
                }
            }
            else
            {
                rt.localPosition = srcGo.transform.position;
                rt.localRotation = srcGo.transform.rotation;
            }
            if (pos.HasValue)
            {
                rt.position = pos.Value;
                rt.rotation = rot.Value;
            }
            Host.Activate(root);
            return (T)map[original];
        }

        static GameObject CreateShells(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.activeSelfFlag = src.activeSelfFlag;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            Transform t = go.transform, st = src.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                {
                    ((Behaviour)nc).enabledFlag = b.enabledFlag;
                }
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.children)
            {
                GameObject cg = CreateShells(child.gameObject, map);
                cg.transform.SetParentRaw(t);
            }
            return go;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> CopyableFields(Type type, Type stop)
        {
            if (fieldCache.TryGetValue(type, out var list))
            {
                return list;
            }
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != stop && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    list.Add(f);
                }
            }
            fieldCache[type] = list;
            return list;
        }

        static readonly object keepOwn = new object();

        static void CopyFields(object src, object dst, Dictionary<object, object> map, Type stop)
        {
            foreach (FieldInfo f in CopyableFields(src.GetType(), stop))
            {
                // Every instance field is copied, public or private, unless it is marked
                // NonSerialized. Unity's Instantiate copies only serialized fields, which are
                // public fields or fields marked SerializeField, so in Unity other private fields
                // keep their initializer values. When a NonSerialized field is still null on the
                // copy, this stub takes the source's value, where Unity would leave the field
                // untouched.
                object v = f.IsDefined(typeof(NonSerializedAttribute), false) ? keepOwn : CopyValue(f.GetValue(src), map);
                if (v != keepOwn || f.GetValue(dst) == null)
                {
                    f.SetValue(dst, v == keepOwn ? f.GetValue(src) : v);
                }
            }
        }

        static object Element(object e, Dictionary<object, object> map)
        {
            object r = CopyValue(e, map);
            return r == keepOwn ? e : r;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out object m) ? m : o;
            }
            Type type = v.GetType();
            if (!type.IsValueType && map.TryGetValue(v, out object done))
            {
                return done;
            }
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++)
                {
                    na.SetValue(Element(a.GetValue(i), map), i);
                }
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (object e in (IList)v)
                {
                    nl.Add(Element(e, map));
                }
                return nl;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace != "System" && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = type.IsValueType ? v : Activator.CreateInstance(type, true);
                if (!type.IsValueType)
                {
                    map[v] = copy;
                }
                CopyFields(v, copy, map, typeof(object));
                return copy;
            }
            return type.IsValueType ? v : keepOwn;
        }
    }
}
