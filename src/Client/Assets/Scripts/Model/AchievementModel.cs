/*
 * Holds an achievement's per-step collected flags plus level and count, which Json.NET omits when
 * 0 and fills with 0 when missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Melvator.Model {
    public class AchievementModel {
        public List<bool> Collected { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int Level { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int Count { get; set; }

        public AchievementModel() {
            this.Collected = new List<bool>();
        }

        /// <summary>
        /// Marks only the first uncollected step, so [true, false, false] becomes [true, true,
        /// false]; an empty or fully collected list is left as is.
        /// </summary>
        public void Collect() {
            for (int i = 0, count = Collected.Count; i < count; i++) {
                if (Collected[i] == false) {
                    this.Collected[i] = true;
                    break;
                }
            }
        }
    }
}
