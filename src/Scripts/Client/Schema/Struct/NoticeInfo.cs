/*
 * Holds a notice's content text together with an AllowVersion string. Both are settable and null
 * until assigned.
 */
using Melvator.Data;
using Melvator.Log;

namespace Melvator.Struct
{
    public class NoticeInfo
    {
        public NoticeInfo ()
        {

        }

        public string Content
        {
            get;
            set;
        }

        public string AllowVersion
        {
            get;
            set;
        }
    }
}
