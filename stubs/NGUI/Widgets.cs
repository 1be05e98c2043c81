// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, sprites, UITexture, UIPanel): values only, no drawing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public Color color { get; set; } = Color.white;
    public int width { get; set; } = 100;
    public int height { get; set; } = 100;

    public override float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }
}

public class UIPanel : UIRect
{
    public override float alpha { get; set; } = 1f;
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
}

public class UIBasicSprite : UIWidget
{
    float mFill = 1f;

    public float fillAmount
    {
        get { return mFill; }
        set { mFill = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite
{
    public string spriteName { get; set; }
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D { get; set; }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture { get; set; }
}
