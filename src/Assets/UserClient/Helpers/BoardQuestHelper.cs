/*
 * Builds board quests for a user session and adds quest slots as the user levels up. A board quest
 * is a list of item orders with game money and experience rewards, and sometimes a point reward.
 * Create tries a jewel quest, a scored normal quest, an all-random quest and a fixed quest in that
 * order, and returns the first one built. A normal quest draws a target score, generates many
 * random candidate order lists that fit it, grades each against the user's inventory, level and
 * current quests, and keeps the best. BoardQuestHelperInit loads the tuning values into static
 * fields, so it must run before Create.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator;
using Melvator.Context;
using Melvator.Types;
using Melvator.Model;
using Melvator.Data;
using Melvator.Log;
using Melvator.Util;

namespace Melvator.Helper
{
    public static class BoardQuestHelper
    {
        #region Private Field
        /// <summary>
        /// Fallback number of kinds when the level table gives no answer; also the number of orders
        /// in the all-random and fixed quests.
        /// </summary>
        private const int DefaultNumOfItemKinds = 3;
        /// <summary>
        /// Upper bound on the number of kinds GetNumOfItemKinds can return from the level table's
        /// thresholds.
        /// </summary>
        private const int MaxCountOfKinds = 5;
        /// <summary>
        /// Smallest per-item count a candidate may ask for, used when the computed count truncates
        /// to zero.
        /// </summary>
        private const int MinGatherCount = 1;

        /// <summary>
        /// These hold placeholder values until BoardQuestHelperInit copies the settings in.
        /// jewelBoardQuestCheckCount is the number of non-jewel quests that must be created before
        /// a jewel quest is considered. maxJewelBoardQuest caps how many jewel quests may exist at
        /// once.
        /// </summary>
        private static float cashProductionExchangeRate = 0f;
        private static int maxJewelBoardQuest = 1;
        private static int jewelBoardQuestCheckCount = 10;

        private static Dictionary<string, int> CurBoardQuestMaterialList;
        private static Predicate<ItemData> predicateCheckMaterial;
        private static Func<string, string> IdSelector;

        #region Bonus Quest Helper
        /// <summary>
        /// Weights that GradeCandidate adds when it scores a candidate order list. Positive values
        /// raise a candidate and negative ones lower it. Each stays -1 until BoardQuestHelperInit
        /// runs.
        /// </summary>
        private static int DiffLevelPenalty = -1;
        private static int EqualLevelBonus = -1;
        private static int LackVegetablePenalty = -1;
        private static int LackFactoryPenalty = -1;
        private static int PossessionBonus = -1;
        private static int AbundantBonus = -1;
        private static int DuplicatedRequestPenalty = -1;
        private static int DuplicatedOrderPenalty = -1;
        private static int RandomBonus = -1;
        #endregion
        #endregion

        #region 공방 쪽지 안의 아이템 개수를 바탕으로 값을 계산한다.
        /// <summary>
        /// Loads the exchange rate, the jewel-quest limits and the grading weights from settings,
        /// using the shown defaults when a key is absent. It must be called before Create, because
        /// the builders and the grader read these fields.
        /// </summary>
        public static void BoardQuestHelperInit()
        {
            cashProductionExchangeRate = SettingData.GetSettingValueAsFloat("cashProductionExchangeRate", 5.4f);
            maxJewelBoardQuest = SettingData.GetSettingValueAsInteger("MaxJewelBoardQuest", 1);
            jewelBoardQuestCheckCount = SettingData.GetSettingValueAsInteger("JewelBoardQuestCheckCount", 10);

            DiffLevelPenalty = SettingData.GetSettingValueAsInteger("BoardQuestDiffLevelPenalty", -5);
            EqualLevelBonus = SettingData.GetSettingValueAsInteger("BoardQuestEqualLevelBonus", 1000);
            LackVegetablePenalty = SettingData.GetSettingValueAsInteger("BoardQuestLackVegetablePenalty", -20);
            LackFactoryPenalty = SettingData.GetSettingValueAsInteger("BoardQuestLackFactoryPenalty", -100);
            PossessionBonus = SettingData.GetSettingValueAsInteger("BoardQuestPossessionBonus", 15);
            AbundantBonus = SettingData.GetSettingValueAsInteger("BoardQuestAbundantBonus", 100);
            DuplicatedRequestPenalty = SettingData.GetSettingValueAsInteger("BoardQuestDuplicatedRequestPenalty", -60);
            DuplicatedOrderPenalty = SettingData.GetSettingValueAsInteger("BoardQuestDuplicatedOrderPenalty", -1000);
            RandomBonus = SettingData.GetSettingValueAsInteger("BoardQuestRandomBonus", 80);
        }
        /// <summary>
        /// Returns the first quest that one of the builders produces, and every path returns a
        /// non-null model. A jewel quest resets NewlyCreatedCount to zero, and any other quest
        /// built here raises it up to jewelBoardQuestCheckCount. With the default of 10, a jewel
        /// quest is considered again only after ten other quests. The except list goes only to the
        /// normal builder, which rejects candidates whose orders match it.
        /// </summary>
        public static BoardQuestModel Create(BaseSessionContext context, Dictionary<string, List<string>> FactoryList, 
                                             List<BoardQuestOrderModel> except)
        {
            BoardQuestModel retval = null;

            // If the jewel builder yields nothing, control falls through to the normal builder and
            // the counter is left unchanged.
            if (IsTimeToMakeJewelQuest(context))
            {
                retval = CreateBoardQuestJewel(context);

                if (retval != null)
                {
                    context.User.BoardQuestAuxiliary.NewlyCreatedCount = 0;

                    return retval;
                }
            }
            retval = CreateBoardQuestNormal(context, FactoryList, except);

            if (retval != null)
            {
                IncreaseNewlyCreatedCount(context);
                return retval;
            }

            retval = CreateBoardQuestAllRandom(context);

            if (retval != null)
            {
                IncreaseNewlyCreatedCount(context);
                return retval;
            }
            // The all-random builder produced nothing, so this is logged before the fixed quest is
            // tried.
            WriteBoardQuestErrorLog(context, "BoardQuestHelperLogic - AllRandomBoardQuest_Error");

            retval = CreateBoardQuestConst();

            if (retval != null)
            {
                IncreaseNewlyCreatedCount(context);
                return retval;
            }
            WriteBoardQuestErrorLog(context, "BoardQuestHelperLogic - ConstBoardQuest_Error");

            return new BoardQuestModel();
        }

        /// <summary>
        /// Sums, per item id, the counts requested by every order of the user's current quests.
        /// Null quests, null order lists and orders without an id are skipped. For example, two
        /// quests asking for 3 and 2 of the same item give that id a total of 5. GradeCandidate
        /// uses this total to lower items that are already in demand.
        /// </summary>
        private static Dictionary<string, int> SetCurBoardQuestMaterialList(BaseSessionContext context)
        {
            Dictionary<string, int> curdictlist = new Dictionary<string, int>();

            foreach(KeyValuePair<string, BoardQuestModel> mateinfo in context.User.BoardQuest)
            {
                if (mateinfo.Value == null || mateinfo.Value.Orders == null)
                    continue;

                foreach(BoardQuestOrderModel mate in mateinfo.Value.Orders)
                {
                    if (string.IsNullOrEmpty(mate.DataId))
                        continue;

                    if (curdictlist.ContainsKey(mate.DataId))
                        curdictlist[mate.DataId] += mate.Count;
                    else
                        curdictlist.Add(mate.DataId, mate.Count);
                }
            }

            return curdictlist;
        }

        /// <summary>
        /// Builds the item pool for a normal quest. It keeps items unlocked at or below
        /// checkmaxlevel whose Cash is strictly below the drawn reward score. The item type must be
        /// vegetable, food, fruit or livestock product. A null context or FactoryList is logged and
        /// yields an empty list.
        /// </summary>
        private static List<ItemData> GetMaterialList(BaseSessionContext context, int checkmaxlevel, int rewardscore, Dictionary<string, List<string>> FactoryList)
        {
            List<ItemData> itempooldata = ConstData.Instance.Item.FindAll(x =>
            {
                return checkmaxlevel >= x.UnlockLevel &&
                       rewardscore > x.Cash &&
                       (x.Type == ItemType.Vegetable || x.Type == ItemType.Food || x.Type == ItemType.Fruit || x.Type == ItemType.LivestockProduct);
            });

            if (itempooldata == null || context == null || FactoryList == null)
            {
                WriteBoardQuestErrorLog(context, "itempooldata Is Null", new string[0]);
                return new List<ItemData>();
            }

            return itempooldata;
        }
        /// <summary>
        /// Picks count distinct items at random, drawing indexes and rejecting any item already
        /// chosen. When the list has no more entries than count, the same list object is returned
        /// whole.
        /// </summary>
        private static List<ItemData> SelectFromList(RandomWrapper random, List<ItemData> list, int count)
        {
            if (list.Count <= count)
                return list;

            List<ItemData> result = new List<ItemData>();

            while (result.Count < count)
            {
                int selectedItemIndex = random.Next(0, list.Count);

                if (result.Contains(list[selectedItemIndex]) == false)
                    result.Add(list[selectedItemIndex]);
            }

            return result;
        }
        /// <summary>
        /// Generates up to count candidate order lists. Each candidate draws a number of kinds and
        /// picks that many distinct items. Every picked item gets the same count, which
        /// GetCompleteMaterialCount derives from their combined Cash. A candidate is rejected when
        /// that count exceeds the level table's maximum for any item's type, or when its orders
        /// match except. While the shared rejection counter stays within 100, a rejection retries
        /// the same slot; after that, each rejection drops its slot, so the loop ends.
        /// </summary>
        private static List<List<BoardQuestOrderModel>> GetCandidateMaterialList(RandomWrapper random, BoardQuestLevelRewardData rewardTable, List<ItemData> itemPoolData, int scoreByLevel, int userLevel, int count, List<BoardQuestOrderModel> except)
        {
            if (itemPoolData == null || rewardTable == null)
            {
                return new List<List<BoardQuestOrderModel>>();
            }

            List<List<BoardQuestOrderModel>> candidateMaterialLists = new List<List<BoardQuestOrderModel>>();

            int processCount = 0;
            const int manualInspectionIteration = 100;

            for (int i = 0; i < count; ++i)
            {
                // A kind count of zero or less skips this slot without a retry. This happens when
                // the pool is empty and a level-table threshold is hit.
                int numOfItemKinds = GetNumOfItemKinds(random, itemPoolData.Count, userLevel);

                if (numOfItemKinds <= 0)
                    continue;

                List<ItemData> selectedItems = SelectFromList(random, itemPoolData, numOfItemKinds);

                int itemValue = 0;

                foreach (ItemData item in selectedItems)
                    itemValue += item.Cash;

                // Example: a score of 160, an exchange rate of 5.4 and picked items worth 3 and 5
                // give 160 / (5.4 × 8) = 3.7. So every order in this candidate asks for 3.
                int materialCount = GetCompleteMaterialCount(scoreByLevel, itemValue);

                bool addOver = false;

                List<BoardQuestOrderModel> materials = new List<BoardQuestOrderModel>();

                foreach (ItemData item in selectedItems)
                {
                    int maxCount = 0;

                    if (item.Type == ItemType.Vegetable)
                        maxCount = rewardTable.VegetableMaxCount;
                    else if (item.Type == ItemType.Food)
                        maxCount = rewardTable.FoodMaxCount;
                    else if (item.Type == ItemType.Fruit)
                        maxCount = rewardTable.FruitMaxCount;
                    else if (item.Type == ItemType.LivestockProduct)
                        maxCount = rewardTable.LiveStockProductMaxCount;

                    // Breaking here leaves materials partial, but addOver discards the whole
                    // candidate below.
                    if (materialCount > maxCount)
                    {
                        addOver = true;
                        break;
                    }

                    materials.Add(new BoardQuestOrderModel
                    {
                        DataId = item.Id,
                        FacilityId = item.FacilityId,
                        ItemValue = item.Cash,
                        UnlockLevel = item.UnlockLevel,
                        Type = item.Type,
                        Count = materialCount
                    });
                }

                if (addOver || (except != null && BoardQuestOrderModel.IsSameOrders(materials, except)))
                {
                    if (processCount++ > manualInspectionIteration)
                        continue;

                    --i;
                    continue;
                }

                candidateMaterialLists.Add(materials);
            }

            return candidateMaterialLists;
        }

        /// <summary>
        /// Splits the score using a random percentage from random.Next(30, 70). That percentage of
        /// rawRewardScore, rounded down, becomes experience and the rest becomes game money, so the
        /// two always add up to the score. Unlike CalRewardGameMoneyExp, it does not read the level
        /// table.
        /// </summary>
        private static void CalRewardGameMoneyExpAllRandom(BaseSessionContext context, RandomWrapper random, ref int rawRewardGameMoney, ref int rawRewardExp, int rawRewardScore)
        {
            //레벨 데이타를 의존하지 않는다.
            int rewardrandom = random.Next(30, 70);
            rawRewardExp = (rewardrandom != 0) ? (rawRewardScore * rewardrandom) / 100 : 0;
            rawRewardGameMoney = (rewardrandom != 0) ? (rawRewardScore - rawRewardExp) : (rawRewardScore);
        }
        /// <summary>
        /// Draws a game-money percentage from the level's GameMoneyMinRate to GameMoneyMaxRate,
        /// passing the upper bound as max + 1. When the level has no row it uses 50 and 80.
        /// Experience takes whatever the money share leaves. Example: a score of 129 and a rate of
        /// 60 give 129 × 60 / 100 = 77 money and 52 experience. A rate of zero gives the whole
        /// score to experience.
        /// </summary>
        private static void CalRewardGameMoneyExp(BaseSessionContext context, RandomWrapper random, ref int rewardGameMoney, ref int rewardExp, int rewardScore)
        {
            // 레벨별 보상 비율에 따라...
            BoardQuestLevelRewardData levelRewardData = null;
            int minRate = 50;
            int maxRate = 80;

            if (ConstData.Instance.BoardQuestRewardDatas.TryGetValue(context.User.Info.Level.ToString(), out levelRewardData) && levelRewardData != null)
            {
                minRate = levelRewardData.GameMoneyMinRate;
                maxRate = levelRewardData.GameMoneyMaxRate;
            }

            int gameMoneyRate = random.Next(minRate, maxRate + 1);
            if (gameMoneyRate != 0)
            {
                rewardGameMoney = rewardScore * gameMoneyRate / 100;
                rewardExp = rewardScore - rewardGameMoney;
            }
            else
            {
                rewardGameMoney = 0;
                rewardExp = rewardScore;
            }
        }

        /// <summary>
        /// Builds a jewel quest from jewel items that have a facility id and are unlocked at the
        /// user's level. It returns null before restoring the generator when no such item or no
        /// reward row for the level exists. A reward point id is chosen by the level's weights.
        /// Random jewel items are then drawn with repetition, each adding its value for that id,
        /// until the sum reaches 1. Repeat draws of an item raise its order count. The summed Cash
        /// of all draws, clamped to the level's reward range, is split into money and experience.
        /// The quest rewards exactly one unit of the chosen point.
        /// </summary>
        private static BoardQuestModel CreateBoardQuestJewel(BaseSessionContext context)
        {
            var items = ConstData.Instance.Item.FindAll(x =>
            {
                return x.Type == ItemType.Jewel && !string.IsNullOrEmpty(x.FacilityId) && x.UnlockLevel <= (int)context.User.Info.Level;
            });

            if (items == null || items.Count <= 0)
            {
                return null;
            }

            JsonStore<BoardQuestLevelRewardData> rewardTable = ConstData.Instance.BoardQuestRewardDatas;

            Melvator.Data.BoardQuestLevelRewardData boardQuestData;
            if (!rewardTable.TryGetValue(((int)context.User.Info.Level).ToString(), out boardQuestData))
            {
                return null;
            }

            RandomWrapper random = context.User.RandomRestore(context.User.RandomWrapperState);

            Dictionary<string, int> itemCounts = new Dictionary<string, int>();
            int totalValue = 0;

            // boardQuestData.MelvatorPointWeight
            string melvatorPointId = SetRewardMelvatorPoint(context, boardQuestData.MelvatorPointWeight);

            float melvatorPointSum = 0f;
            // Example: items worth 0.3 points each need four draws (0.3, 0.6, 0.9, 1.2) before the
            // loop stops, so the orders total four jewels.
            while (melvatorPointSum < 1f)
            {
                int itemIndex = random.Next(0, items.Count);
                ItemData item = items[itemIndex];

                melvatorPointSum += GetMelvatorPointVal(melvatorPointId, item);

                totalValue += item.Cash;

                if (!itemCounts.ContainsKey(item.Id))
                {
                    itemCounts.Add(item.Id, 0);
                }
                itemCounts[item.Id]++;
            }

            List<BoardQuestOrderModel> orderItems = new List<BoardQuestOrderModel>();
            foreach (KeyValuePair<string, int> itemCount in itemCounts)
            {
                orderItems.Add(new BoardQuestOrderModel
                {
                    DataId = itemCount.Key,
                    Count = itemCount.Value
                });
            }

            // Example: with a range of 40 to 200, draws worth 250 give 200 and draws worth 30 give
            // 40.
            totalValue = Math.Min(totalValue, boardQuestData.MaxReward);
            totalValue = Math.Max(totalValue, boardQuestData.MinReward);

            int rewardGameMoney = 0;
            int rewardExp = 0;

            CalRewardGameMoneyExp(context, random, ref rewardGameMoney, ref rewardExp, totalValue);
            AddBonusGameMoney(context, orderItems, ref rewardGameMoney, totalValue);
            MultiplyRewardFactor(context, ref rewardGameMoney);

            BoardQuestModel boardQuest = new BoardQuestModel();
            boardQuest.Type = BoardQuestType.Jewel;
            boardQuest.NameKey1 = random.Next(1, 44);
            boardQuest.NameKey2 = random.Next(1, 10);
            boardQuest.DeletedAt = 0;
            boardQuest.RewardGameMoney = rewardGameMoney;
            boardQuest.RewardExp = rewardExp;
            boardQuest.RewardMelvatorPoint = new Dictionary<string, int>();
            boardQuest.RewardMelvatorPoint[melvatorPointId] = 1;
            boardQuest.Orders = orderItems;

            // Storing the advanced state means the next restore continues after these draws
            // instead of repeating them.
            context.User.RandomWrapperState = context.User.RandomSave(random);

            return boardQuest;
        }
        /// <summary>
        /// Adds a bonus from the IncreaseGameMoneyReward upgrade effect of each order's producing
        /// facility. Each order contributes Cash × count × bonus percent. The total is scaled by
        /// 0.01 and by the share of the reward that is game money, then truncated. Example: Cash 8,
        /// count 3 and a 10 percent bonus give 240, which becomes 2.4; multiplied by a money share
        /// of 77/129 it is 1.43, so 1 is added. Orders with an unknown item id, or whose facility
        /// is missing or has no upgrade info, add nothing.
        /// </summary>
        private static void AddBonusGameMoney(BaseSessionContext context, List<BoardQuestOrderModel> orders, ref int rewardGameMoney, int rewardTotal)
        {
            int facilityBonusSum = 0;
            for (int questOrderIndex = 0; questOrderIndex < orders.Count; ++questOrderIndex)
            {
                BoardQuestOrderModel order = orders[questOrderIndex];
                ItemData item;
                if (ConstData.Instance.Item.TryGetValue(order.DataId, out item) == false)
                {
                    continue;
                }

				// Jewel items are credited to the jewel factory's upgrade instead of their own
				// facility id.
				string facilityId = (item.Type == ItemType.Jewel) ? Define.JewelFactoryId : item.FacilityId;
                // check factory exists
                FacilityModel facility;
                if (context.User.IsFacilityExist(facilityId, out facility) == false ||
                    facility.UpgradeInfo == null)
                {
                    continue;
                }

                int bonusPercent = facility.UpgradeInfo.GetUpgradeEffect(FacilityUpgradeType.IncreaseGameMoneyReward);

                facilityBonusSum += item.Cash * order.Count * bonusPercent;
            }

            float questRatio = (float)rewardGameMoney / (float)rewardTotal;
            int bonusMoney = (int)((facilityBonusSum * 0.01f) * questRatio);

            // A positive bonus sum always yields at least 1, even when the scaling truncates it to
            // zero.
            if (facilityBonusSum > 0 && bonusMoney <= 0)
            {
                bonusMoney = 1;
            }

            rewardGameMoney += bonusMoney;
        }

        /// <summary>
        /// Maps the chosen reward point id to the matching per-item point field. Any other id reads
        /// MelvatorPoint.
        /// </summary>
        private static float GetMelvatorPointVal(string melvatorPointId, ItemData item)
        {
            switch (melvatorPointId)
            {
                case "10700000":
                    return item.MelvatorPoint;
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
        /// Picks one of the four point ids with the given weights, pairing ids and weights by
        /// position. If the weight list does not have exactly four entries, the first id is
        /// returned without a selection.
        /// </summary>
        private static string SetRewardMelvatorPoint(BaseSessionContext context, List<int> weight)
        {
            string melvatorPointId = "10700000";
            List<string> pickCashTypes = new List<string>
            {
                "10700000",
                "10700010",
                "10700020",
                "10700030"
            };

            if (pickCashTypes.Count == weight.Count)
            {
                var selector = new WeightedSelector<string>(context.User);
                for (int i = 0; i < weight.Count; ++i)
                {
                    selector.Add(pickCashTypes[i], weight[i]);
                }
                melvatorPointId = selector.Select();
            }

            return melvatorPointId;
        }

        /// <summary>
        /// Builds a normal quest from GetBoardQuestMaterials and the level-based reward split, then
        /// adds the facility bonus and the level multiplier to the money. It returns null when
        /// factoryList is null, when no candidate was chosen, or when money or experience ends up
        /// zero or below. Each of these returns saves the generator state first.
        /// </summary>
        private static BoardQuestModel CreateBoardQuestNormal(BaseSessionContext context, Dictionary<string, List<string>> factoryList, List<BoardQuestOrderModel> except)
        {
            BoardQuestModel result = null;

            int earngamemoney = 0;
            int earnexp = 0;

            List<BoardQuestOrderModel> itemInfos = null;
            int completerewardscore = -1;

            RandomWrapper random = context.User.RandomRestore(context.User.RandomWrapperState);

            if (factoryList == null)
            {
                // NotExistFactoryList
                WriteBoardQuestErrorLog(context, "FactoryList Is Null"
                                        , ObjValueToStringHelper.GetMemberInfo(factoryList, "FactoryList"));

                context.User.RandomWrapperState = context.User.RandomSave(random);

                return null;
            }
            if (itemInfos == null)
            {
                itemInfos = GetBoardQuestMaterials(context, random, except, ref completerewardscore, factoryList);

                // -1 is the value left in place when GetBoardQuestMaterials returns early with an
                // empty list.
                if (completerewardscore == -1)
                {
                    context.User.RandomWrapperState = context.User.RandomSave(random);

                    return null;
                }

                CalRewardGameMoneyExp(context, random, ref earngamemoney, ref earnexp, completerewardscore);
                AddBonusGameMoney(context, itemInfos, ref earngamemoney, completerewardscore);
                MultiplyRewardFactor(context, ref earngamemoney);
            }

            // A small score can truncate either share to zero. Such quests are logged and
            // discarded, so Create moves on to the all-random builder.
            if (earnexp <= 0 || earngamemoney <= 0)
            {
                WriteBoardQuestErrorLog(context, "earnexp earngamemoney Error"
                                        , ObjValueToStringHelper.GetMemberInfo(earnexp, "earnexp")
                                        , ObjValueToStringHelper.GetMemberInfo(earngamemoney, "earngamemoney")
                                        , ObjValueToStringHelper.GetMemberInfo(completerewardscore, "completerewardscore")
                                        , ObjValueToStringHelper.GetMemberInfo(itemInfos, "orderItems")
                                        , ObjValueToStringHelper.GetMemberInfo(factoryList, "FactoryList"));

                context.User.RandomWrapperState = context.User.RandomSave(random);

                return null;
            }

            result = new BoardQuestModel();
            result.NameKey1 = random.Next(1, 44);
            result.NameKey2 = random.Next(1, 10);
            result.Orders = itemInfos;
            result.DeletedAt = 0;
            result.RewardGameMoney = earngamemoney;
            result.RewardExp = earnexp;
            result.Type = BoardQuestType.Normal;

            context.User.RandomWrapperState = context.User.RandomSave(random);

            return result;
        }
        /// <summary>
        /// Fallback that ignores scores. It takes up to three distinct items unlocked at the user's
        /// level from the vegetable, food, Melvator, fruit and livestock types, and asks for one of
        /// each. Their summed Cash is the reward score. Distinctness comes from
        /// GetNotSelectedIndexInList removing each pick from itempooldata. An empty pool gives a
        /// quest with no orders and a score of zero.
        /// </summary>
        private static BoardQuestModel CreateBoardQuestAllRandom(BaseSessionContext context)
        {
            int checkMaxLevel = (int)context.User.Info.Level;//Max Level

            int rewardScore = 0;

            List<ItemData> itempooldata = ConstData.Instance.Item.FindAll(x =>
            {
                return checkMaxLevel >= x.UnlockLevel &&
                       (x.Type == ItemType.Vegetable || x.Type == ItemType.Food || x.Type == ItemType.Melvator || x.Type == ItemType.Fruit || x.Type == ItemType.LivestockProduct);
            });

            RandomWrapper random = context.User.RandomRestore(context.User.RandomWrapperState);

            List<BoardQuestOrderModel> orderItems = new List<BoardQuestOrderModel>();

            int itemkinds = DefaultNumOfItemKinds;

            // Caps the number of picks at the pool size, so each pick below finds an item.
            if (itempooldata.Count < itemkinds)
                itemkinds = itempooldata.Count;

            for (int i = 0; i < itemkinds; ++i)
            {
                ItemData questMaterialInfo = new ItemData();
                GetNotSelectedIndexInList(context, ref questMaterialInfo, itempooldata, random);

                orderItems.Add(new BoardQuestOrderModel
                {
                    DataId = questMaterialInfo.Id,
                    Count = 1
                });
                rewardScore += questMaterialInfo.Cash;
            }

            int earngamemoney = 0;
            int earnexp = 0;

            CalRewardGameMoneyExpAllRandom(context, random, ref earngamemoney, ref earnexp, rewardScore);
            AddBonusGameMoney(context, orderItems, ref earngamemoney, rewardScore);
            MultiplyRewardFactor(context, ref earngamemoney);

            BoardQuestModel result = new BoardQuestModel();
            result.NameKey1 = random.Next(1, 44);
            result.NameKey2 = random.Next(1, 10);
            result.Orders = orderItems;
            result.DeletedAt = 0;
            result.RewardGameMoney = earngamemoney;
            result.RewardExp = earnexp;
            result.Type = BoardQuestType.Normal;

            context.User.RandomWrapperState = context.User.RandomSave(random);

            return result;
        }
        /// <summary>
        /// Scales game money by the level row's RewardF and truncates the result. With no row for
        /// the level the value is left unchanged. Example: 78 × 1.5 gives 117.
        /// </summary>
        private static void MultiplyRewardFactor(BaseSessionContext context, ref int rewardGameMoney)
        {
            BoardQuestLevelRewardData levelRewardData;
            if (ConstData.Instance.BoardQuestRewardDatas.TryGetValue((int)context.User.Info.Level, out levelRewardData) == false)
                return;

            rewardGameMoney = (int)(rewardGameMoney * levelRewardData.RewardF);
        }
        /// <summary>
        /// Last resort that uses no random state. It takes the first three qualifying items in
        /// store order, one of each, with fixed rewards of 100 money and 100 experience. Fewer
        /// qualifying items give fewer orders.
        /// </summary>
        private static BoardQuestModel CreateBoardQuestConst()
        {
            BoardQuestModel result = new BoardQuestModel();

            var testCandidate = ConstData.Instance.Item.FindAll(x =>
            {
                return x.Type == ItemType.Vegetable || x.Type == ItemType.Food || x.Type == ItemType.Melvator || x.Type == ItemType.Fruit || x.Type == ItemType.LivestockProduct;
            });

            List<BoardQuestOrderModel> testItems = new List<BoardQuestOrderModel>();

            for (int i = 0; i < DefaultNumOfItemKinds; ++i)
            {
                if (i < testCandidate.Count)
                {
                    testItems.Add(new BoardQuestOrderModel
                    {
                        DataId = testCandidate[i].Id,
                        Count = 1
                    });
                }
            }

            result.NameKey1 = 1;
            result.NameKey2 = 1;
            result.Orders = testItems;
            result.DeletedAt = 0;
            result.RewardGameMoney = 100;
            result.RewardExp = 100;
            result.Type = BoardQuestType.Normal;

            return result;
        }

        /// <summary>
        /// Chooses the order list for a normal quest and reports its reward score through
        /// completerewardscore. It draws a target score, builds the item pool under it, and
        /// generates (int)(3 × poolSize^0.7) + 1 candidates. Example: a pool of 20 items gives 3 ×
        /// 8.14 = 24.4, so 25 candidates. The highest-graded candidate wins, and ties go to the
        /// earliest. Its items are removed from NewItems. An empty pool or no candidates returns an
        /// empty list and leaves the score unchanged.
        /// </summary>
        private static List<BoardQuestOrderModel> GetBoardQuestMaterials(BaseSessionContext context, RandomWrapper random, List<BoardQuestOrderModel> except, ref int completerewardscore, Dictionary<string, List<string>> FactoryList)
        {
            BoardQuestLevelRewardData boardquestLeveldata = GetBoardQuestLevelRewardData(context, (int)context.User.Info.Level);

            int scoreByLevel = GetScoreByLevel(random, boardquestLeveldata);

            Dictionary<string, int> CurBoardQuestMaterialList = SetCurBoardQuestMaterialList(context);
            List<BoardQuestOrderModel> result = new List<BoardQuestOrderModel>();

            int CheckMaxLevel = (int)context.User.Info.Level;//Max Level

            List<ItemData> itemPoolData = GetMaterialList(context, CheckMaxLevel, scoreByLevel, FactoryList);//itemPoolData && rewardTable => Check Null
            if (itemPoolData.Count <= 0)
            {
                return new List<BoardQuestOrderModel>();
            }

            List<List<BoardQuestOrderModel>> candidateMaterialLists =
                GetCandidateMaterialList(random
                                       , boardquestLeveldata
                                       , itemPoolData
                                       , scoreByLevel
                                       , (int)context.User.Info.Level
                                       , (int)(3 * Math.Pow(itemPoolData.Count, 0.7)) + 1
                                       , except);

            if (candidateMaterialLists.Count == 0)
            {
                return new List<BoardQuestOrderModel>();
            }
            const int LOCAL_INT_MIN = -int.MaxValue;
            int maxCandidate = LOCAL_INT_MIN;
            int maxCandidateIndex = 0;

            for (int i = 0; i < candidateMaterialLists.Count; ++i)
            {
                List<BoardQuestOrderModel> candidate = candidateMaterialLists[i];
                // Grading draws from the same generator, so each candidate's random bonus differs.
                int candidateScore = GradeCandidate(context, random, candidate, FactoryList, CurBoardQuestMaterialList);

                if (candidateScore > maxCandidate)
                {
                    maxCandidate = candidateScore;
                    maxCandidateIndex = i;
                }
            }

            result = candidateMaterialLists[maxCandidateIndex];

            int itemvalue = 0;

            foreach (BoardQuestOrderModel item in result)
            {
                itemvalue += item.ItemValue;

                if (context.User.BoardQuestAuxiliary.NewItems != null && context.User.BoardQuestAuxiliary.NewItems.Contains(item.DataId))
                {
                    context.User.BoardQuestAuxiliary.NewItems.Remove(item.DataId);
                }
            }

            // All orders of a candidate share one count, so the first order's count stands for the
            // list. Example: count 3 and item values summing to 8 give (int)(3 × 5.4 × 8) = 129.
            completerewardscore = GetCompleteRewardScore(result[0].Count, itemvalue);

            return result;
        }

        /// <summary>
        /// Scores a candidate from its orders plus one quest-wide check, using the weights from
        /// BoardQuestHelperInit. Per order it adds: the level gap times DiffLevelPenalty;
        /// EqualLevelBonus for items in NewItems; a vegetable shortage term; LackFactoryPenalty for
        /// livestock products whose facility entry is empty; PossessionBonus per owned unit;
        /// AbundantBonus when the user owns more than requested; DuplicatedRequestPenalty per unit
        /// already requested. Example with defaults: level 20 and unlock level 5 give 15 × -5 =
        /// -75.
        /// </summary>
        private static int GradeCandidate(BaseSessionContext context, RandomWrapper random, List<BoardQuestOrderModel> candidate, Dictionary<string, List<string>> FactoryList, Dictionary<string, int> CurBoardQuestMaterialList)
        {
            int sum = 0;

            foreach (BoardQuestOrderModel item in candidate)
            {
                int possessedCount = context.User.GetItemCount(item.DataId);

                // 유저 레벨 차이에 따른 페널티 부여
                sum += ((int)context.User.Info.Level - item.UnlockLevel) * DiffLevelPenalty;

                // 이미 신규 목록에 있는 아이템일 경우 너무 높은 레벨이라고 생각하고 보너스
                if (context.User.BoardQuestAuxiliary.NewItems != null && context.User.BoardQuestAuxiliary.NewItems.Contains(item.DataId))
                {
                    sum += EqualLevelBonus;
                }

                // 채소류 보유량을 검사하여 페널티 또는 보너스를 적용
                if (item.Type == ItemType.Vegetable)
                {
                    int freeCount = SettingData.GetSettingValueAsInteger("FreeCountByUnlockLevel", 6);

                    // penaltyFactor is never above zero, so with a positive freeCount every
                    // vegetable is penalised. Owning 2 of a requested 5 gives a factor of -3 and
                    // (6 + 3) × -20 = -180. Owning enough gives 6 × -20 = -120.
                    int penaltyFactor = Math.Min(possessedCount - item.Count, 0);

                    if (penaltyFactor < freeCount)
                    {
                        sum += (freeCount - penaltyFactor) * LackVegetablePenalty;
                    }
                }

                // 생산 시설 확인
                List<string> productionFactory;
                // Only livestock products whose facility id is a key of FactoryList are checked.
                // An id missing from the map gets no penalty.
                if (item.Type == ItemType.LivestockProduct && FactoryList.TryGetValue(item.FacilityId, out productionFactory))
                {
                    // 없으면 페널티
                    if (productionFactory == null ||
                        productionFactory.Count == 0)
                    {
                        sum += LackFactoryPenalty;
                    }
                }

                // 보유하고 있으면 보너스
                sum += possessedCount * PossessionBonus;

                // 보유량이 요청량보다 많을 경우 큰 보너스
                if (possessedCount > item.Count)
                {
                    sum += AbundantBonus;
                }

                // 다른 보드퀘스트가 이 아이템을 선택한 개수에 따라 페널티
                int countOfDuplicatedItem = 0;
                CurBoardQuestMaterialList.TryGetValue(item.DataId, out countOfDuplicatedItem);
                sum += countOfDuplicatedItem * DuplicatedRequestPenalty;
            }

            // 다른 보드퀘스트와 품목 목록이 동일할 경우 페널티
            List<string> curBoardqukestlist = context.User.BoardQuest.Keys.OrderBy(x => { return x; }).ToList();

            // Keys are visited in sorted order. The duplicate penalty is added at most once, at
            // the first current quest whose orders match.
            for (int i = 0; i < curBoardqukestlist.Count; ++i)
            {
                BoardQuestModel curQuest = context.User.BoardQuest[curBoardqukestlist[i]];
                if (curQuest == null)
                    continue;

                List<BoardQuestOrderModel> curOrders = curQuest.Orders;//Orders Check

                if (BoardQuestOrderModel.IsSameOrders(curOrders, candidate))
                {
                    sum += DuplicatedOrderPenalty;
                    break;
                }
            }

            // Adds a random amount bounded by RandomBonus, so the ranking of close candidates can
            // change from one draw to the next.
            sum += random.Next(RandomBonus);

            return sum;
        }

        /// <summary>
        /// Returns the reward row for the level, and logs when that row has no
        /// ItemCandidateProbability. A level of zero or below, a missing row or a null row is
        /// logged and replaced by a default row. The default has a reward range of 0 to 160 and
        /// five candidate probabilities of 100; its other fields keep their constructor values.
        /// </summary>
        private static BoardQuestLevelRewardData GetBoardQuestLevelRewardData(BaseSessionContext context, int level)
        {
            BoardQuestLevelRewardData result = null;

            bool isSuccess = false;

            if (level <= 0)
            {
            }
            else
            {
                string levelStr = level.ToString();
                if (!string.IsNullOrEmpty(levelStr))
                {
                    if (ConstData.Instance.BoardQuestRewardDatas.TryGetValue(levelStr, out result))
                    {
                        if (result != null)
                        {
                            if (result.ItemCandidateProbability is null)
                            {
                                WriteBoardQuestErrorLog(context, $"ItemCandidateProbability get fail: levelstr {levelStr}");
                            }

                            isSuccess = true;
                        }
                    }
                }
            }

            if (!isSuccess || result is null)
            {
                WriteBoardQuestErrorLog(context, "Level Reward Score Get Fail"
                                        , ObjValueToStringHelper.GetMemberInfo(level, "level"));
                result = new BoardQuestLevelRewardData();
                result.MaxReward = 160;
                result.MinReward = 0;
                result.ItemCandidateProbability = new List<int> { 100, 100, 100, 100, 100 };
            }

            return result;
        }

        /// <summary>
        /// Samples a real number in [min, max + 1) from a linear density by inverting its
        /// cumulative distribution. The density is weight at min and changes in a straight line to
        /// 1 at max + 1; b is its slope and c its total area. Solving (b/2)(x - min)² + weight(x -
        /// min) = d for a uniform d in [0, c) gives the root below. A weight below 1 favours high
        /// values and a weight above 1 favours low ones. Example: min 0, max 99 and weight 0.5 give
        /// b = 0.005 and c = 75, and d = 37.5 yields x ≈ 58.
        /// </summary>
        private static bool WeightedRandom(float weight, float min, float max, RandomWrapper random, out double result)
        {
            result = 0;

            float b = (1 - weight) / (max - min + 1);
            float c = 0.5f * (max - min + 1) * (weight + 1);

            double d = random.NextDouble() * c;

            float a1 = b;
            float b1 = 2 * weight - 2 * b * min;
            double c1 = b * min * min - 2 * weight * min - 2 * d;

            if (b1 * b1 - 4 * a1 * c1 < 0)
                return false;

            // A weight of exactly 1 makes a1 zero. The division then gives NaN, the range check
            // fails, and the caller falls back to a uniform draw.
            result = (-b1 + Math.Sqrt(b1 * b1 - 4 * a1 * c1)) / (2 * a1);

            // Roots above max, possible because the density runs up to max + 1, are refused as
            // well.
            if (!(result >= min && result <= max))
                return false;

            return true;
        }
        /// <summary>
        /// Draws the target score for a normal quest. When the BoardQuestScoreByLevelWeight setting
        /// exists, its value is parsed with the invariant culture and passed to WeightedRandom, and
        /// an accepted sample is floored. Otherwise, or when the sample is refused, the score is
        /// drawn uniformly from MinReward to MaxReward, with MaxReward + 1 passed to random.Next.
        /// </summary>
        private static int GetScoreByLevel(RandomWrapper random, BoardQuestLevelRewardData boardquestLevelData)
        {
            SettingData weightsetting;
            if (ConstData.Instance.Setting.TryGetValue("BoardQuestScoreByLevelWeight", out weightsetting))
            {
                float weight = 1f;
                float.TryParse(weightsetting.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out weight);

                int min = boardquestLevelData.MinReward;
                int max = boardquestLevelData.MaxReward;

                double length;

                if (WeightedRandom(weight, min, max, random, out length))
                    return (int)Math.Floor(length);
            }

            return random.Next(boardquestLevelData.MinReward, boardquestLevelData.MaxReward + 1);
        }

        /// <summary>
        /// Reads the level row's CntProbability as ascending cumulative thresholds. A draw from
        /// random.Next(0, 100) picks the first threshold it is below, and that index plus one is
        /// the number of kinds. This is capped at the smaller of the pool size and MaxCountOfKinds.
        /// Example: thresholds 40, 80, 100 and a draw of 55 give 2 kinds. A missing row or list, or
        /// a draw below no threshold, returns DefaultNumOfItemKinds without the cap.
        /// </summary>
        private static int GetNumOfItemKinds(RandomWrapper random, int maxcount, int userlevel)
        {
            int randomValue = random.Next(0, 100);
            const int maxkinds = MaxCountOfKinds;
            int definedmax = Math.Min(maxcount, maxkinds);

            BoardQuestLevelRewardData rewardTableLevelData = null;
            if (ConstData.Instance.BoardQuestRewardDatas.TryGetValue(userlevel, out rewardTableLevelData) == false)
                return DefaultNumOfItemKinds;

            if (rewardTableLevelData == null)
                return DefaultNumOfItemKinds;

            List<int> probability = rewardTableLevelData.CntProbability;

            if (probability == null)
                return DefaultNumOfItemKinds;

            for (int i = 0; i < probability.Count; ++i)
            {
                if (randomValue < probability[i])
                {
                    int difficultyFactor = i + 1;
                    if (difficultyFactor > definedmax)
                    {
                        difficultyFactor = definedmax;
                    }

                    return difficultyFactor;
                }
            }

            return DefaultNumOfItemKinds;
        }
        /// <summary>
        /// Gives the count of each item a candidate asks for: the target score divided by the
        /// exchange rate times the items' combined Cash, truncated. A result of zero is raised to
        /// MinGatherCount. Example: 30 / (5.4 × 8) = 0.69 becomes 1.
        /// </summary>
        private static int GetCompleteMaterialCount(int scoreByLevel, int gatherTotalScore)
        {
            int completeMaterialCount = (int)(scoreByLevel / (cashProductionExchangeRate * gatherTotalScore));

            if (completeMaterialCount == 0)
                completeMaterialCount = MinGatherCount;

            return completeMaterialCount;//Min 1 Count
        }
        /// <summary>
        /// Inverse of GetCompleteMaterialCount: the quest's actual reward score from the count and
        /// the summed item value. It can differ from the drawn target because the count was
        /// truncated or raised to the minimum.
        /// </summary>
        private static int GetCompleteRewardScore(int count, int gatherTotalScore)
        {
            int rewardscore = (int)(count * (cashProductionExchangeRate * gatherTotalScore));

            return rewardscore;
        }

        /// <summary>
        /// A jewel quest is due only when three conditions hold. The user must have the
        /// Define.MineId facility at a level above zero. NewlyCreatedCount must have reached
        /// jewelBoardQuestCheckCount. Fewer than maxJewelBoardQuest jewel quests may currently
        /// exist.
        /// </summary>
        private static bool IsTimeToMakeJewelQuest(BaseSessionContext context)
        {
            FacilityModel facility;
            if (context.User.IsFacilityExist(Define.MineId, out facility) == false ||
                facility.Level <= 0)
            {
                return false;
            }

            if (context.User.BoardQuestAuxiliary.NewlyCreatedCount < jewelBoardQuestCheckCount)
            {
                return false;
            }

            int existCount = 0;
            foreach (KeyValuePair<string, BoardQuestModel> quest in context.User.BoardQuest)
            {
                if (quest.Value != null &&
                    quest.Value.Type == BoardQuestType.Jewel)
                {
                    ++existCount;
                }
            }

            if (existCount >= maxJewelBoardQuest)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does not raise the counter once it reaches jewelBoardQuestCheckCount, the value
        /// IsTimeToMakeJewelQuest compares it with.
        /// </summary>
        private static void IncreaseNewlyCreatedCount(BaseSessionContext context)
        {
            if (context.User.BoardQuestAuxiliary.NewlyCreatedCount < jewelBoardQuestCheckCount)
            {
                ++context.User.BoardQuestAuxiliary.NewlyCreatedCount;
            }
        }
        #endregion

        #region 슬롯 개수에 따른 퀘스트 개수 반환
        /// <summary>
        /// Counts unlocked slots from the BoardQuestMaxUnlockList setting, read as comma-separated
        /// level thresholds with spaces removed. Starting from one slot, each threshold the level
        /// has reached adds a slot. The loop stops at the first threshold above the level, so the
        /// list is expected in ascending order. Example: "5, 10, 20" and level 12 give 3 slots.
        /// </summary>
        public static int GetSlotCount(int userLevel)
        {
            string maxlevel = SettingData.GetSettingValue("BoardQuestMaxUnlockList", null);
            string[] maxlevelnums = maxlevel.Replace(" ", string.Empty).Split(',');

            int slotCount = 1;

            foreach (string maxlevelnum in maxlevelnums)
            {
                int num = int.Parse(maxlevelnum);
                if (userLevel < num)
                    break;
                ++slotCount;
            }

            return slotCount;
        }
        #endregion

        #region 퀘스트 슬롯 추가
        /// <summary>
        /// Fills new quest slots after a level-up. Slots are keyed by their index as a string, so
        /// three existing quests and curSlotCount 5 give new quests under "3" and "4". It returns
        /// false without changes when the level equals prevLevel or no slots are missing, and true
        /// otherwise. A null result from Create removes the slots added in this call and stops
        /// adding. The second loop replaces any null quest under keys 0 to curSlotCount - 1 with a
        /// new one.
        /// </summary>
        public static bool AddSlot(BaseSessionContext context, int prevLevel, Dictionary<string, List<string>> facilityIdkeylist, int curSlotCount)
        {
            if (prevLevel == (int)context.User.Info.Level)
                return false;

            int prevSlotCount = context.User.BoardQuest.Count;
            if (curSlotCount - prevSlotCount <= 0)
                return false;

            //추가하고자 하는 슬롯 개수만큼 동작하게 됩니다.
            for (int i = prevSlotCount; i < curSlotCount; ++i)
            {
                var boardQuest = Create(context, facilityIdkeylist, null);
                if (boardQuest == null)
                {
                    // rollback
                    for (int j = prevSlotCount; j < i; ++j)
                    {
                        context.User.BoardQuest.Remove(j.ToString());
                    }

                    break;
                }

                context.User.BoardQuest.Add(i.ToString(), boardQuest);
            }

            for (int i = 0; i < curSlotCount; ++i)
            {
                BoardQuestModel quest = null;
                if (context.User.BoardQuest.TryGetValue(i.ToString(), out quest))
                {
                    if (quest == null)
                    {
                        context.User.BoardQuest.Remove(i.ToString());
                        context.User.BoardQuest[i.ToString()] = Create(context, facilityIdkeylist, null);
                    }
                }
            }

            return true;
        }
        #endregion

        #region Private Functions

        #region GetItemInfoFromObject & Random Selector By List
        /// <summary>
        /// Moves a random element out of the list into questmateralinfo, so repeated calls on the
        /// same list never pick an entry twice. It modifies the caller's list. A null or empty
        /// list, or a null generator, returns false and leaves the ref untouched.
        /// </summary>
        private static bool GetNotSelectedIndexInList<T>(BaseSessionContext context, ref T questmateralinfo, List<T> iteminfolist, RandomWrapper random)
        {
            if (iteminfolist == null || iteminfolist.Count <= 0 || random == null)
                return false;

            int randomSelect = random.Next(0, iteminfolist.Count);//Random 1
            questmateralinfo = iteminfolist[randomSelect];
            iteminfolist.RemoveAt(randomSelect);

            return true;
        }
        #endregion

        #region Log
        /// <summary>
        /// Formats a quest-level error line. errorType and resultLog form the message. The
        /// arguments carry the kind count, level, the first order's count, the score and each
        /// order's item id. Nothing is logged when the context or any of the text fields is
        /// missing.
        /// </summary>
        private static void WriteBoardQuestErrorLogWithQuestInfo(BaseSessionContext context, GetOrdersResult errorType, string resultLog,
                                         int countOfKinds, string userId, string userLevel, string score, List<BoardQuestOrderModel> orderItems)
        {
            if (context == null || string.IsNullOrEmpty(resultLog) ||
                string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(userLevel) ||
                string.IsNullOrEmpty(score))
                return;

            string orderItemsStr = "empty";
            int gameRewardCount = 0;

            if (orderItems != null && orderItems.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < orderItems.Count; ++i)
                {
                    sb.Append($" {i}Index: ItemId:{orderItems[i].DataId} ,");
                }
                orderItemsStr = sb.ToString();
                gameRewardCount = orderItems[0].Count;
            }

            WriteBoardQuestErrorLog(context, $"{errorType}.{resultLog}"
                , $"K:{countOfKinds} Lv:{userLevel} GC:{gameRewardCount} S:{score} L:{orderItemsStr}");

        }
        /// <summary>
        /// Writes a warning tagged BoardQuestHelperLogic that includes the user id. Extra arguments
        /// are joined with no separator into one Args field. context must carry a User, because its
        /// id is read on both branches.
        /// </summary>
        private static void WriteBoardQuestErrorLog(BaseSessionContext context, string log, params string[] args)
        {
            if (args != null && 0 < args.Length)
            {
                string message = string.Join(string.Empty, args);
                Logger.Instance.LogWarningFormat("BoardQuestHelperLogic", "BoardQuestHelperLogic {0} userId: {1} Args: {2}", log, context.User.UserId, message);
            }
            else
            {
                Logger.Instance.LogWarningFormat("BoardQuestHelperLogic", "BoardQuestHelperLogic {0} userId: {1}", log, context.User.UserId);
            }
        }
        #endregion

        #endregion
    }
}
