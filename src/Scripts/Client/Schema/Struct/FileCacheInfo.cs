/*
 * Describes one cached file by its name, URL, ETag and integer size. All four are plain settable
 * properties that stay null or zero until assigned.
 */
namespace Melvator.Struct
{
    public class FileCacheInfo
    {
        public FileCacheInfo()
        {
        }

        public string Name
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }

        public string ETag
        {
            get;
            set;
        }

        public int Size
        {
            get;
            set;
        }
    }
}
