// Stand-in for NGUI's NGUITools and NGUIMath helpers used by the game: child instantiation and world-to-UI placement.
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        Transform t = go.transform;
        t.SetParent(parent.transform, false);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }
}

public static class NGUIMath
{
    public static void OverlayPosition(Transform trans, Vector3 worldPos, Camera worldCam, Camera myCam)
    {
        Vector3 p = myCam.ViewportToWorldPoint(worldCam.WorldToViewportPoint(worldPos));
        Transform parent = trans.parent;
        trans.localPosition = parent != null ? parent.InverseTransformPoint(p) : p;
    }
}
