// Stand-in for NGUI 3 (Tasharen, global namespace): only the members the client scripts call; plain state, no rendering.
using System;
using UnityEngine;

/// <summary>Base of NGUI's widgets and panels: an alpha and four anchors.</summary>
public abstract class UIRect : MonoBehaviour
{
    /// <summary>One side's anchor: a target and an offset in pixels.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }

    /// <summary>Anchors are kept as state; there is no layout pass here.</summary>
    public void UpdateAnchors() { }

    /// <summary>Anchors all four sides to the target.</summary>
    public void SetAnchor(Transform t)
    {
        leftAnchor.target = rightAnchor.target = topAnchor.target = bottomAnchor.target = t;
    }
}

/// <summary>A rectangle drawn in a panel: size, depth, colour and pivot.</summary>
public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public int width = 100;
    public int height = 100;
    public int depth;
    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;

    /// <summary>The colour's alpha.</summary>
    public override float alpha { get { return color.a; } set { color.a = value; } }
}

/// <summary>Base of the sprite widgets.</summary>
public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum AdvancedType { Invisible, Sliced, Tiled }

    public Type type;
    public AdvancedType bottomType = AdvancedType.Sliced;
    public float fillAmount = 1;
}

/// <summary>A sprite from an atlas, by name.</summary>
public class UISprite : UIBasicSprite
{
    public string spriteName;
}

/// <summary>A widget showing a Unity sprite.</summary>
public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D;
}

/// <summary>A widget showing a texture.</summary>
public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

/// <summary>A text widget. Its text carries NGUI markup, which is kept as written.</summary>
public class UILabel : UIWidget
{
    public string text = string.Empty;
    /// <summary>Private in NGUI; public here because ChangeFonts reads it.</summary>
    public int mFontSize = 16;
    public UIFont bitmapFont;
    public NGUIText.Alignment alignment;

    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
}

/// <summary>A bitmap font.</summary>
public class UIFont : MonoBehaviour
{
    public int defaultSize = 16;
}

/// <summary>A panel: an alpha and a clip region.</summary>
public class UIPanel : UIRect
{
    float mAlpha = 1;
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;

    public override float alpha { get { return mAlpha; } set { mAlpha = value; } }
}

/// <summary>The UI root: one virtual pixel per screen pixel here.</summary>
public class UIRoot : MonoBehaviour
{
    public float pixelSizeAdjustment { get { return 1; } }
}

/// <summary>A scrolled area; scrolling is not simulated.</summary>
public class UIScrollView : MonoBehaviour
{
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public void ResetPosition() { }
    public void DisableSpring() { }
}

/// <summary>Snaps a scroll view to its nearest child; here only switched on and off.</summary>
public class UICenterOnChild : MonoBehaviour { }

/// <summary>NGUI's text input (the client destroys it and uses its own boxes).</summary>
public class UIInput : MonoBehaviour
{
    public enum Validation { None, Integer, Float, Alphanumeric }
}

/// <summary>Localizes a label by key.</summary>
public class UILocalize : MonoBehaviour
{
    public string key;
}

/// <summary>A checkbox.</summary>
public class UIToggle : MonoBehaviour
{
    public bool value;
}

/// <summary>NGUI's event source: the last touch and the object under it.</summary>
public class UICamera : MonoBehaviour
{
    public static Vector2 lastTouchPosition;
    public static GameObject hoveredObject;
}
