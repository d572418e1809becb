/*
 * Shows a story NPC by activating only the portrait child named after the NPC, then inside it the
 * child named after the emotion, and separately the icon child named after the icon type. It then
 * replays the tweens on whatever was shown.
 */
using Melvator.Data;
using UnityEngine;

namespace Melvator.UI.Screen
{
    public class StoryNpc : MonoBehaviour
    {
        public Transform portraits;
        public Transform icons;

        public void Show(string npc, StoryEmotionType emotion, StoryIconType icon)
        {
            Transform portrait = EnableChild(portraits, npc);
            if (null != portrait)
            {
                // The emotion is switched only when the NPC's portrait exists.
                ResetTweens(EnableChild(portrait, emotion.ToString()));
            }

            ResetTweens(EnableChild(icons, icon.ToString()));
        }

        Transform EnableChild(Transform parent, string childName)
        {
            if (null == parent)
            {
                return null;
            }

            Transform instance = null;
            for (int i = 0; i < parent.childCount; ++i)
            {
                Transform child = parent.GetChild(i);
                // Every other sibling is hidden; if names repeat, the last match is returned.
                child.gameObject.SetActive(child.name.Equals(childName));

                if (child.name.Equals(childName))
                {
                    instance = child;
                }
            }
            return instance;
        }

        void ResetTweens(Transform parent)
        {
            if (null == parent)
            {
                return;
            }

            UITweener[] tweens = parent.GetComponentsInChildren<UITweener>();
            foreach (var tween in tweens)
            {
                // Tweens that are still enabled keep running; only stopped ones restart from the
                // beginning.
                if (tween.enabled)
                {
                    continue;
                }
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
    }
}
