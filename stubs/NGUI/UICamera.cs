// Stand-in for NGUI's UICamera: the UI camera lookup and the messages a touch sends (OnPress, OnClick, OnHover); no raycasting.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static Camera mainCamera
    {
        get
        {
            UICamera c = FindObjectOfType<UICamera>();
            return c != null ? c.GetComponent<Camera>() : null;
        }
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    // Stand-in only (the host's finger): a tap on go as NGUI delivers it. An object that a touch
    // cannot hit (inactive, collider off, or a disabled UIButton) gets nothing; returns whether it was hit.
    public static bool Tap(GameObject go)
    {
        Collider col = go.GetComponent<Collider>();
        UIButton btn = go.GetComponent<UIButton>();
        if (!go.activeInHierarchy || (col != null && !col.enabled) || (btn != null && !btn.isEnabled)) return false;
        Notify(go, "OnPress", true);
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
        return true;
    }
}
