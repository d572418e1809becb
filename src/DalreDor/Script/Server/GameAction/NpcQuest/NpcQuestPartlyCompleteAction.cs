/*
 * Carries a partial completion of one NPC quest box: the quest id, the quest and box indices, a
 * friend uid and a string-keyed map of counts. Execute does no local work and returns RunOnServer,
 * with ResponseNpcQuest declared as the response type.
 */
using System;
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Data;
using Melvator.Util;
using Melvator.Helper;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_PartlyComplete, typeof(ResponseNpcQuest), ActionInfoOption.Default)]
	public class NpcQuestPartlyCompleteAction : ActionBase
	{
		public int QuestId { get; set; }
		public int Index { get; set; }
		public int BoxIndex { get; set; }
		public string FriendUid { get; set; }
		public Dictionary<string, int> Material { get; set; }

		public NpcQuestPartlyCompleteAction(BaseSessionContext context, int questId, int index, int boxIndex, string friendUid, Dictionary<string, int> material) : base(context)
		{
			this.QuestId = questId;
			this.Index = index;
			this.BoxIndex = boxIndex;
			this.FriendUid = friendUid;
			this.Material = material;
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() { return Types.ResultType.RunOnServer; }
	}
}
