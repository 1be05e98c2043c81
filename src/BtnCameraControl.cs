/*
 * Passes each press and release on this object to the assigned MouseOrbit.
 */
using UnityEngine;

public class BtnCameraControl : MonoBehaviour
{
    public MouseOrbit cam;

    void OnPress(bool pressed)
    {
        cam.Press(pressed);
    }
}
