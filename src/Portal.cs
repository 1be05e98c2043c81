/*
 * Sends the hero to the next room on trigger contact. EnableCollider turns the collider on after
 * two seconds, and DisableCollider turns it off and deactivates the object.
 */
using UnityEngine;

public class Portal : MonoBehaviour
{

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Hero"))
        {
            GameManager.instance.GoToNextRoom();
        }
    }

    public void EnableCollider()
    {
        Invoke("ColOn",2);
    }
    void ColOn()
    {
        GetComponent<Collider>().enabled = true;
    }
    public void DisableCollider()
    {
        GetComponent<Collider>().enabled = false;
        gameObject.SetActive(false);
    }
}
