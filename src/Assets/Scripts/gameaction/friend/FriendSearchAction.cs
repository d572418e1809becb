/*
 * Searches for users by keyword, with a ResponseUserPartInfoList as the response. SearchingKeyword
 * is stored for the request; Execute does no local work and returns ResultType.RunOnServer under
 * the RunOnServer(EmptyClient) attribute.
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
    [ActionInfo(RequestType.Friend_Search, typeof(ResponseUserPartInfoList))]
    public class FriendSearchAction : ActionBase
    {
        #region Constructors

        public FriendSearchAction(
            BaseSessionContext context, 
            string searchingKeyword)
            : base(context)
        {
            this.SearchingKeyword = searchingKeyword;
        }

        #endregion

        #region Properties

        public string SearchingKeyword { get; set; }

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
