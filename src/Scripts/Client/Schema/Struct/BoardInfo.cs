/*
 * One message on a private board: its id, the sender's user id, the text, the creation time and
 * the board type.
 */
using System;
using Melvator.Types;

namespace Melvator.Struct
{
    public class BoardInfo
    {
        public BoardInfo()
        {
        }
        public long Id { get; set; }
        public string SenderUserId { get; set; }
        public string Text { get; set; }
        public DateTime CreatedAt { get; set; }
        public PrivateBoardType Type { get; set; }
    }
}
