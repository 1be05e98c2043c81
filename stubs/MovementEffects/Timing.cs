// Stand-in for More Effective Coroutines: IEnumerator<float> coroutines stepped once a frame by a hidden runner; a yielded value is the Time.time to resume at.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        static Timing runner;
        readonly List<IEnumerator<float>> coroutines = new List<IEnumerator<float>>();
        readonly List<float> resumeAt = new List<float>();

        public static void RunCoroutine(IEnumerator<float> coroutine)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("Movement Effects");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<Timing>();
            }
            if (Step(coroutine))
            {
                runner.coroutines.Add(coroutine);
                runner.resumeAt.Add(coroutine.Current);
            }
        }

        public static float WaitForSeconds(float waitTime)
        {
            return Time.time + waitTime;
        }

        static bool Step(IEnumerator<float> coroutine)
        {
            try
            {
                return coroutine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        void Update()
        {
            for (int i = 0; i < coroutines.Count; i++)
            {
                if (Time.time < resumeAt[i])
                {
                    continue;
                }
                if (Step(coroutines[i]))
                {
                    resumeAt[i] = coroutines[i].Current;
                }
                else
                {
                    coroutines.RemoveAt(i);
                    resumeAt.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
