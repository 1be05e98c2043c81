// Stand-in for the virtual-controls button: the host presses it and its OnPress delegate is raised.
using UnityEngine;

public class VCButtonBase : MonoBehaviour
{
    public delegate void ButtonEventDelegate(VCButtonBase button);

    public ButtonEventDelegate OnPress;

    public void Press()
    {
        if (OnPress != null && enabled && gameObject.activeInHierarchy)
        {
            OnPress(this);
        }
    }
}
