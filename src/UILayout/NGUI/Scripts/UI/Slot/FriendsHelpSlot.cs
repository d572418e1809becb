/*
 * Holds one friend-help list entry; OnVisit visits TargetUid's farm unless the uid is null or the
 * farm currently shown already belongs to that user.
 */
namespace Melvator.UI.Slot
{
	using System;
	using Melvator.Farm;
	using Melvator.UnityUtils;
	using UnityEngine;
using Melvator.Util;

public class FriendsHelpSlot : ScrollListItem
	{
		public GameObject ProfileObject;
		public GameObject FollowingBanner;
		public UILabel LabelLevel;
		public UILabel LabelName;
		public String TargetUid;

		public void OnVisit()
		{
            if (TargetUid is null || TargetUid.Equals(User.Instance.CurrentFarmUser.UserId))
            {
                return;
            }
            FriendVisitHelper.Visit(TargetUid);
		}
	}
}
