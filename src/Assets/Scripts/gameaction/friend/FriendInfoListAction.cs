/*
 * Requests profile details for a list of user ids, returned as a ResponseUserPartInfoList. Uids is
 * stored for the request, while Execute does no local work and returns ResultType.RunOnServer
 * under the RunOnServer(EmptyClient) attribute.
 */
#region Using Directives

using System.Collections.Generic;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

#endregion

namespace Melvator.GameAction.Friend
{
    [ActionInfo(RequestType.Friend_InfoList, typeof(ResponseUserPartInfoList))]
    public class FriendInfoListAction : ActionBase
    {
        #region Constructors

        public FriendInfoListAction(
            BaseSessionContext context, List<string> uids)
            : base(context)
        {
            this.Uids = uids;
        }

        #endregion

        #region Properties

        public List<string> Uids { get; set; }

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
