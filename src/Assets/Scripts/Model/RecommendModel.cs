/*
 * Saved state of a recommended-product offer: its id, type, start time and a map from purchased
 * item key to a long value. The obsolete properties carry JsonIgnore, so Newtonsoft neither reads
 * nor writes them.
 */
using Newtonsoft.Json;
using Melvator.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Melvator.Extension;
using UnityEngine;

namespace Melvator.Model
{
    public class RecommendModel
    {
        public RecommendModel()
        {
            // An empty string does not equal DefaultValue(null), so a fresh model still writes Id
            // as "" in its JSON.
            Id = string.Empty;
            Type = RecommendType.None;
            StartedAt = 0;
            // A new instance has an empty dictionary, which is not null, so PurchasedItem is
            // written. After JSON that omits it, the value stays as this constructor left it.
            PurchasedItem = new Dictionary<string, long>();
        }

        //추천 상품 구매 정보
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Id { get; set; }

        public RecommendType Type { get; set; }

        // 획득 시점 (구매 안했을 때는 획득 시점, 구매했을 때는 구매 시점)
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public long StartedAt { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, long> PurchasedItem { get; set; }

        #region [Obsoleted]
        [Obsolete("FinishAt -> Removed")]
        [JsonIgnore]
        public long FinishAt { get; set; }

        [Obsolete("LastRecommendLoginCount -> Removed")]
        [JsonIgnore]
        public int LastRecommendLoginCount { get; set; }

        [Obsolete("SubscriptionId -> Removed")]
        [JsonIgnore]
        public string SubscriptionId { get; set; }

        [Obsolete("SubscriptionStartDay -> Removed")]
        [JsonIgnore]
        public int SubscriptionStartDay { get; set; }

        [Obsolete("PurchasedProduct -> Removed")]
        [JsonIgnore]
        public Dictionary<RecommendType, int> PurchasedProduct { get; set; }
        #endregion
    }
}
