/*
 * First trigger contact points the parent EnemyProjectile at it unless tagged Wall; then disables
 * itself.
 */
using UnityEngine;

public class EnemyProjectile_Seeker : MonoBehaviour 
{
    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Wall"))
        {
            transform.parent.GetComponent<EnemyProjectile>().SetLockedTarget(other.transform);
        }
        GetComponent<Collider>().enabled = false;
    }
}
