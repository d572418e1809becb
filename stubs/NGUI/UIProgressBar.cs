// Stand-in for NGUI: UIProgressBar and UISlider. The value (0 to 1) is kept; nothing is drawn.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public UIWidget backgroundWidget;

    [SerializeField] protected float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar
{
}
