/*
 * Shows soul beads: Awake takes the bead child of the first ten entries, and Draw activates the
 * first amt of them, so 3 shows beads 0 to 2.
 */
using UnityEngine;

public class SoulBeads : MonoBehaviour 
{
    public GameObject[] beads;
    GameObject[] soul;
    TweenAlpha[] flash;
    ParticleSystem[] fx;

    void Awake ()
    {
        soul = new GameObject[10];
        for(int i=0;i<10;i++)
        {
            soul[i] = beads[i].transform.Find("bead").gameObject;
        }
    }

    public void Draw (int amt)
    {
        for(int i=0;i<soul.Length;i++)
        {
            soul[i].SetActive(i < amt);
        }
    }
}
