// Stand-in for NGUI: the tweens (TweenAlpha, TweenColor, TweenPosition, TweenScale, TweenRotation,
// TweenWidth, TweenHeight, TweenTransform). Each sets its member between `from` and `to` as UITweener
// advances; TweenColor.Begin (which UIButton uses) plays a colour change once from the current colour.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    // A widget or panel on this object (or else under it).
    private UIRect Target
    {
        get
        {
            UIRect rect = GetComponent<UIRect>();
            return rect != null ? rect : GetComponentInChildren<UIRect>();
        }
    }

    private float value
    {
        get
        {
            UIRect rect = Target;
            return rect != null ? rect.alpha : 1f;
        }
        set
        {
            UIRect rect = Target;
            if (rect != null)
            {
                rect.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = NGUIMath.Lerp(from, to, factor);
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    private Color value
    {
        get
        {
            UIWidget widget = GetComponent<UIWidget>();
            return widget != null ? widget.color : Color.white;
        }
        set
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.color = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        if (duration <= 0f)
        {
            comp.value = color;
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    private Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    private Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    private Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    // The Euler angles are interpolated one by one, so a turn of more than 180 degrees is kept.
    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Quaternion.Euler(new Vector3(
            NGUIMath.Lerp(from.x, to.x, factor),
            NGUIMath.Lerp(from.y, to.y, factor),
            NGUIMath.Lerp(from.z, to.z, factor)));
    }
}

public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    private int value
    {
        get
        {
            UIWidget widget = GetComponent<UIWidget>();
            return widget != null ? widget.width : 0;
        }
        set
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.width = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }
}

public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    private int value
    {
        get
        {
            UIWidget widget = GetComponent<UIWidget>();
            return widget != null ? widget.height : 0;
        }
        set
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.height = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }
}

// Moves, turns and scales the object from one transform's place to another's (world position and
// rotation, local scale).
public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;
    public bool parentWhenFinished = false;

    [System.NonSerialized] private Vector3 mPos;
    [System.NonSerialized] private Quaternion mRot;
    [System.NonSerialized] private Vector3 mScale;
    [System.NonSerialized] private bool mHasStart;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (to == null)
        {
            return;
        }
        Transform t = transform;
        if (!mHasStart)
        {
            mHasStart = true;
            mPos = t.position;
            mRot = t.rotation;
            mScale = t.localScale;
        }
        Vector3 fromPos = from != null ? from.position : mPos;
        Quaternion fromRot = from != null ? from.rotation : mRot;
        Vector3 fromScale = from != null ? from.localScale : mScale;
        t.position = fromPos * (1f - factor) + to.position * factor;
        t.localScale = fromScale * (1f - factor) + to.localScale * factor;
        t.rotation = Nlerp(fromRot, to.rotation, factor);
        if (parentWhenFinished && isFinished)
        {
            t.parent = to;
        }
    }

    private static Quaternion Nlerp(Quaternion a, Quaternion b, float f)
    {
        float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        float s = dot < 0f ? -1f : 1f;
        Quaternion q = new Quaternion(
            a.x * (1f - f) + b.x * f * s,
            a.y * (1f - f) + b.y * f * s,
            a.z * (1f - f) + b.z * f * s,
            a.w * (1f - f) + b.w * f * s);
        float len = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
        return len > 0f ? new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len) : b;
    }
}
