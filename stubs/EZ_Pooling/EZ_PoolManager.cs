// Stand-in for EZ Pooling's pool manager: one free list a prefab, re-use of despawned objects, OnSpawned/OnDespawned messages.
using System.Collections.Generic;
using UnityEngine;

namespace EZ_Pooling
{
    public static class EZ_PoolManager
    {
        static readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        static readonly Dictionary<Transform, List<Transform>> free = new Dictionary<Transform, List<Transform>>();

        public static Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            Transform t = null;
            if (free.TryGetValue(prefab, out List<Transform> list))
            {
                list.RemoveAll(x => x == null);
                if (list.Count > 0)
                {
                    t = list[list.Count - 1];
                    list.RemoveAt(list.Count - 1);
                    t.position = position;
                    t.rotation = rotation;
                    t.gameObject.SetActive(true);
                }
            }
            if (t == null)
            {
                t = Object.Instantiate(prefab, position, rotation);
                prefabOf[t] = prefab;
            }
            t.gameObject.SendMessage("OnSpawned", null, SendMessageOptions.DontRequireReceiver);
            return t;
        }

        public static void Despawn(Transform t)
        {
            if (!prefabOf.TryGetValue(t, out Transform prefab))
            {
                Object.Destroy(t.gameObject);
                return;
            }
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            t.gameObject.SendMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
            t.gameObject.SetActive(false);
            if (!free.TryGetValue(prefab, out List<Transform> list))
            {
                free[prefab] = list = new List<Transform>();
            }
            list.Add(t);
        }
    }
}
