// Stand-in for the virtual-controls analog pad: the host sets its axes, as a thumb on the pad would.
using UnityEngine;

public class VCAnalogJoystickBase : MonoBehaviour
{
    public float AxisX { get; set; }
    public float AxisY { get; set; }
}
