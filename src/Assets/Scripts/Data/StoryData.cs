/*
 * One step of a story script: Next names the following step, two character ids fill the left and
 * right sides, and the remaining fields pick the talker side, balloon, icon and emotion, plus
 * quake, fade, BGM and SE strings.
 */
using System;

namespace Melvator.Data
{
    public class StoryData
    {
        public StoryData()
        {
        }

        public string Id { get; set; }

        public string Next { get; set; }

        public StoryType Type { get; set; }

        public string CharacterIdLeft { get; set; }

        public string CharacterIdRight { get; set; }

        public StoryPositionType Talker { get; set; }

        public StoryBalloonType Balloon { get; set; }

        public StoryIconType Icon { get; set; }

        public StoryEmotionType Emotion { get; set; }

        public string Quake { get; set; }

        public string FadeIn { get; set; }

        public string FadeOut { get; set; }

        public string BGM { get; set; }

        public string SE { get; set; }
    }
}
