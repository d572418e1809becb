// Stand-in for NGUI: UIPlayTween, which plays the tweens of its object (and of its children with
// includeChildren) that belong to its tweenGroup.
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    public int tweenGroup = 0;
    public bool includeChildren = false;
    public bool resetOnPlay = false;

    public void Play(bool forward)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        UITweener[] tweens = includeChildren ? GetComponentsInChildren<UITweener>() : GetComponents<UITweener>();
        foreach (UITweener tw in tweens)
        {
            if (tw.tweenGroup != tweenGroup)
            {
                continue;
            }
            if (resetOnPlay)
            {
                tw.Play(forward);
                tw.ResetToBeginning();
            }
            tw.Play(forward);
        }
    }
}
