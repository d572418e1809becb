namespace Melvator.Util
{
    /// <summary>
    /// String helpers used as extension methods (text.RemoveEmoji()); the rules are those of the global StringHelper.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// The text without emoji and other control or unassigned characters.
        /// </summary>
        public static string RemoveEmoji(this string str)
        {
            return global::StringHelper.RemoveEmoji(str);
        }
    }
}
