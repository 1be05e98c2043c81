/*
 * Shows the defence tooltip on the status window while hovered and hides it when the hover ends.
 */
using UnityEngine;

public class DefTooltipBtn : MonoBehaviour
{

    public PlayerStatusWindow gui;

    void OnHover(bool hover)
    {
        if (hover)
        {
            gui.ShowDefTooltip();
        }
        else
        {
            gui.HideDefTooltip();
        }
    }
}
