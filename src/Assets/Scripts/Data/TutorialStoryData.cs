/*
 * Inherits every field of StoryData and adds none of its own.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class TutorialStoryData : StoryData
    {
        public TutorialStoryData()
        {
        }
    }
}
