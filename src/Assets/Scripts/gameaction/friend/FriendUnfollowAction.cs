/*
 * Asks to stop following a user under Friend_Unfollow, with ResponseFollowChange as the response.
 * Execute changes no local state and returns ResultType.RunOnServer under the
 * RunOnServer(EmptyClient) attribute.
 */
#region Using Directives


using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

#endregion

namespace Melvator.GameAction.Friend
{
    [ActionInfo(RequestType.Friend_Unfollow, typeof(ResponseFollowChange))]
    public class FriendUnfollowAction : ActionBase
    {
        #region Constructors

        public FriendUnfollowAction(
            BaseSessionContext context, 
            string unfollowUserId)
            : base(context)
        {
            this.UnfollowUserId = unfollowUserId;
        }

        #endregion

        #region Properties

        public string UnfollowUserId { get; set; }

        #endregion

        #region Methods

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
        #endregion
    }
}
