// Stand-in for NGUI: UIToggle, a checkbox or a tab. Its value fires the onChange delegates (with
// UIToggle.current set); toggles of the same non-zero group exclude each other. Clicking it (the
// OnClick message, e.g. UICamera.Notify(go, "OnClick", null)) flips the value.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    // The enabled toggles: the ones a group looks through.
    public static List<UIToggle> list = new List<UIToggle>();

    // The toggle whose onChange delegates are running.
    public static UIToggle current;

    public int group = 0;
    public bool startsActive = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [NonSerialized] private bool mIsActive = true;
    [NonSerialized] private bool mStarted;

    // Before Start, setting it sets startsActive; after, it switches the toggle (a grouped toggle
    // can only be switched off by switching another of its group on).
    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted)
            {
                startsActive = value;
            }
            else if (group == 0 || value)
            {
                Set(value);
            }
        }
    }

    private void OnEnable()
    {
        if (!list.Contains(this))
        {
            list.Add(this);
        }
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    // The toggle takes its starting value, which fires onChange.
    private void Start()
    {
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive);
    }

    private void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }

    private void Set(bool state)
    {
        if (!mStarted)
        {
            mIsActive = state;
            startsActive = state;
            return;
        }
        if (mIsActive == state)
        {
            return;
        }
        if (group != 0 && state)
        {
            for (int i = 0, imax = list.Count; i < imax;)
            {
                UIToggle other = list[i];
                if (other != this && other != null && other.group == group)
                {
                    other.Set(false);
                }
                if (list.Count != imax)
                {
                    imax = list.Count;
                    i = 0;
                }
                else
                {
                    ++i;
                }
            }
        }
        mIsActive = state;
        if (current == null)
        {
            UIToggle before = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = before;
            }
        }
    }
}
