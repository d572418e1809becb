/*
 * Carries a request to fetch one friend's data, keyed by FriendUserId, under the FetchFriend
 * request type with ResponseFriend as its response. Execute changes no local state; it only
 * returns ResultType.RunOnServer under a RunOnServer(EmptyClient) attribute.
 */
#region Using Directives

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

#endregion

namespace Melvator.GameAction
{
    [ActionInfo(RequestType.FetchFriend, typeof(ResponseFriend))]
    public class FetchFriendAction : ActionBase
    {
        #region Constructors

        public FetchFriendAction(
            BaseSessionContext context, 
            string friendUserId)
            : base(context)
        {
            this.FriendUserId = friendUserId;
        }

        #endregion

        #region Properties

        public string FriendUserId { get; set; }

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
