using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Board
{
    /// <summary>
    /// Fetches the articles of a player's private board and their writers; the board is the server's.
    /// </summary>
    [ActionInfo(RequestType.PrivateBoard_Fetch, typeof(ResponseBoardList))]
    public class PrivateBoardFetchAction : ActionBase
    {
        public PrivateBoardFetchAction(BaseSessionContext context, string receiverUserId, long lastId)
            : base(context)
        {
            this.ReceiverUserId = receiverUserId;
            this.LastId = lastId;
        }

        /// <summary>
        /// The owner of the board.
        /// </summary>
        public string ReceiverUserId { get; set; }

        /// <summary>
        /// The last article already shown, -1 for the newest page.
        /// </summary>
        public long LastId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
