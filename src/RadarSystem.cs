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
        GameObject icon = type == RadarType.portal ? portal : enemy;

        GameObject i = Instantiate(icon, Vector3.zero, Quaternion.identity);
        // Every icon is centred on the active player at the moment it is created.
        i.GetComponent<RadarIcon>().SetTarget(target, ActivePlayer.instance.transform);

        radar = i.GetComponent<RadarIcon>();
    }
}
