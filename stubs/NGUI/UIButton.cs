// Stand-in for NGUI: UIButtonColor (the colours of a button's states) and UIButton. A click is NGUI's
// OnClick message, which UICamera sends to the clicked object: UICamera.Notify(go, "OnClick", null) or
// go.SendMessage("OnClick") runs the button's onClick delegates when the button is enabled.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.gray;
    public float duration = 0.2f;

    [NonSerialized] protected Color mDefaultColor = Color.white;
    [NonSerialized] protected bool mInitDone;
    [NonSerialized] protected UIWidget mWidget;
    [NonSerialized] protected State mState = State.Normal;

    // The colour of the normal state: the widget's colour when the button starts.
    public Color defaultColor
    {
        get
        {
            if (!mInitDone)
            {
                OnInit();
            }
            return mDefaultColor;
        }
        set
        {
            if (!mInitDone)
            {
                OnInit();
            }
            mDefaultColor = value;
            State st = mState;
            mState = State.Disabled;
            SetState(st, false);
        }
    }

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    protected virtual void OnInit()
    {
        mInitDone = true;
        mWidget = GetComponent<UIWidget>();
        if (mWidget != null)
        {
            mDefaultColor = mWidget.color;
        }
    }

    protected virtual void Awake()
    {
        if (!mInitDone)
        {
            OnInit();
        }
    }

    protected virtual void OnEnable()
    {
        SetState(isEnabled ? State.Normal : State.Disabled, !isEnabled);
    }

    protected virtual void OnDisable()
    {
        if (mInitDone)
        {
            SetState(State.Normal, true);
        }
    }

    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone)
        {
            OnInit();
        }
        if (mState != state)
        {
            mState = state;
            UpdateColor(instant);
        }
    }

    // Gives the widget the colour of the current state, at once or by a TweenColor over `duration`.
    public void UpdateColor(bool instant)
    {
        if (!mInitDone)
        {
            OnInit();
        }
        if (mWidget == null)
        {
            return;
        }
        Color target;
        switch (mState)
        {
            case State.Hover: target = hover; break;
            case State.Pressed: target = pressed; break;
            case State.Disabled: target = disabledColor; break;
            default: target = mDefaultColor; break;
        }
        if (instant || duration <= 0f || !gameObject.activeInHierarchy)
        {
            TweenColor running = GetComponent<TweenColor>();
            if (running != null)
            {
                running.enabled = false;
            }
            mWidget.color = target;
        }
        else
        {
            TweenColor.Begin(gameObject, duration, target);
        }
    }
}

public class UIButton : UIButtonColor
{
    // The button whose onClick delegates are running.
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [NonSerialized] private UISprite mSprite;
    [NonSerialized] private string mNormalSprite;

    // Enabled, and its collider (if it has one) is enabled; setting it sets the collider, or else the component.
    public override bool isEnabled
    {
        get
        {
            if (!enabled)
            {
                return false;
            }
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value)
            {
                return;
            }
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
                if (value)
                {
                    enabled = true;
                }
                SetState(value ? State.Normal : State.Disabled, false);
            }
            else
            {
                enabled = value;
                SetState(value ? State.Normal : State.Disabled, false);
            }
        }
    }

    // The sprite shown in the normal state (the sprite's name when the button starts).
    public string normalSprite
    {
        get
        {
            if (!mInitDone)
            {
                OnInit();
            }
            return mNormalSprite;
        }
        set
        {
            if (!mInitDone)
            {
                OnInit();
            }
            mNormalSprite = value;
            if (mSprite != null && mState == State.Normal)
            {
                mSprite.spriteName = value;
            }
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        mSprite = mWidget as UISprite;
        if (mSprite != null && mNormalSprite == null)
        {
            mNormalSprite = mSprite.spriteName;
        }
    }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        if (mSprite != null && state == State.Normal && !string.IsNullOrEmpty(mNormalSprite))
        {
            mSprite.spriteName = mNormalSprite;
        }
    }

    // NGUI's click message.
    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            try
            {
                EventDelegate.Execute(onClick);
            }
            finally
            {
                current = null;
            }
        }
    }
}
