// Stand-in for Xft's weapon trail: holds whether the trail is shown; nothing is drawn.
using UnityEngine;

namespace XftWeapon
{
    public class XWeaponTrail : MonoBehaviour
    {
        public bool active;
        float fadeEnd = -1f;

        public void Init()
        {
            active = false;
            fadeEnd = -1f;
        }

        public void Activate()
        {
            active = true;
            fadeEnd = -1f;
        }

        public void Deactivate()
        {
            active = false;
            fadeEnd = -1f;
        }

        public void StopSmoothly(float fadeTime)
        {
            if (active)
            {
                fadeEnd = Time.time + fadeTime;
            }
        }

        void Update()
        {
            if (fadeEnd >= 0f && Time.time >= fadeEnd)
            {
                Deactivate();
            }
        }
    }
}
