/*
 * Shows one buff icon per source transform, cloned from a prefab under the child UITable and
 * re-laid out after each add or removal. The silence flag is only set and cleared here.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffNotif : MonoBehaviour
{
    public static BuffNotif instance;

    public GameObject notifPrefab;
    UITable container;
    public bool silenceInstanced = false;

    /// <summary>
    /// Maps each source to its icon so DeleteNotif can find it. A source holds one icon at a time,
    /// so adding the same source again throws.
    /// </summary>
    Dictionary<Transform, Transform> notifications = new Dictionary<Transform, Transform>();


    void Awake()
    {
        instance = this;
        container = transform.GetChild(0).GetComponent<UITable>();
    }

    public void CreateNotif(Transform source, string spritename)
    {
        GameObject clonedGo = NGUITools.AddChild(container.gameObject, notifPrefab);
        clonedGo.GetComponent<UISprite>().spriteName = spritename;
        notifications.Add(source, clonedGo.transform);
        container.Reposition();
    }

    public void DeleteNotif(Transform source)
    {
        // The source must still be registered, because the indexer throws for an unknown key.
        Transform notif = notifications[source];
        notifications.Remove(source);
        Destroy(notif.gameObject);

        container.Reposition();
    }

    public void RegisterSilence()
    {
        silenceInstanced = true;
    }

    public void DeleteSilence()
    {
        silenceInstanced = false;
    }

    public void ClearAll()
    {
        // Destroys every UISprite under the container, then empties the map so later calls start
        // fresh.
        UISprite[] notifs = container.GetComponentsInChildren<UISprite>();
        foreach (UISprite notif in notifs)
            Destroy(notif.gameObject);

        notifications.Clear();
    }

}
