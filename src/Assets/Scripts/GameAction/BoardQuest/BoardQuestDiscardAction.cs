using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.BoardQuest
{
    /// <summary>
    /// Throws away an order of the order board: a new order is drawn at once (other than the old one, for the factories
    /// the farm has) and shows after BoardQuestRegenTime seconds, or earlier when bought with BoardQuestBuyAction.
    /// </summary>
    [ActionInfo(RequestType.BoardQuest_Discard, typeof(ResponseBoardQuest))]
    public class BoardQuestDiscardAction : ActionBase
    {
        public BoardQuestDiscardAction(BaseSessionContext context, string questId, Dictionary<string, List<string>> factoryIdList)
            : base(context)
        {
            this.QuestId = questId;
            this.FactoryIdList = factoryIdList;
        }

        /// <summary>
        /// The order's slot on the board (its key in BoardQuest).
        /// </summary>
        public string QuestId { get; set; }

        /// <summary>
        /// The factories on the farm: data id to object ids.
        /// </summary>
        public Dictionary<string, List<string>> FactoryIdList { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBoardQuest response = new ResponseBoardQuest();
            UserSchema user = this.Context.User;

            BoardQuestModel quest;
            if (user.BoardQuest == null || string.IsNullOrEmpty(this.QuestId) || !user.BoardQuest.TryGetValue(this.QuestId, out quest) || quest == null)
            {
                return ResultType.NotExistsModel;
            }
            if (quest.DeletedAt > 0)
            {
                // already waiting for the next order
                return ResultType.Invalid;
            }

            BoardQuestModel next = BoardQuestHelper.Create(this.Context, this.FactoryIdList, quest.Orders);
            next.DeletedAt = Timer.GetTimestamp();
            next.RegenTime = SettingData.GetSettingValueAsInteger("BoardQuestRegenTime", 600);
            user.BoardQuest[this.QuestId] = next;

            response.BoardQuest = user.BoardQuest;
            response.BoardQuestEach = next;
            response.BoardQuestAuxiliary = user.BoardQuestAuxiliary;
            response.BoardQuestClearCount = user.BoardQuestClearCount;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
