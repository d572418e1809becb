// Stand-in for NGUI: UIEventTrigger, which runs its delegates on NGUI's messages to its object: a button held down
// (OnPress(true), e.g. UICamera.Notify(go, "OnPress", true)) runs onPress, and let go (OnPress(false)) onRelease.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    // The trigger whose delegates are running.
    public static UIEventTrigger current;

    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();

    private void OnPress(bool pressed)
    {
        if (current != null || !enabled)
        {
            return;
        }
        current = this;
        try
        {
            EventDelegate.Execute(pressed ? onPress : onRelease);
        }
        finally
        {
            current = null;
        }
    }
}
