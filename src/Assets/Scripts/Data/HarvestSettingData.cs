/*
 * Settings for one harvest event: an unlock level, a group maximum, teaser, start, end and
 * result-end date strings, three facility ids, float EP base values and a reward rate, plus a
 * story id and an NPC name.
 */
using Melvator.Util;

namespace Melvator.Data
{
    public class HarvestSettingData
    {
        public HarvestSettingData()
        {
        }

        public string Id { get; set; }
        public int UnlockLevel { get; set; }
        public int GroupMax { get; set; }
        public string TeaserStartDate { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string ResultEndDate { get; set; }
        public string FacilityId1 { get; set; }
        public string FacilityId2 { get; set; }
        public string FacilityId3 { get; set; }
        public float EPBaseA { get; set; }
        public float EPBaseN { get; set; }
        public float EPBaseB { get; set; }
        public float RewardRate { get; set; }
        public string StoryId { get; set; }
        public string NpcName { get; set; }


        /// <summary>
        /// Maps 0 to FacilityId1 and 1 to FacilityId2, and any other index, including negatives, to
        /// FacilityId3; for example, FacilityId(2) and FacilityId(-1) both return FacilityId3.
        /// </summary>
        public string FacilityId(int idx)
        {
            if (idx == 0) return FacilityId1;
            if (idx == 1) return FacilityId2;
            return FacilityId3;
        }
    }
}
