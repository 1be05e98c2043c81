/*
 * For a burn, spawns the debuff prefab and passes it the target, duration and amount through its
 * DebuffScript. Any other Debuff value does nothing here.
 */
using UnityEngine;

public class DebuffManager : MonoBehaviour
{
    public static DebuffManager instance;
    public GameObject debuf;
    Transform m_target;

    void Awake()
    {
        instance = this;
    }

    public void InflictDebuff(Transform target, Debuff type, float duration, float amount)
    {
        switch (type)
        {
            case Debuff.burn:
                GameObject burnGo = Instantiate(debuf, Vector3.zero, Quaternion.identity);
                burnGo.GetComponent<DebuffScript>().StartBurn(target, duration, amount);
                break;
        }
    }
}
