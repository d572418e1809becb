/*
 * Fills one invitation milestone row with the invite count, the reward facility name and its deco
 * icon, and hides the dotted separator on the last row.
 */
using UnityEngine;

namespace Melvator.UI.Slot
{
	public class OptionInvitationRewardSlot : MonoBehaviour
	{
		public UILabel LabelInviteNumber;
		public UILabel LabelRewardName;
		public UISprite IconReward;
		public GameObject LineDot;
		
		public void Init(int inviteCount, string rewardId, bool isLast)
		{
			LabelInviteNumber.text = L.Format("Invite.Number", inviteCount);
			LabelRewardName.text = L.Facility(rewardId);
			UIHelper.SetDecoIcon(IconReward, rewardId, 0.8333333f);
			LineDot.SetActive(isLast == false);
		}
	}
}
