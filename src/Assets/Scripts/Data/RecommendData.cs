/*
 * One recommended offer: a RecommendType, a level, a product id and a duration, the values
 * OriginalPrice, Discount and Cash, GameMoney, and a list of items with counts.
 */
using System;
using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Data
{
    public class RecommendData
    {
        public RecommendData()
        {
        }

        public string Id { get; set; }
        public RecommendType Type { get; set; }
        public int Level { get; set; }
        public string ProductId { get; set; }
        public int DurationTime { get; set; }
        public int OriginalPrice { get; set; }
        public int Discount { get; set; }
        public int Cash { get; set; }
        public int GameMoney { get; set; }
        public List<CountData> Items { get; set; }
    }
}
