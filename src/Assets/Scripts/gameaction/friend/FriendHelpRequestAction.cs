/*
 * Records a help request in local state for a facility object. Execute wraps ObjectId in a
 * UserHelpRequestInfo with IsProvideUserInfo set to false, appends it to the ReceivedHelpRequests
 * list of the Farm.User singleton, and returns OK. Unlike the server-run friend actions, it makes
 * no checks and does not defer to the server.
 */
#region Using Directives


using Melvator.Attribute;
using Melvator.Context;
using Melvator.Farm;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

#endregion

namespace Melvator.GameAction.Friend
{
    [ActionInfo(RequestType.Friend_HelpRequest, typeof(ResponseBase))]
    public class FriendHelpRequestAction : ActionBase
    {
        #region Constructors

        public FriendHelpRequestAction(
            BaseSessionContext context, 
            string objectId)
            : base(context)
        {
            this.ObjectId = objectId;
        }
        #endregion

        #region Properties

        public string ObjectId { get; set; }

        #endregion

        #region Methods

        public override ResponseBase Execute()
        {
            UserHelpRequestInfo info = new UserHelpRequestInfo() {
                HelpParamValue = this.ObjectId,
                IsProvideUserInfo = false
            };
            Farm.User.Instance.ReceivedHelpRequests.Add(info);
            return ResultType.OK;
        }
        #endregion
    }
}
