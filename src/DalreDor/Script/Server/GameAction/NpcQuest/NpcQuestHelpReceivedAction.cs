/*
 * Records that requested help has arrived for one box of an NPC quest. IsHelpReceived has three
 * states: null means no help was requested, false is set by NpcQuestHelpRequestAction when a
 * request goes out, and true means the help was received. The box must be completed, and only the
 * false state moves to true.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Schema;
using Melvator.Model;
using Melvator.Util;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_HelpReceived, typeof(ResponseBase), ActionInfoOption.Default)]
	public class NpcQuestHelpReceivedAction : ActionBase
	{
		public int QuestId { get; set; }
		public int Index { get; set; }
		public int BoxIndex { get; set; }

		public NpcQuestHelpReceivedAction(BaseSessionContext context, int questId, int index, int boxIndex)
			: base(context)
		{
			this.QuestId = questId;
			this.Index = index;
			this.BoxIndex = boxIndex;
		}

		public override ResponseBase Execute()
		{
			var resp = new ResponseBase();
			var user = Context.User;

			if (user.NpcQuest == null || Index >= user.NpcQuest.Count || user.NpcQuest[Index] == null)
				return Types.ResultType.NotExistsModel;

			NpcQuestModel questModel = user.NpcQuest[Index];

			if (questModel.Box == null || BoxIndex >= questModel.Box.Count || questModel.Box[BoxIndex] == null)
				return Types.ResultType.NotExistsModel;

			BoxInfo box = questModel.Box[BoxIndex];

			if (!box.Completed)
				return Types.ResultType.NotCompleted;

			// Null here means help was never requested for this box, so the call is Invalid.
			if (!box.IsHelpReceived.HasValue)
				return Types.ResultType.Invalid;

			if (box.IsHelpReceived.Value == true)
				return Types.ResultType.AlreadyHelped;

			box.IsHelpReceived = true;

			resp.Result = Types.ResultType.OK;
			return resp;
		}
	}
}
