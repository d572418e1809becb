using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Board
{
    /// <summary>
    /// Removes an article from a player's private board (the writer or the board's owner may).
    /// </summary>
    [ActionInfo(RequestType.PrivateBoard_Remove, typeof(ResponseBase))]
    public class PrivateBoardRemoveAction : ActionBase
    {
        public PrivateBoardRemoveAction(BaseSessionContext context, string receiverUserId, long boardId)
            : base(context)
        {
            this.ReceiverUserId = receiverUserId;
            this.BoardId = boardId;
        }

        /// <summary>
        /// The owner of the board.
        /// </summary>
        public string ReceiverUserId { get; set; }

        /// <summary>
        /// The article to remove.
        /// </summary>
        public long BoardId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
