/*
 * A farm area is a list of grid positions; AreaPositionData compares by value, so equal positions
 * match as hash keys.
 */
using System.Collections.Generic;

using Melvator.Types;

namespace Melvator.Data
{
    public class FarmAreaData
    {
        public FarmAreaData()
        {
        }

        public List<AreaPositionData> Positions { get; set; }
    }

    public class AreaPositionData
    {
        public AreaPositionData()
        {
        }

        public int Col { get; set; }
        public int Row { get; set; }

        public override bool Equals(object obj)
        {
            var position = obj as AreaPositionData;
            return position != null && this.Col == position.Col && this.Row == position.Row;
        }

        public override int GetHashCode()
        {
            // Packs Col and Row as Col*10000+Row; for example, (3,7) gives 30007, and equal
            // positions hash the same, as Equals requires.
            return this.Col * 10000 + this.Row;
        }
    }
}
