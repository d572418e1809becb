/*
 * Asks to follow another user under Friend_Follow, with ResponseFollowChange as the response.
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
    [ActionInfo(RequestType.Friend_Follow, typeof(ResponseFollowChange))]
    public class FriendFollowAction : ActionBase
    {
        #region Constructors

        public FriendFollowAction(
            BaseSessionContext context, 
            string newFollowUserId)
            : base(context)
        {
            this.NewFollowUserId = newFollowUserId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Id of the user to start following; Execute never reads it.
        /// </summary>
        public string NewFollowUserId { get; set; }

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
