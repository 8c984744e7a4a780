// Plain stand-in for the NGUI UI library, which can't be had here: the members the game calls
// (tweens, widgets, grid, camera pointer), built on the UnityEngine stand-in. Nothing is drawn.
using UnityEngine;

/// <summary>Runs while enabled: each Update moves tweenFactor by Time.deltaTime / duration and applies it.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;

    private float factor;
    private float direction = 1f;

    /// <summary>0..1 along the tween; setting it applies the value at once.</summary>
    public float tweenFactor
    {
        get { return factor; }
        set { factor = Mathf.Clamp01(value); Apply(factor); }
    }

    /// <summary>Starts again from the start, playing forward.</summary>
    public void PlayForward()
    {
        factor = 0f;
        direction = 1f;
        Apply(0f);
        enabled = true;
    }

    private void Update()
    {
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        factor += direction * step;
        if (style == Style.Once)
        {
            if (factor >= 1f) { factor = 1f; Apply(1f); enabled = false; return; }
        }
        else if (style == Style.Loop)
        {
            if (factor >= 1f) factor -= (float)System.Math.Floor(factor);
        }
        else
        {
            if (factor > 1f) { factor = 2f - factor; direction = -1f; }
            else if (factor < 0f) { factor = -factor; direction = 1f; }
            factor = Mathf.Clamp01(factor);
        }
        Apply(factor);
    }

    /// <summary>Writes the value at factor f (0..1) to the target.</summary>
    protected abstract void Apply(float f);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    protected override void Apply(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;
    protected override void Apply(float f)
    {
        transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), f);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    protected override void Apply(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UISprite : UIWidget
{
    public string spriteName;
    public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
    public string text;
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}

public class UIButton : MonoBehaviour
{
    public Sprite normalSprite2D;
}

/// <summary>Lays its active children out in one row, in sibling order.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    public void Reposition()
    {
        int slot = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(slot * cellWidth, 0f, child.localPosition.z);
            slot++;
        }
    }
}

/// <summary>Empty: the scene (or host) wires its events to the target's methods.</summary>
public class UIEventTrigger : MonoBehaviour
{
}

public class UICamera : MonoBehaviour
{
    /// <summary>Screen position of the last pointer event; the host sets it as the pointer moves.</summary>
    public static Vector2 lastEventPosition;
}
