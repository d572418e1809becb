/*
 * Builds a new NPC quest record for a user: a start time offset, a reward list and a list of
 * delivery boxes, all drawn through WeightedSelector and user.RandomNext from ConstData tables
 * keyed mostly by the user's level. Create is the entry point. GetBoxes first rolls how many boxes
 * there will be (2 or more). GetItemTypes turns that count into a combination of item categories,
 * GetItemIdCount picks a concrete item and quantity for each category, and CreateBoxes spreads
 * those quantities over the boxes. GetRewards works from the boxCount passed into Create, not the
 * newly rolled one, so the rewards and the new boxes need not match in number.
 */
using Newtonsoft.Json;
using Melvator.Context;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvator.Helper
{
    public static class NpcQuestHelper
    {
        /// <summary>
        /// questId is the previous quest's id, and the new quest gets questId + 1. A boxCount of 0
        /// or less marks the first quest: its delay comes from the NpcQuest table and its reward
        /// list is empty.
        /// </summary>
        public static NpcQuestModel Create(BaseSessionContext context, int questId = 0, int boxCount = 0)
        {
            var serverTimestamp = Timer.GetTimestamp();

            var model = new NpcQuestModel
            {
                Id = questId + 1,
                StartedAt = serverTimestamp + GetTimeStarted(context.User, boxCount <= 0),
                Reward = GetRewards(context.User, boxCount),
                Box = GetBoxes(context.User)
            };

            return model;
        }

        private static long GetTimeStarted(UserSchema user, bool isFirst)
        {
            if (isFirst)
            {
                // For a first quest the table row is keyed by one more than the number of NpcQuest
                // entries the user already has; a null list counts as 0, which gives row 1.
                var count = user.NpcQuest != null ? user.NpcQuest.Count : 0;
                NpcQuestData questData;
                if (ConstData.Instance.NpcQuest.TryGetValue(count + 1, out questData))
                {
                    return questData.Time;
                }
            }
            else
            {
                NpcQuestDetailData data;
                // Later quests take their delay from the row for the user's current level.
                if (ConstData.Instance.NpcQuestDetail.TryGetValue(user.Info.Level, out data))
                {
                    return data.Time;
                }
            }

            // This fallback is used whenever the matching table row is missing.
            return 3600;
        }

        private static List<BoxInfo> GetBoxes(UserSchema user)
        {
            NpcQuestDetailData data;
            // A missing detail row for the level, or an empty Box list, yields no boxes at all.
            if (!ConstData.Instance.NpcQuestDetail.TryGetValue(user.Info.Level, out data) || data.Box.Count <= 0)
            {
                return new List<BoxInfo>();
            }

            var sumOfBox = data.Box.Sum();
            var weightedSelector = new WeightedSelector<int>(user);
            // Box values act as percentages, and the two-box outcome gets whatever remains of 100.
            // Example: Box = [30, 20] gives weights 2:50, 3:30 and 4:20, so a three-box quest is
            // picked 30 times in 100.
            weightedSelector.Add(2, 100 - sumOfBox);
            for (var i = 0; i < data.Box.Count; i++)
            {
                // Entry i stands for i + 3 boxes, because 2 is the implicit remainder outcome.
                weightedSelector.Add(i + 3, data.Box[i]); 
            }
            var boxCount = weightedSelector.Select();

            var selectedTypes = GetItemTypes(user, data, boxCount);
            var selectedItems = GetItemIdCount(user, data, selectedTypes);
            // CreateBoxes returns an empty list if the number of picked items does not match
            // boxCount.
            var boxes = CreateBoxes(user, selectedItems, boxCount);
            return boxes;
        }

        private static List<ItemType> GetItemTypes(UserSchema user, NpcQuestDetailData data, int boxCount)
        {
            List<int> weight = null;
            // boxCount 2 uses weight table C1, 3 uses C2, and any other count uses C3. Each index
            // of the chosen table names one combination produced by GetItemTypeIndexes, so a table
            // needs one entry per multiset of categories: 4 for one category, 10 for two and 20
            // for three.
            switch(boxCount)
            {
                case 2:
                    weight = data.C1;
                    break;
                case 3:
                    weight = data.C2;
                    break;
                default:
                    weight = data.C3;
                    break;
            }

            var weightedSelector = new WeightedSelector<int>(user);
            for (var i = 0; i < weight.Count; i++)
            {
                weightedSelector.Add(i, weight[i]);
            }
            var selected = weightedSelector.Select();

            // This order is the index mapping used by GetItemTypeIndexes. It must match the list
            // in GetItemIdCount, which indexes data.Val the same way.
            var types = new List<ItemType>
            {
                ItemType.Vegetable,
                ItemType.LivestockProduct,
                ItemType.Food,
                ItemType.Fruit
            };

            var current = 0;
            var temp = new List<int>();
            List<int> result = null;
            // This is the number of categories to choose: 1 for two boxes, 2 for three boxes, and
            // 3 for four or more.
            var depthMax = Math.Min(3, boxCount - 1);
            GetItemTypeIndexes(0, depthMax, ref current, selected, ref temp, ref result);

            var selectedTypes = new List<ItemType>();
            // If the rolled index is not smaller than the number of combinations, result stays
            // null and no types are returned. CreateBoxes then returns no boxes.
            if (result != null)
            {
                for (var i = 0; i < result.Count; i++)
                {
                    selectedTypes.Add(types[result[i]]);
                }
            }

            return selectedTypes;
        }

        /// <summary>
        /// Walks all non-decreasing index sequences of length depthMax over 0..3 in lexicographic
        /// order, counting each finished sequence in current; the sequence whose count equals
        /// selectedIdx is copied into result. Repeats are allowed, so two boxes can share a
        /// category. Example with depthMax 2 and selectedIdx 5: the order is (0,0), (0,1), (0,2),
        /// (0,3), (1,1), (1,2), so result is [1,2], which is LivestockProduct and Food.
        /// </summary>
        private static void GetItemTypeIndexes(int depth, int depthMax, ref int current, int selectedIdx, ref List<int> temp, ref List<int> result)
        {
            if (depth >= depthMax)
            {
                if (current == selectedIdx)
                {
                    result = new List<int>(temp);
                }

                ++current;
                return;
            }

            // Starting from the last chosen index keeps each sequence non-decreasing, so each
            // multiset is produced exactly once.
            int start = temp.Count > 0 ? temp[temp.Count-1] : 0;
            for (var i = start; i < 4; ++i)
            {
                // Once a match has been stored, the remaining branches are abandoned.
                if (result != null)
                {
                    return;
                }

                temp.Add(i);
                GetItemTypeIndexes(depth + 1, depthMax, ref current, selectedIdx, ref temp, ref result);
                // Removing the index again lets the same temp list be reused across all branches.
                temp.RemoveAt(temp.Count - 1);
            }
        }

        private static List<CountData> GetItemIdCount(UserSchema user, NpcQuestDetailData data, List<ItemType> selectedTypes)
        {
            var selectedItems = new List<CountData>();
            
            var types = new List<ItemType>
            {
                ItemType.Vegetable,
                ItemType.LivestockProduct,
                ItemType.Food,
                ItemType.Fruit
            };

            foreach (var selectedType in selectedTypes)
            {
                var idx = types.IndexOf(selectedType);
                ItemData itemData = null;
                var price = 0;
                {
                    // data.Val is indexed by category position. It holds the allowed item cash
                    // range (CashMin/CashMax) and the total price range (Min/Max) for that
                    // category.
                    var val = data.Val[idx];
                    var filtered = ConstData.Instance.Item.FindAll(x =>
                    {
                        // A candidate must be unlocked at the user's level, belong to the
                        // category, lie inside the cash range, and not already be chosen earlier
                        // in this quest, so a repeated category yields different items.
                        if (user.Info.Level >= x.UnlockLevel &&
                            x.Type == selectedType &&
                            val.CashMin <= x.Cash && x.Cash <= val.CashMax &&
                            !selectedItems.Select(y => y.DataId).ToList().Contains(x.Id))
                        {
                            return true;
                        }

                        return false;
                    });

                    if (selectedType == ItemType.Food)
                    {
                        // Food items also need their producing facility to exist for the user.
                        filtered = filtered.FindAll(x => user.IsFacilityExist(x.FacilityId));
                    }

                    // If nothing fits, the cash range and the facility check are dropped, leaving
                    // only the level, category and no-repeat rules.
                    if (filtered.Count <= 0)
                    {
                        filtered = ConstData.Instance.Item.FindAll(x =>
                        {
                            if (user.Info.Level >= x.UnlockLevel &&
                                x.Type == selectedType &&
                                !selectedItems.Select(y => y.DataId).ToList().Contains(x.Id))
                            {
                                return true;
                            }

                            return false;
                        });
                    }

                    var rand = user.RandomNext(0, filtered.Count);
                    itemData = filtered[rand];
                    // val.Max + 1 is passed as the bound, the same exclusive-upper convention that
                    // WeightedSelector uses with Random.Next.
                    price = user.RandomNext(val.Min, val.Max + 1);
                }

                // The quantity is the rolled total price divided by the item's cash, truncated,
                // with a floor of 2. Example: price 500 and cash 120 give 4; price 150 and cash
                // 120 give 1, which is raised to 2.
                selectedItems.Add(new CountData { DataId = itemData.Id, Count = Math.Max(2, (int)(price / (float)itemData.Cash)) });
            }

            return selectedItems;
        }

        private static List<BoxInfo> CreateBoxes(UserSchema user, List<CountData> items, int boxCount)
        {
            // Expects one item for two boxes, two items for three boxes, and three items for four
            // or more boxes; any other pairing returns no boxes.
            if (items == null || (boxCount == 2 && items.Count != 1) || (boxCount == 3 && items.Count != 2) || (boxCount >= 4 && items.Count != 3))
            {
                return new List<BoxInfo>();
            }

            // Sorting by quantity puts the largest order first, and that order is split across the
            // first two boxes, with the odd unit going to the first box. Example: a count of 7
            // gives boxes of 4 and 3.
            items = items.OrderByDescending(x => x.Count).ToList();
            var result = new List<BoxInfo>();
            result.Add(new BoxInfo(items[0].DataId, items[0].Count / 2));
            result.Add(new BoxInfo(items[0].DataId, items[0].Count / 2));
            if (items[0].Count % 2 == 1)
            {
                result[0].Count += 1;
            }

            // With three boxes, the second item fills box three whole. With four boxes, the second
            // and third items each fill one box.
            if (boxCount == 3)
            {
                result.Add(new BoxInfo(items[1].DataId, items[1].Count));
            }
            else if (boxCount == 4)
            {
                result.Add(new BoxInfo(items[1].DataId, items[1].Count));
                result.Add(new BoxInfo(items[2].DataId, items[2].Count));
            }
            else if (boxCount == 5)
            {
                // With five boxes, the second item is also split in two, and its odd unit goes to
                // the third box. A fifth box then gets half the third item's quantity.
                result.Add(new BoxInfo(items[1].DataId, items[1].Count / 2));
                result.Add(new BoxInfo(items[1].DataId, items[1].Count / 2));
                if (items[1].Count % 2 == 1)
                {
                    result[2].Count += 1;
                }
                result.Add(new BoxInfo(items[2].DataId, items[2].Count / 2));
            }

            return result;
        }

        private static List<BoxRewardInfo> GetRewards(UserSchema user, int boxCount)
        {
            // This also covers the first quest, which Create calls with boxCount 0.
            if (boxCount <= 0)
            {
                return new List<BoxRewardInfo>();
            }

            NpcQuestDetailData data;
            // EM must hold exactly four entries, one for each box count from 2 to 5.
            if (!ConstData.Instance.NpcQuestDetail.TryGetValue(user.Info.Level, out data) || data.EM.Count != 4)
            {
                return new List<BoxRewardInfo>();
            }

            // A reward row applies while the user's level is below its MaxLevel. Only the tier
            // with the lowest such MaxLevel is kept.
            var list = ConstData.Instance.NpcQuestReward.FindAll(x => user.Info.Level < x.MaxLevel);
            if (list.Count <= 0)
            {
                return new List<BoxRewardInfo>();
            }

            var firstData = list.OrderBy(x => x.MaxLevel).FirstOrDefault();
            if (firstData == null)
            {
                return new List<BoxRewardInfo>();
            }
            // Sorting by Id fixes the order in which the rows enter both selectors.
            list = list.FindAll(x => x.MaxLevel == firstData.MaxLevel).OrderBy(x => x.Id).ToList();

            // The same rows feed two selectors: one weighted by EMWeight, the other weighted by
            // Weight.
            var weightedSelectorForEM = new WeightedSelector<int>(user);
            foreach (var l in list)
            {
                weightedSelectorForEM.Add(l.Id, l.EMWeight);
            }
            var weightedSelector = new WeightedSelector<int>(user);
            foreach (var l in list)
            {
                weightedSelector.Add(l.Id, l.Weight);
            }

            // EM[boxCount - 2] says how many of the boxCount rewards are drawn with EMWeight; the
            // rest use Weight. Example: boxCount 4 and EM = [0, 1, 2, 2] give 2 EM draws and 2
            // normal draws. The draws are independent, so the same Id can come up more than once.
            var continuousBoxCount = data.EM[boxCount - 2];
            var rewardsIdList = new List<int>();
            for (var i = 0; i < continuousBoxCount; i++)
            {
                rewardsIdList.Add(weightedSelectorForEM.Select());
            }
            for (var i = 0; i < boxCount - continuousBoxCount; i++)
            {
                rewardsIdList.Add(weightedSelector.Select());
            }

            var result = new List<BoxRewardInfo>();
            for (var i = 0; i < rewardsIdList.Count; i++)
            {
                var id = rewardsIdList[i];
                NpcQuestRewardData rewardData;
                // Ids with no reward row are skipped, so the result can be shorter than boxCount.
                if (!ConstData.Instance.NpcQuestReward.TryGetValue(id, out rewardData))
                {
                    continue;
                }
                
                result.Add(new BoxRewardInfo
                {
                    ObjectType = rewardData.Type,
                    DataId = rewardData.DataId,
                    Count = user.RandomNext(rewardData.MinCount, rewardData.MaxCount + 1),
                    Received = false
                });
            }

            return result;
        }
    }
}
