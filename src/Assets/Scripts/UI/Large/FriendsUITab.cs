namespace Melvator.UI.Large
{
    /// <summary>
    /// The tabs of FriendsUI, in the order of its tab toggles and lists.
    /// </summary>
    public enum FriendsUITab
    {
        None = -1,
        Follow = 0,
        Follower,
        Help,
        VisitedUser,
        Recommend,
        SocialInvite,
        Search,
    }
}
