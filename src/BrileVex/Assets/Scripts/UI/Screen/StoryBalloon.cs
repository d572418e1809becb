/*
 * One speech balloon in the story dialogue list. Show swaps the player placeholder for the user's
 * name, picks the bubble sprite by type, flips it for right-side speakers, slides it in and starts
 * the progressive text reveal. When a newer line arrives, SlideUp moves this balloon up, draws it
 * below the new one and marks it as previous, so taps on it are ignored. A tap on the current
 * balloon first finishes the reveal, then advances the story.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.UnityUtils;
using Melvator.Data;
using Melvator.UI.small;

namespace Melvator.UI.Screen
{
    public class StoryBalloon : ScrollListItem
    {
        public UISprite background;
        public UILabel label;
        public ProgressLabel progressLabel;
        public TweenPosition tweenPosition;
        public TweenColor tweenColor;
        private StoryUI main;
        private bool isPrev;

        public void ShowLeft(StoryUI main, string text, StoryBalloonType type)
        {
            Show(main, text, type, false);
        }

        public void ShowRight(StoryUI main, string text, StoryBalloonType type)
        {
            Show(main, text, type, true);
        }

        public void SlideUp(Vector3 from, Vector3 to)
        {
            isPrev = true;

            // These depths are lower than a current balloon's (3 and 2), so the new balloon draws
            // on top.
            label.depth = 1;
            background.depth = 0;
            tweenPosition.from = from;
            tweenPosition.to = to;
            tweenPosition.ResetToBeginning();
            tweenPosition.PlayForward();
            tweenColor.PlayForward();
        }

        void Show(StoryUI main, string text, StoryBalloonType type, bool isFlip)
        {
            text = text.Replace("(Player)", User.Instance.Info.Name).Replace("(player)", User.Instance.Info.Name);
            text = text.Replace("(Player)", User.Instance.Info.Name).Replace("(player)", User.Instance.Info.Name);

            this.main = main;
            label.text = text;
            isPrev = false;

            label.depth = 3;
            background.depth = 2;
            background.flip = isFlip ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;

            // Horror reuses the talk bubble sprite.
            if (type == StoryBalloonType.Say) background.spriteName = "story_talk_bubble_00";
            else if (type == StoryBalloonType.Shout) background.spriteName = "story_surprise_bubble_00";
            else if (type == StoryBalloonType.Thinking) background.spriteName = "story_think_bubble_00";
            else if (type == StoryBalloonType.Horror) background.spriteName = "story_talk_bubble_00";

            // Slides in from 40 units to the left.
            tweenPosition.from = new Vector3(-40f, 0f, 0f);
            tweenPosition.to = new Vector3(0f, 0f, 0f);
            tweenPosition.ResetToBeginning();
            tweenPosition.PlayForward();

            progressLabel.Show(text);
        }

        public void OnClickBalloon()
        {
            if (isPrev)
            {
                return;
            }

            // While the text is still appearing, the first tap sets skip and returns. Once skip is
            // set, a later tap advances even before the reveal reports complete.
            if (!progressLabel.IsComplete)
            {
                if (!progressLabel.skip)
                {
                    progressLabel.skip = true;
                    return;
                }
            }
            // The story does not advance unless the click hint object exists.
            if (null == main.InduceClickUI)
            {
                return;
            }

            main.InduceClickUI.Hide();
            main.Next();
        }
    }
}
