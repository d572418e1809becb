/*
 * Lifetime totals for a user (cash purchased, game money, crops, qltons, foods, happy seconds,
 * treasure boxes, invitations) plus two string-to-int maps for MainStory and SubStory. Every
 * counter is left out of the JSON while it is 0, and each map is left out while it is null. The
 * constructor creates neither map, so MainStory and SubStory stay null until they are assigned or
 * read from JSON. Code that reads them must check for null first.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace Melvator.Model
{
    public class UserStatusModel
    {
        public UserStatusModel()
        {
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int TotalCashPurchased { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int TotalGameMoney { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int TotalCrops { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int TotalQltons { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int TotalFoods { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int TotalEarnedHappySecond { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int TotalTreasureBox { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int TotalInvitation { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, int> MainStory { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, int> SubStory { get; set; }
    }
}
