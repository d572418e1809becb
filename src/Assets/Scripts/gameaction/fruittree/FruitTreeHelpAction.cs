/*
 * Sends help for a friend's fruit tree, identified by the friend's user id and the tree's object
 * id, under FruitTree_Help with ResponseFruitTreeHelp as the response. Execute does no local work
 * and returns ResultType.RunOnServer under the RunOnServer(EmptyClient) attribute.
 */
#region Using Directives


using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

#endregion

namespace Melvator.GameAction.FruitTree
{
    [ActionInfo(RequestType.FruitTree_Help, typeof(ResponseFruitTreeHelp))]
    public class FruitTreeHelpAction : ActionBase
    {
        #region Constructors

        public FruitTreeHelpAction(
            BaseSessionContext context, 
            string friendUserId,
            string objectId)
            : base(context)
        {
            this.FriendUserId = friendUserId;
            this.ObjectId = objectId;
        }

        #endregion

        #region Properties

        public string FriendUserId { get; set; }

        public string ObjectId { get; set; }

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
