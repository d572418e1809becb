using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Board
{
    /// <summary>
    /// Writes an article on a player's private board; the server stores it and counts the BoardWrite mission.
    /// </summary>
    [ActionInfo(RequestType.PrivateBoard_Write, typeof(ResponseBoardList))]
    public class PrivateBoardWriteAction : ActionBase
    {
        public PrivateBoardWriteAction(BaseSessionContext context, string receiverUserId, string text, long lastId, PrivateBoardType type)
            : base(context)
        {
            this.ReceiverUserId = receiverUserId;
            this.Text = text;
            this.LastId = lastId;
            this.Type = type;
        }

        /// <summary>
        /// The owner of the board.
        /// </summary>
        public string ReceiverUserId { get; set; }

        /// <summary>
        /// The article.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The last article shown, to answer the newer ones.
        /// </summary>
        public long LastId { get; set; }

        /// <summary>
        /// Normal, or Hidden for a secret article.
        /// </summary>
        public PrivateBoardType Type { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
