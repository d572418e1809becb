/*
 * Requests the follow list as a ResponseFollowList under Friend_FollowList; Execute returns
 * ResultType.RunOnServer and does no local work.
 */
#region Using Directives

using System;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

#endregion

namespace Melvator.GameAction
{
    [ActionInfo(RequestType.Friend_FollowList, typeof(ResponseFollowList))]
    public class FriendIdListAction : ActionBase
    {
        #region Constructors

        /// <summary>
        /// The constructor is marked Obsolete, with a message pointing to FirstPollingAction.
        /// </summary>
        [Obsolete("Use FirstPollingAction")]
        public FriendIdListAction(
            BaseSessionContext context)
            : base(context)
        {
        }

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
