/*
 * Wraps a single integer Score in a settable property.
 */
namespace Melvator.Struct
{
    public class SocialScore
    {
        public SocialScore()
        {
        }

        public int Score
        {
            get;
            set;
        }
    }
}
