/*
 * Declares PickerInfo, which holds one user's standing: two EP values, a world rank, three
 * material counts, the counts of SOS requests and responses, a list of helpers as UserPartInfo,
 * and an integer group id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvator.Schema;
using Melvator.Utility;

namespace Melvator.Struct
{
    public class PickerInfo
    {
        public PickerInfo ()
        {

        }

        public int EP1
        {
            get;
            set;
        }

        public int EP2
        {
            get;
            set;
        }

        public int RankWorld
        {
            get;
            set;
        }

        public int MaterialCountA
        {
            get;
            set;
        }

        public int MaterialCountB
        {
            get;
            set;
        }

        public int MaterialCountC
        {
            get;
            set;
        }

        public int SOSRequestCount
        {
            get;
            set;
        }

        public int SOSResponseCount
        {
            get;
            set;
        }

        /// <summary>
        /// This list is null until assigned, because the empty constructor creates none.
        /// </summary>
        public List<UserPartInfo> HelperList
        {
            get;
            set;
        }

        public int GroupId
        {
            get;
            set;
        }
    }
}
