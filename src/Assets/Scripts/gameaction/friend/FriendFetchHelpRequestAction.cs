/*
 * Requests the pending help requests as a ResponseHelpUserPartInfoList. It takes nothing but the
 * session, and Execute does no local work, returning ResultType.RunOnServer under the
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
    [ActionInfo(RequestType.Friend_FetchHelpRequest, typeof(ResponseHelpUserPartInfoList))]
    public class FriendFetchHelpRequestAction : ActionBase
    {
        #region Constructors

        public FriendFetchHelpRequestAction(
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
