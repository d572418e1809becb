/*
 * Finishes an NPC quest whose boxes are all completed by replacing it in place with a fresh quest
 * that NpcQuestHelper.Create builds from the same quest id and the old box count. An index past
 * the list or a null entry gives NotExistsModel, and an incomplete quest gives Invalid.
 */
using System;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Schema;
using Melvator.Model;
using Melvator.Data;
using Melvator.Util;
using Melvator.Helper;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_Complete, typeof(ResponseBase), ActionInfoOption.Default)]
	public class NpcQuestCompleteAction : ActionBase
	{
		public int Index { get; set; }

		public NpcQuestCompleteAction(BaseSessionContext context, int index)
			: base(context)
		{
			this.Index = index;
		}

		public override ResponseBase Execute()
		{
			var resp = new ResponseBase();
			var user = Context.User;

			if (user.NpcQuest == null || Index >= user.NpcQuest.Count || user.NpcQuest[Index] == null)
				return Types.ResultType.NotExistsModel;

			NpcQuestModel questModel = user.NpcQuest[Index];

			if (!questModel.IsCompletedAll())
				return Types.ResultType.Invalid;

			user.NpcQuest[Index] = NpcQuestHelper.Create(this.Context, questModel.Id, questModel.Box.Count);

			resp.Result = Types.ResultType.OK;
			return resp;
		}
	}
}
