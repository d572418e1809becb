using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.Board
{
    /// <summary>
    /// Changes an article of the player's own private board (its type: notice or normal).
    /// </summary>
    [ActionInfo(RequestType.PrivateBoard_Update, typeof(ResponseBoardList))]
    public class PrivateBoardUpdateAction : ActionBase
    {
        public PrivateBoardUpdateAction(BaseSessionContext context, BoardInfo board)
            : base(context)
        {
            this.Board = board;
        }

        /// <summary>
        /// The article as changed.
        /// </summary>
        public BoardInfo Board { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
