/*
 * Keeps one run's results across scene loads. SetValues stores time, kills, experience and gold
 * together with the current room, and the getters read them back.
 */
using UnityEngine;

public class ResultManager : MonoBehaviour
{
    public static ResultManager instance;

    float m_time;
    int m_kill;
    int m_exp;
    int m_gold;
    int m_bonus;
    int stageIndex;

    void Awake()
    {
        // The first instance persists, and any later copy destroys its own object, so the stored
        // values survive scene changes.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void SetValues(float time, int kill, int exp, int gold)
    {
        m_time = time;
        m_kill = kill;
        m_exp = exp;
        m_gold = gold;

        // Captured at the time of the call, not when GetStage is read.
        stageIndex = RoomManager.instance.currentRoom;
    }

    public float GetTime()
    {
        return m_time;
    }

    public int GetKill()
    {
        return m_kill;
    }

    public int GetExp()
    {
        return m_exp;
    }

    public int GetGold()
    {
        return m_gold;
    }

    public int GetStage()
    {
        // The stored room index counts from 0, so room 0 reports as stage 1.
        return stageIndex + 1;
    }

}
