// Stand-in for NGUI: UIInput, a text field. There is no keyboard here: the value is set by code, cut to
// characterLimit, and shown by its label (the default text when the value is empty); a changed value (typed or set)
// runs the onChange delegates, Submit (the return key) the onSubmit delegates.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    // The input whose onSubmit or onChange delegates are running.
    public static UIInput current;

    public UILabel label;
    public int characterLimit = 0;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";
    [NonSerialized] protected string mDefaultText = "";
    [NonSerialized] private bool mDoInit = true;

    public string defaultText
    {
        get
        {
            Init();
            return mDefaultText;
        }
        set
        {
            Init();
            mDefaultText = value ?? "";
            UpdateLabel();
        }
    }

    public string value
    {
        get
        {
            Init();
            return mValue;
        }
        set
        {
            Init();
            value = Validate(value);
            if (mValue != value)
            {
                mValue = value;
                UpdateLabel();
                Execute(onChange);
            }
        }
    }

    public void Submit()
    {
        if (gameObject.activeInHierarchy)
        {
            Execute(onSubmit);
        }
    }

    // Runs the delegates with this input as the current one.
    private void Execute(List<EventDelegate> delegates)
    {
        UIInput previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(delegates);
        }
        finally
        {
            current = previous;
        }
    }

    // The label's text when the input starts is its default text.
    private void Init()
    {
        if (!mDoInit)
        {
            return;
        }
        mDoInit = false;
        if (label != null)
        {
            mDefaultText = label.text;
        }
        if (mValue == null)
        {
            mValue = "";
        }
    }

    protected virtual void Awake()
    {
        Init();
        UpdateLabel();
    }

    private string Validate(string val)
    {
        if (string.IsNullOrEmpty(val))
        {
            return "";
        }
        StringBuilder sb = new StringBuilder(val.Length);
        foreach (char c in val)
        {
            if (c == 0)
            {
                continue;
            }
            sb.Append(c);
            if (characterLimit > 0 && sb.Length == characterLimit)
            {
                break;
            }
        }
        return sb.ToString();
    }

    private void UpdateLabel()
    {
        if (label != null)
        {
            label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
        }
    }
}
