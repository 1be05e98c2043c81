// Stand-in for NGUI's controls (buttons, toggle, progress bar, input, scroll view, table): state and layout, no drawing or input.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    bool mInit;
    Color mDefault;

    public Color defaultColor
    {
        get
        {
            if (!mInit)
            {
                mInit = true;
                UIWidget w = GetComponent<UIWidget>();
                mDefault = w != null ? w.color : Color.white;
            }
            return mDefault;
        }
        set { mInit = true; mDefault = value; }
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return enabled && (col == null || col.enabled);
        }
        // Only the 3D collider or the component's enabled flag is switched here; NGUI also checks
        // a 2D collider and sets the button's normal or disabled color state.
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            else enabled = value;
        }
    }

    protected virtual void OnClick()
    {
        if (!isEnabled) return;
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }
}

public class UIToggle : MonoBehaviour
{
    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mIsActive;
    bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted)
            {
                startsActive = value;
            }
            else if (mIsActive != value)
            {
                // onChange runs here without UIToggle.current set and with no toggle group, unlike
                // NGUI, which sets current and switches off the group's other toggles.
                mIsActive = value;
                EventDelegate.Execute(onChange);
            }
        }
    }

    void Start()
    {
        mStarted = true;
        mIsActive = startsActive;
    }

    protected virtual void OnClick()
    {
        if (enabled) value = !value;
    }
}

public class UIProgressBar : MonoBehaviour
{
    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        // Only clamps here; NGUI's progress bar also redraws its foreground and fires onChange.
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
    public string value { get; set; } = "";
}

// No atlas is loaded here, so the animation has no frames to step through; only its enabled flag is kept.
public class UISpriteAnimation : MonoBehaviour
{
}

public class UIScrollView : MonoBehaviour
{
    Vector3 mStart;

    void Awake()
    {
        mStart = transform.localPosition;
    }

    internal Vector3 startPosition
    {
        get { return mStart; }
    }

    public void ResetPosition()
    {
        transform.localPosition = mStart;
    }
}

public class UICenterOnClick : MonoBehaviour
{
    // Moves the scroll view at once (no spring) so this item sits where the view's origin rests.
    public void Focus()
    {
        UIScrollView sv = GetComponentInParent<UIScrollView>();
        if (sv == null) return;
        Transform svParent = sv.transform.parent;
        Vector3 p = svParent != null ? svParent.InverseTransformPoint(transform.position) : transform.position;
        sv.transform.localPosition = sv.startPosition - (p - sv.transform.localPosition);
    }
}

public class UITable : MonoBehaviour
{
    public int columns;
    public Vector2 padding;
    public bool hideInactive = true;

    public void Reposition()
    {
        float x = 0f, y = 0f, rowHeight = 0f;
        int col = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (hideInactive && !t.gameObject.activeSelf) continue;
            UIWidget w = t.GetComponent<UIWidget>();
            float cw = (w != null ? w.width : 0) + padding.x * 2f;
            float ch = (w != null ? w.height : 0) + padding.y * 2f;
            t.localPosition = new Vector3(x + padding.x, y - padding.y, t.localPosition.z);
            x += cw;
            rowHeight = System.Math.Max(rowHeight, ch);
            if (columns > 0 && ++col >= columns)
            {
                col = 0;
                x = 0f;
                y -= rowHeight;
                rowHeight = 0f;
            }
        }
    }
}
