/*
 * Extra state for a board quest: a reward, a new-item flag, a level, a remaining count, new item
 * ids and a created count. NewItemLevelFrom, RemainCountToShowNewItem and NewlyCreatedCount start
 * at their DefaultValue values. NewItems starts as an empty list, although its DefaultValue is
 * null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Melvator.Struct
{
    public class BoardQuestAuxiliaryInfo
    {
        public BoardQuestAuxiliaryInfo()
        {
            Reward = null;
            HasNewItem = false;
            NewItemLevelFrom = int.MaxValue;
            RemainCountToShowNewItem = -1;
            NewItems = new List<string>();
            NewlyCreatedCount = 0;
        }

        public RewardInfo Reward { get; set; }
        public bool HasNewItem { get; set; }

        [DefaultValue(int.MaxValue)]
        public int NewItemLevelFrom { get; set; }

        [DefaultValue(-1)]
        public int RemainCountToShowNewItem { get; set; }

        [DefaultValue(0)]
        public int NewlyCreatedCount { get; set; }

        [DefaultValue((string)null)]
        public List<string> NewItems { get; set; }
    }
}
