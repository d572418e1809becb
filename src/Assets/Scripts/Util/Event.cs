using System.Collections.Generic;
using UnityEngine;
using Melvator.Context;
using Melvator.Data;
using Melvator.GameAction.Event;
using Melvator.Response;
using Melvator.Struct;

namespace Melvator.Util
{
    /// <summary>
    /// Rules of the harvest festival shared by its screens and its submit: the boost decorations of an event
    /// and the event points (EP) that submitted items earn.
    /// </summary>
    public static class Event
    {
        /// <summary>
        /// The decoration (facility data id) raises the EP of the event.
        /// </summary>
        public static bool IsBoostDeco(string decoId, int eventNumber)
        {
            if (string.IsNullOrEmpty(decoId))
            {
                return false;
            }

            foreach (HarvestBoostDecoData data in EventConstData.Instance.HarvestBoostDeco.Values)
            {
                if (data.EventId != eventNumber)
                {
                    continue;
                }

                if (data.DecoId == decoId || IsGachaDeco(data.GachaId, decoId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The harvest festival is running and the decoration is one of its boost decorations.
        /// </summary>
        public static bool IsEventDeco(EventInfo harvestInfo, string decoId)
        {
            if (harvestInfo == null || harvestInfo.State != EventState.Main)
            {
                return false;
            }

            return IsBoostDeco(decoId, harvestInfo.Number);
        }

        /// <summary>
        /// The EP of the selected items, item by item. The basic EP of an item is EPBaseA * Worth ^ EPBaseN + EPBaseB
        /// (HarvestSettingData of the event) times its count; the submit bonus is the rate of the highest
        /// HarvestCountBonusData reached by the total count, the deco bonus the best rate of the event's boost
        /// decorations placed on the user's farm; both are percentages (100 = no bonus) of the basic EP.
        /// </summary>
        public static List<EPInfo> GetEP(BaseSessionContext context, List<DataInfo> items, int eventNumber, out BonusInfo submitInfo, out BonusInfo boostDecoInfo)
        {
            List<EPInfo> result = new List<EPInfo>();
            submitInfo = new BonusInfo();
            boostDecoInfo = new BonusInfo();

            HarvestSettingData setting;
            if (items == null || !EventConstData.Instance.HarvestSetting.TryGetValue(eventNumber.ToString(), out setting))
            {
                return result;
            }

            int totalCount = 0;
            foreach (DataInfo item in items)
            {
                if (item.Count > 0)
                {
                    totalCount += item.Count;
                }
            }

            submitInfo.Count = totalCount;
            submitInfo.EPRate = GetCountBonusRate(totalCount);
            FindBoostDeco(context, eventNumber, boostDecoInfo);

            foreach (DataInfo item in items)
            {
                ItemData itemData;
                if (item.Count <= 0 || !ConstData.Instance.Item.TryGetValue(item.DataId, out itemData))
                {
                    continue;
                }

                EPInfo info = new EPInfo();
                info.DataId = item.DataId;
                info.Count = item.Count;
                int epPerItem = (int)System.Math.Round(setting.EPBaseA * System.Math.Pow(itemData.Worth, setting.EPBaseN) + setting.EPBaseB);
                info.EPBasic = Mathf.Max(epPerItem, 0) * item.Count;
                info.EPSubmit = GetBonus(info.EPBasic, submitInfo.EPRate);
                info.EPBoostDeco = GetBonus(info.EPBasic, boostDecoInfo.EPRate);

                submitInfo.EPBonus += info.EPSubmit;
                boostDecoInfo.EPBonus += info.EPBoostDeco;
                result.Add(info);
            }

            return result;
        }

        private static int GetBonus(int ep, int rate)
        {
            if (rate <= 100)
            {
                return 0;
            }

            return ep * (rate - 100) / 100;
        }

        private static int GetCountBonusRate(int totalCount)
        {
            int bestCount = -1;
            int rate = 100;
            foreach (HarvestCountBonusData data in EventConstData.Instance.HarvestCountBonus.Values)
            {
                if (data.Count <= totalCount && data.Count > bestCount)
                {
                    bestCount = data.Count;
                    rate = data.EPRate;
                }
            }

            return rate;
        }

        // The boost decoration (or gacha set) of the event with the highest rate the user's farm reaches.
        private static void FindBoostDeco(BaseSessionContext context, int eventNumber, BonusInfo info)
        {
            info.EPRate = 100;
            if (context == null || context.User == null)
            {
                return;
            }

            foreach (HarvestBoostDecoData data in EventConstData.Instance.HarvestBoostDeco.Values)
            {
                if (data.EventId != eventNumber || data.Count == null || data.EPRate == null)
                {
                    continue;
                }

                int owned = CountPlacedDeco(context, data);
                for (int i = 0; i < data.Count.Count && i < data.EPRate.Count; ++i)
                {
                    if (owned >= data.Count[i] && data.EPRate[i] > info.EPRate)
                    {
                        info.DecoId = data.DecoId;
                        info.GachaId = data.GachaId;
                        info.Count = owned;
                        info.EPRate = data.EPRate[i];
                    }
                }
            }
        }

        // How many of the row's decoration (or, for a gacha set, of the set's different decorations) are on the farm.
        private static int CountPlacedDeco(BaseSessionContext context, HarvestBoostDecoData data)
        {
            HashSet<string> kinds = new HashSet<string>();
            int count = 0;
            foreach (var pair in context.User.Facility)
            {
                if (pair.Value.IsStored)
                {
                    continue;
                }

                string dataId = pair.Value.DataId;
                if (data.GachaId > 0)
                {
                    if (IsGachaDeco(data.GachaId, dataId) && kinds.Add(dataId))
                    {
                        ++count;
                    }
                }
                else if (dataId == data.DecoId)
                {
                    ++count;
                }
            }

            return count;
        }

        private static bool IsGachaDeco(int gachaId, string decoId)
        {
            if (gachaId <= 0)
            {
                return false;
            }

            string id = gachaId.ToString();
            foreach (GachaItemData item in ConstData.Instance.GachaItem.Values)
            {
                if (item.GachaId == id && item.DataId == decoId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
