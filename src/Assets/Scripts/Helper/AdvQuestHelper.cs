using System;
using System.Collections.Generic;
using Melvator.Context;
using Melvator.Data;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.Helper
{
    /// <summary>
    /// Makes the airship's adventure quests (AdvInfo) from the AdvQuest and AdvReward tables, drawing with the user's
    /// shared random state so that the client and the server make the same quest.
    /// </summary>
    public static class AdvQuestHelper
    {
        private const int DefaultNumOfItemKinds = 1;

        private static readonly string[] MelvatorPointIds = { "10700000", "10700010", "10700020", "10700030" };

        /// <summary>
        /// The time an adventure quest stays at the dock (seconds).
        /// </summary>
        public static int DurationTime
        {
            get { return SettingData.GetSettingValueAsInteger("DurationTime", 36000); }
        }

        /// <summary>
        /// The time until the next airship comes after one has left (seconds).
        /// </summary>
        public static int WaitingTime
        {
            get { return SettingData.GetSettingValueAsInteger("WaitingTime", 14400); }
        }

        /// <summary>
        /// Makes the next quest for the user's level: its orders (one for each kind of item drawn, Cntprobability), the
        /// rewards of each order and of the whole trip, the Melvator point (MelvatorPointWeight) and the special reward
        /// (AdvReward). Null when the tables have no row or no item for the level.
        /// </summary>
        /// <param name="context">the session whose user gets the quest</param>
        /// <param name="prevQuest">the quest it follows, or null for the first one</param>
        /// <param name="startedAt">when the airship comes with it</param>
        public static AdvInfo Create(BaseSessionContext context, AdvInfo prevQuest, long startedAt)
        {
            UserSchema user = context.User;
            int level = (int)user.Info.Level;

            AdvQuestData questData = GetQuestData(level);
            if (questData == null)
            {
                return null;
            }

            List<ItemData> itemPool = ConstData.Instance.Item.FindAll(x =>
            {
                return x.UnlockLevel <= level && x.Cash > 0 &&
                       (x.Type == ItemType.Vegetable || x.Type == ItemType.Food || x.Type == ItemType.Fruit || x.Type == ItemType.LivestockProduct);
            });
            List<AdvRewardData> rewardPool = ConstData.Instance.AdvReward.FindAll(x => level <= x.MaxLevel && x.Weight > 0);
            if (itemPool.Count <= 0 || rewardPool.Count <= 0)
            {
                return null;
            }

            RandomWrapper random = user.RandomRestore(user.RandomWrapperState);

            int score = random.Next(questData.MinReward, questData.MaxReward + 1);
            int kinds = Math.Min(GetNumOfItemKinds(random, questData.Cntprobability), itemPool.Count);
            float exchangeRate = SettingData.GetSettingValueAsFloat("cashProductionExchangeRate", 5.4f);
            string melvatorPointId = SelectWeighted(random, MelvatorPointIds, questData.MelvatorPointWeight);

            AdvInfo quest = new AdvInfo();
            quest.AdvId = (prevQuest != null) ? prevQuest.AdvId + 1 : 1;
            quest.StartedAt = startedAt;

            float melvatorPointSum = 0f;
            for (int i = 0; i < kinds; ++i)
            {
                int index = random.Next(0, itemPool.Count);
                ItemData item = itemPool[index];
                itemPool.RemoveAt(index);

                int count = (int)(score / (kinds * exchangeRate * item.Cash));
                int maxCount = GetMaxCount(questData, item.Type);
                if (maxCount > 0 && count > maxCount)
                {
                    count = maxCount;
                }
                if (count < 1)
                {
                    count = 1;
                }

                int value = (int)(count * exchangeRate * item.Cash);
                int gameMoneyRate = random.Next(50, 81);
                int rewardGameMoney = Math.Max(1, value * gameMoneyRate / 100);
                int rewardExp = Math.Max(1, value - rewardGameMoney);

                quest.Orders.Add(new AdvQuestPartInfo
                {
                    DataId = item.Id,
                    Count = count,
                    RewardExp = rewardExp,
                    RewardGameMoney = rewardGameMoney,
                });

                quest.RewardExp += rewardExp;
                quest.RewardGameMoney += rewardGameMoney;
                melvatorPointSum += GetMelvatorPointValue(melvatorPointId, item) * count;
            }

            quest.RewardMelvatorPointId = melvatorPointId;
            quest.RewardMelvatorPoint = Math.Max(1, (int)Math.Ceiling(melvatorPointSum));

            string[] rewardIds = new string[rewardPool.Count];
            List<int> rewardWeights = new List<int>(rewardPool.Count);
            for (int i = 0; i < rewardPool.Count; ++i)
            {
                rewardIds[i] = rewardPool[i].DataId;
                rewardWeights.Add(rewardPool[i].Weight);
            }
            quest.RewardSpecial = new CountData
            {
                DataId = SelectWeighted(random, rewardIds, rewardWeights),
                Count = 1,
            };

            user.RandomWrapperState = user.RandomSave(random);

            return quest;
        }

        /// <summary>
        /// The row of the highest level that the user has reached, else the lowest row.
        /// </summary>
        private static AdvQuestData GetQuestData(int level)
        {
            AdvQuestData found = null;
            AdvQuestData lowest = null;
            foreach (KeyValuePair<string, AdvQuestData> row in ConstData.Instance.AdvQuest)
            {
                AdvQuestData data = row.Value;
                if (data == null)
                {
                    continue;
                }
                if (lowest == null || data.Level < lowest.Level)
                {
                    lowest = data;
                }
                if (data.Level <= level && (found == null || data.Level > found.Level))
                {
                    found = data;
                }
            }
            return found ?? lowest;
        }

        private static int GetNumOfItemKinds(RandomWrapper random, List<int> probability)
        {
            if (probability == null || probability.Count <= 0)
            {
                return DefaultNumOfItemKinds;
            }

            int randomValue = random.Next(0, 100);
            for (int i = 0; i < probability.Count; ++i)
            {
                if (randomValue < probability[i])
                {
                    return i + 1;
                }
            }
            return probability.Count;
        }

        private static int GetMaxCount(AdvQuestData data, ItemType type)
        {
            switch (type)
            {
                case ItemType.Vegetable:
                    return data.VegetableMaxCount;
                case ItemType.Food:
                    return data.FoodMaxCount;
                case ItemType.Fruit:
                    return data.FruitMaxCount;
                case ItemType.LivestockProduct:
                    return data.LivestockProductMaxCount;
                default:
                    return 0;
            }
        }

        private static float GetMelvatorPointValue(string melvatorPointId, ItemData item)
        {
            switch (melvatorPointId)
            {
                case "10700010":
                    return item.MelvatorPoint2;
                case "10700020":
                    return item.MelvatorPoint3;
                case "10700030":
                    return item.MelvatorPoint4;
                default:
                    return item.MelvatorPoint;
            }
        }

        /// <summary>
        /// Draws one of the items by its weight; the first item when the weights don't fit.
        /// </summary>
        private static string SelectWeighted(RandomWrapper random, string[] items, List<int> weights)
        {
            if (weights == null || weights.Count != items.Length)
            {
                return items[0];
            }

            int total = 0;
            for (int i = 0; i < weights.Count; ++i)
            {
                total += Math.Max(0, weights[i]);
            }
            if (total <= 0)
            {
                return items[0];
            }

            int selected = random.Next(0, total);
            for (int i = 0; i < weights.Count; ++i)
            {
                int weight = Math.Max(0, weights[i]);
                if (selected < weight)
                {
                    return items[i];
                }
                selected -= weight;
            }
            return items[items.Length - 1];
        }
    }
}
