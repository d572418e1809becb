/*
 * Defines items and the lookups around them. CountData is the id-and-count pair reused for
 * material and reward lists in many data types. ItemData describes one item, with its production
 * recipe, prices and point values. ItemMappingData maps item ids to mapped ids and offers a
 * reverse lookup over ConstData.Instance.ItemMapping.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvator.Types;

namespace Melvator.Data
{
    public class CountData
    {
        public CountData()
        {
        }

        public string DataId { get; set; }

        public int Count { get; set; }
    }

    public class ItemData
    {
        public ItemData()
		{
        }

        public string Id { get; set; }
        public ItemType Type { get; set; }
        public int Rank { get; set; }
        public string FacilityId { get; set; }
        public int FacilityLevel { get; set; }
        public int UnlockLevel { get; set; }
        public int ProductionLevel { get; set; }

        public List<CountData> Materials { get; set; }

        public int ProductionTime { get; set; }
        public int ProductionExp { get; set; }


        public int InstantCash { get; set; }
        public int Cash { get; set; }
        public int TimeCash { get; set; }

        /// <summary>
        /// Populate with DefaultValue(0) makes Json.NET set each MelvatorPoint field to 0 when the
        /// property is missing, which is also the default of a float.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public float MelvatorPoint { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public float MelvatorPoint2 { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public float MelvatorPoint3 { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public float MelvatorPoint4 { get; set; }

        /// <summary>
        /// GameMoneyMin, GameMoneyMax and GameMoneyDefault are separate fields; nothing here keeps
        /// the default inside the range.
        /// </summary>
        public int GameMoneyMin { get; set; }

        public int GameMoneyMax { get; set; }

        public int GameMoneyDefault { get; set; }

        public int MelvatorEnergy { get; set; }

        public int MelvatorExp { get; set; }
        public int MelvatorFeedWeight { get; set; }
        public int EnablePresent { get; set; }
        public ItemGiftType GiftType { get; set; }
        public int IsEnable { get; set; }
        public int Worth { get; set; }
        public int NpcMin { get; set; }
        public int NpcMax { get; set; }
    }

    public class ItemMappingData
    {
        public ItemMappingData()
        {
        }

        public string Id { get; set; }
        public string IdMapped { get; set; }

        /// <summary>
        /// Scans ConstData.Instance.ItemMapping in enumeration order and returns the key of the
        /// first entry whose IdMapped equals id, or string.Empty if none does. If id is null, every
        /// Equals call returns false, so the result is string.Empty. The cost grows with the size
        /// of the table.
        /// </summary>
        public static string FindByMappedId(string id)
        {
            foreach (var item in ConstData.Instance.ItemMapping) {
                if (item.Value.IdMapped.Equals(id)) {
                    return item.Key;
                }
            }

            return string.Empty;
        }
    }
}
