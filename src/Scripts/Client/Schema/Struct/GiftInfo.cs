/*
 * Describes one gift entry: a long key, a name, a uid, the gift type, a GiftDataInfo payload, a
 * message, the creation time, a received flag and a UserPartInfo summary of a user.
 */
namespace Melvator.Struct
{
    public class GiftInfo
    {
        public GiftInfo()
        {
            
        }

        public long Key { get; set; }

        public string Name {
            get;
            set;
        }
        
        public string Uid {
            get;
            set;
        }

        public GiftType GiftType {
            get;
            set;
        }

        public GiftDataInfo GiftData {
            get;
            set;
        }

        public string Message {
            get;
            set;
        }

        public long CreatedAt {
            get;
            set;
        }

        public bool IsReceived {
            get;
            set;
        }

        /// <summary>
        /// This summary follows the JSON default-value rules declared on UserPartInfo.
        /// </summary>
        public UserPartInfo UserInfo {
            get;
            set;
        }
    }
}
