/*
 * Reports a follow change: whether it is now a follow, the affected user's id and UserPartInfo,
 * and a help request flag.
 */
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseFollowChange : ResponseBase
	{
		public ResponseFollowChange()
		{
		}

		public bool IsFollow { get; set; }

        public string UpdateFriendUserId { get; set; }

        public UserPartInfo UpdateUserPartInfo { get; set; }

		public bool UpdateFriendNeedHelpRequest { get; set; }
	}
}
