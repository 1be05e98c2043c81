// Stand-in for NGUI's EventDelegate: a method picked in the inspector (target + name), run in list order.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    MonoBehaviour mTarget;
    string mMethodName;

    public EventDelegate()
    {
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public void Execute()
    {
        if (mTarget != null)
        {
            MethodInfo m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            m.Invoke(mTarget, null);
        }
    }

    public static void Execute(List<EventDelegate> list)
    {
        // Every delegate stays in the list here; NGUI also removes one-shot delegates once they
        // have run.
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Execute();
        }
    }
}
