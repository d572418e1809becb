/*
 * Requests help for one box of an NPC quest. It sets the box's IsHelpReceived to false, which
 * NpcQuestHelpReceivedAction later moves to true, and queues a help request on the Farm.User
 * singleton. Unlike the EmptyClient actions, it is marked ServerOverrides and does this local work
 * before returning RunOnServer.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Farm;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_HelpRequest, typeof(ResponseBase), ActionInfoOption.Default)]
	public class NpcQuestHelpRequestAction : ActionBase
	{
		public string HelpParamValue { get; set; }
		public int QuestIdx { get; set; }
		public int BoxIdx { get; set; }

		public NpcQuestHelpRequestAction(BaseSessionContext context, string helpParamValue, int questIdx, int boxIdx) : base(context)
		{
			this.HelpParamValue = helpParamValue;
			this.QuestIdx = questIdx;
			this.BoxIdx = boxIdx;
		}

		[RunOnServer(RunOnServerType.ServerOverrides)]
		public override ResponseBase Execute()
		{
			var user = Context.User;

			if (user.NpcQuest == null || this.QuestIdx >= user.NpcQuest.Count || user.NpcQuest[this.QuestIdx] == null)
				return Types.ResultType.Invalid;

			NpcQuestModel npcQuestModel = user.NpcQuest[this.QuestIdx];

			if (npcQuestModel.Box == null || this.BoxIdx >= npcQuestModel.Box.Count || npcQuestModel.Box[this.BoxIdx] == null)
				return Types.ResultType.Invalid;

			BoxInfo boxInfo = npcQuestModel.Box[this.BoxIdx];
			// Both index checks come first, so a bad index changes neither the box flag nor the
			// request list.
			boxInfo.IsHelpReceived = false;

			UserHelpRequestInfo helpRequestInfo = new UserHelpRequestInfo
			{
				HelpRequestType = HelpRequestType.NpcQuest,
				HelpParamValue = HelpParamValue,
				IsProvideUserInfo = true,
				UserId = string.Empty,
			};

			Farm.User.Instance.ReceivedHelpRequests.Add(helpRequestInfo);

			return Types.ResultType.RunOnServer;
		}
	}
}
