/*
 * Carries a single integer, FriendCountByInvitedMe, on top of the base result.
 */
namespace Melvator.Response
{
	public class ResponseEventFriendInviteCount : ResponseBase
	{
		public ResponseEventFriendInviteCount()
		{
		}

		public int FriendCountByInvitedMe { get; set; }
	}
}
