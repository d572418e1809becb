/*
 * Bundles a reward as amounts of game money, cash and experience, plus a string-keyed dictionary
 * of point values that stays null until assigned.
 */
using System.Collections.Generic;
using Melvator.Schema;

namespace Melvator.Struct
{
    public class RewardInfo
    {
        public RewardInfo()
        {
        }

        public int GameMoney { get; set; }
        public int Cash { get; set; }
        public int Exp { get; set; }

        public Dictionary<string, int> MelvatorPoint { get; set; }
    }
}
