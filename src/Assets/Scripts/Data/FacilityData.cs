/*
 * Describes one facility kind: its type, rank, decoration and catalog grouping, track, move and
 * rotate levels, build time, footprint size and height, and free-form parameter lists.
 */
using System;
using Melvator.Types;
using System.Collections.Generic;

namespace Melvator.Data
{
    public class FacilityData
    {
        public FacilityData()
        {
        }

        public string Id { get; set; }
        public FacilityType Type { get; set; }
        public Deco_Rank Rank { get; set; }
        public DecoType DecoType { get; set; }
        public int DecoWarehouseType { get; set; }
        public int CatalogType { get; set; }
        public FactoryTrackType Track { get; set; }
        public int MoveLevel { get; set; }
        public int RotateLevel { get; set; }
        public int BuildTime { get; set; }
        public int ColSize { get; set; }
        public int RowSize { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// IntParams and StrParams are untyped lists whose meaning per index is not fixed here;
        /// they start null, since the constructor sets nothing.
        /// </summary>
        public List<int> IntParams { get; set; }
        public List<string> StrParams { get; set; }

        /// <summary>
        /// EnablePresent and IsEnable are int, not bool; nothing here limits them to zero or one.
        /// </summary>
        public int EnablePresent { get; set; }
        public ItemGiftType GiftType { get; set; }
        public int IsEnable { get; set; }
        public int HappySecondTouchLimitCnt { get; set; }

        public int GreenPoint { get; set; }
    }
}
