/*
 * Creates radar markers centred on the active player. Portal targets get the portal prefab and
 * every other type gets the enemy prefab, and the new icon is handed back through an out
 * parameter.
 */
using UnityEngine;

public class RadarSystem : MonoBehaviour
{
    public static RadarSystem instance;

    public GameObject enemy;
    public GameObject portal;


    private void Awake()
    {
        instance = this;
    }

    public void CreateIcon(Transform target, RadarType type, out RadarIcon radar)
    {
        GameObject prefab = type == RadarType.portal ? portal : enemy;

        GameObject icon = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        icon.GetComponent<RadarIcon>().SetTarget(target, ActivePlayer.instance.transform);

        radar = icon.GetComponent<RadarIcon>();
    }
}
