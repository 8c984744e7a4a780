// Plain stand-in for the NGUI UI library, which can't be had here: the members the game calls
// (tweens, widgets, grid, camera pointer), built on the UnityEngine stand-in. Nothing is drawn.
using UnityEngine;

/// <summary>Runs while enabled: each Update moves its factor (0..1) by Time.deltaTime / duration and applies it.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;

    private float factor;

    /// <summary>Starts again from the start, playing forward.</summary>
    public void PlayForward()
    {
        factor = 0f;
        Apply(0f);
        enabled = true;
    }

    /// <summary>Once stops at the end, Loop starts over, PingPong runs back and forth.</summary>
    private void Update()
    {
        factor += duration > 0f ? Time.deltaTime / duration : 1f;
        if (style == Style.Once && factor >= 1f) { factor = 1f; enabled = false; }
        else if (style == Style.Loop) factor %= 1f;
        else if (style == Style.PingPong) factor %= 2f;
        Apply(factor > 1f ? 2f - factor : factor);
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
