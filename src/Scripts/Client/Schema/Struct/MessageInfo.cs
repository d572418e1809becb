/*
 * Holds one message with its trader type, message type, text and creation time. These are plain
 * settable properties that the empty constructor leaves at their defaults.
 */
using Melvator.Types;

namespace Melvator.Struct
{
    public class MessageInfo
    {
        public MessageInfo()
        {

        }

        public TraderType TraderType
        {
            get;
            set;
        }

        public MessageType MessageType
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public long CreatedAt
        {
            get;
            set;
        }


    }
}
