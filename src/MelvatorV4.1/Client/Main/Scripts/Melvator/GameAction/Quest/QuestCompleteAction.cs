/*
 * Completes the user's active quest of a given type and advances the same QuestModel to a
 * following quest. It marks the reward received, takes the materials that ItemRequest missions
 * demand, and grants the quest's exp, game money and optional item. It then follows the NextId
 * chain, skipping a tutorial quest the user has moved past. It also skips quests for which
 * HasQuestMission reports board-quest or adventure completion missions, and Follow quests while
 * the user is at the follow cap. The quest event fires only when the chosen quest's unlock level
 * is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Model;
using Melvator.Response;
using Melvator.Network;
using Melvator.Helper;
using Melvator.Util;
using Melvator.Types;
using Melvator.Data;
using Melvator.Struct;
using Melvator.GameEvent;

namespace Melvator.GameAction.Quest
{
    [ActionInfo(RequestType.Quest_Complete, typeof(ResponseBase))]
    public class QuestCompleteAction : ActionBase
    {
        /// <summary>
        /// UserCheat is passed unchanged to CheckQuestComplete.
        /// </summary>
        public QuestCompleteAction(BaseSessionContext context, string questType, bool useCheat = false) : base(context) { QuestType = questType; UserCheat = useCheat; }

        public string QuestType { get; set; }
        public bool UserCheat { get; set; }

        public override ResponseBase Execute()
        {
            var user = Context.User;

            ResponseBase response = new ResponseBase();
            // CheckQuestComplete decides eligibility, and the next line expects user.Quests to
            // hold QuestType once it passes.
            if (!user.CheckQuestComplete(QuestType, UserCheat))
            {
                return ResultType.Invalid;
            }

            // This model object is later reinitialised with the next quest via Init, so each quest
            // type keeps one model that moves forward.
            QuestModel quest = user.Quests[QuestType];
            quest.RewardReceived = true;

            // Exist data?
            if (!ConstData.Instance.Quest.ContainsKey(quest.Id))
            {
                return ResultType.NotExistsData;
            }

            // Update items.
            QuestData questData = ConstData.Instance.Quest[quest.Id];
            // Only ItemRequest missions with a ParamId consume materials; each becomes a one-entry
            // list because SpendMaterials and its event take lists.
            for (int i = 0; i < questData.Missions.Count; ++i)
            {
                QuestMissionData data = questData.Missions[i];

                if (data.Type == MissionType.ItemRequest)
                {
                    if (string.IsNullOrEmpty(data.ParamId))
                    {
                        continue;
                    }

                    // The mission's ParamId is mapped through GetItemId, and the mission's full
                    // Count is spent.
                    string itemId = user.GetItemId(data.ParamId);
                    int count = data.Count;
                    var info = new List<Data.CountData>();
                    info.Add(new Data.CountData() { DataId = itemId, Count = count });
                    user.SpendMaterials(info, Context, "quest");
                    user.EventSpendMaterials(GameObject, info);
                }
            }

            // Rewards.
            int exceedExp = user.EarnExp(questData.RewardExp, Context, response, false);
            // The value EarnExp returns is forwarded to the exp event together with the raw reward
            // amount.
            user.EventEarnExp(GameObject, questData.RewardExp, exceedExp);

            // Game money is granted even when RewardGameMoney is zero; the reason string carries
            // the quest type and quest id.
            user.EarnCurrency("10100000", questData.RewardGameMoney, string.Format("quest_reward {0} {1}", QuestType, questData.Id));
            user.EventEarnCurrency(GameObject, "10100000", questData.RewardGameMoney, true);

            // An item reward needs both an id and a positive count; one specific id is granted
            // through EarnCurrency instead of EarnItem.
            if (!string.IsNullOrEmpty(questData.RewardItemId) && questData.RewardItemCount > 0)
            {
                var itemId = questData.RewardItemId;
                var count  = questData.RewardItemCount;
                if ("10400000" == itemId)
                {
                    user.EarnCurrency("10400000", count, string.Format("quest_reward {0} {1}", QuestType, questData.Id));
                    user.EventEarnCurrency(GameObject, "10400000", count, true);
                }
                else
                {
                    user.EarnItem(itemId, count, true);
                    user.EventEarnItem(GameObject, itemId, count);
                }
            }

            // No next quest.
            if (string.IsNullOrEmpty(questData.NextId))
            {
                // These early exits return a bare OK and leave the model on the completed quest
                // with RewardReceived set.
                return ResultType.OK;
            }

            // Exist data.
            if (!ConstData.Instance.Quest.ContainsKey(questData.NextId))
            {
                return ResultType.OK;
            }

            // 퀘스트 체크
            QuestData nextQuestData = ConstData.Instance.Quest[questData.NextId];

            // 튜토리얼 퀘스트에 들어감. qlton을 모두 깼으면 다음 던레퀘스트로 넘어간다.
            if(nextQuestData != null &&
               nextQuestData.Missions != null &&
               nextQuestData.Missions.Count > 0 &&
               nextQuestData.Missions[0].Type == Melvator.Types.MissionType.MelvatorTutorial)
            {
                // qlton을 모두 깼거나 던레끝 튜토리얼을 봤으면
                if((user.Qltons != null       && user.Qltons.Count > 0) ||
                   user.TutorialStep.ContainsKey(170))
                {
                    // Skips one quest: the tutorial candidate is replaced by its successor, or by
                    // null when it has no NextId.
                    nextQuestData = string.IsNullOrEmpty(nextQuestData.NextId)
                                        ? null
                                        : ConstData.Instance.Quest[nextQuestData.NextId];
                }
            }

            // Walks forward through NextId links while the candidate has a board-quest or
            // adventure completion mission; an empty or unknown link ends the walk with null.
            // Example: A -> B (AdvComplete) -> C (neither mission) lands on C.
            while(user.HasQuestMission(nextQuestData, Types.MissionType.BoardQuestComplete) ||
                  user.HasQuestMission(nextQuestData, Types.MissionType.AdvComplete))
            {
                // 현재의 퀘스트 종료
                if(string.IsNullOrEmpty(nextQuestData.NextId))
                {
                    nextQuestData = null;
                }
                // 데이터 없음.
                else if(!ConstData.Instance.Quest.ContainsKey(nextQuestData.NextId))
                {
                    nextQuestData = null;
                }
                else
                {
                    // 다음 퀘스트
                    nextQuestData = ConstData.Instance.Quest[nextQuestData.NextId];
                }
            }

            // 30 is the fallback used when the setting is absent.
            int maxFollowCount = SettingData.GetSettingValueAsInteger("SocialMaxFollowCount", 30);
            // Follow quests are skipped only when the user is at or above the cap: FollowCount 30
            // with cap 30 skips, 29 keeps the quest.
            while(nextQuestData != null && nextQuestData.Missions.Count > 0 &&
                  (nextQuestData.Missions[0].Type == Types.MissionType.Follow && user.FollowCount >= maxFollowCount))
            {
                // 현재의 퀘스트 종료
                if(string.IsNullOrEmpty(nextQuestData.NextId))
                {
                    nextQuestData = null;
                }
                // 데이터 없음.
                else if(!ConstData.Instance.Quest.ContainsKey(nextQuestData.NextId))
                {
                    nextQuestData = null;
                }
                else
                {
                    // 다음 퀘스트
                    nextQuestData = ConstData.Instance.Quest[nextQuestData.NextId];
                }
            }

            // When every candidate was skipped, the model stays on the completed quest and no
            // event fires.
            if(nextQuestData == null)
            {
                response.Result = ResultType.OK;
                return response;
            }

            // Init moves the existing model to the next quest id, sized by its mission count, so
            // the quest type advances in place.
            quest.Init(nextQuestData.Id, nextQuestData.Missions.Count);
            // The model advances regardless of level; only the event waits for the level. Example:
            // UnlockLevel 5 fires at level 5 but not at level 4.
            if (nextQuestData.UnlockLevel <= (int)user.Info.Level)
            {
                // The last event argument is false for quests that start with a tutorial mission.
                bool need = !IsMelvatorTutorial(nextQuestData);
                GameEvent.GameEvent.OnQuest(null, new QuestEventArgs(QuestType, nextQuestData.Id, true, false, need));
            }

            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>
        /// True only when the first mission is MelvatorTutorial; null data and empty mission lists
        /// give false, matching the inline test used earlier in Execute.
        /// </summary>
        private bool IsMelvatorTutorial(QuestData data)
        {
            return data != null &&
                   data.Missions != null &&
                   data.Missions.Count > 0 &&
                   data.Missions[0].Type == MissionType.MelvatorTutorial;
        }
    }
}
