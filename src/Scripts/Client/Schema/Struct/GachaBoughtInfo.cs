/*
 * Tracks gacha collection progress: deco ids gathered per rarity, a list of flags, a type count
 * and a peak count. Init allocates the two containers once. Clear resets the counters and empties
 * the contents while keeping the containers for reuse.
 */
using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Struct
{
    public class GachaBoughtInfo {

        public const int GachaDecoSlotCount = 10;

        public GachaBoughtInfo()
        {

        }

        public int GatherDecoTypeCount { get; set; }
        public Dictionary<RarityType, List<string>> GatherDecoIds { get; set; }
        public List<bool> CheckAllGetRarityTypes { get; set; }

        public int CurPeakCount { get; set; }

        /// <summary>
        /// Allocation happens only when both CheckAllGetRarityTypes and GatherDecoIds are null; if
        /// either is already set, nothing changes. The flag list gets three false entries, and the
        /// dictionary starts empty.
        /// </summary>
        public void Init()
        {
            if (CheckAllGetRarityTypes == null && GatherDecoIds == null)
            {
                CurPeakCount = 0;
                GatherDecoTypeCount = 0;
                GatherDecoIds = new Dictionary<RarityType, List<string>>();
                CheckAllGetRarityTypes = new List<bool>();
                for( int i = 0 ; i < 3; i++ )
                {
                    CheckAllGetRarityTypes.Add( false );
                }   
            }
        }
        /// <summary>
        /// Both counters are set to zero, each existing flag is set to false, and each id list is
        /// emptied without removing its dictionary key. A null container is skipped.
        /// </summary>
        public void Clear()
        {
            CurPeakCount = 0;
            GatherDecoTypeCount = 0;

            if (CheckAllGetRarityTypes != null)
            {
                for (int i = 0; i < CheckAllGetRarityTypes.Count; ++i)
                {
                    CheckAllGetRarityTypes[i] = false;
                }
            }

            if (GatherDecoIds != null)
            {
                foreach (var item in GatherDecoIds)
                {
                    item.Value.Clear();
                }
            }
        }
    }
}
