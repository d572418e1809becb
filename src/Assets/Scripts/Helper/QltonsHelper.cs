/*
 * Picks one random feed item for a user, weighted by MelvatorFeedWeight, and returns it as a
 * single-count Item DataInfo.
 */
using Melvator.Data;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using System.Linq;

namespace Melvator.Helper
{
    public static class QltonsHelper
    {
        public static DataInfo CreateItem(UserSchema user, string prevItemId)
        {
            ItemData preItemData = null;
            if (!string.IsNullOrEmpty(prevItemId))
            {
                // An unknown prevItemId returns null instead of a pick.
                if (!ConstData.Instance.Item.TryGetValue(prevItemId, out preItemData))
                {
                    return null;
                }
            }

            var weightedSelector = new WeightedSelector<string>(user);
            foreach (var value in ConstData.Instance.Item)
            {
                var itemData = value.Value;
                // Skips items with no weight, items locked above the user's level, and any item
                // that shares a facility with the previous item, so consecutive picks come from
                // different facilities.
                if (itemData == null || itemData.MelvatorFeedWeight <= 0 ||
                    itemData.UnlockLevel > user.Info.Level ||
                    (preItemData != null && itemData.FacilityId == preItemData.FacilityId))
                {
                    continue;
                }

                weightedSelector.Add(itemData.Id, itemData.MelvatorFeedWeight);
            }
            // If no item qualifies, Select finds no entry and returns default, so DataId is null.
            var selected = weightedSelector.Select();

            return new DataInfo { ObjectType = ObjectType.Item, DataId = selected, Count = 1 };
        }
    }
}
