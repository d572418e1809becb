/*
 * One level of a QltonsData entry for a data id: exp and energy values, a SkillType with a float
 * Power list, a time, the energy spent, the exp earned, and a Materials list of id-and-count
 * pairs.
 */
using System;
using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Data
{
    public class QltonsData
    {
        public QltonsData()
        {
        }

        public string Id { get; set; }
        public string DataId { get; set; }
        public int Level { get; set; }
        public int Exp { get; set; }
        public int Energy { get; set; }
        public SkillType Type { get; set; }
        public List<float> Power { get; set; }
        public int Time { get; set; }
        public int SpendEnergy { get; set; }
        public int EarnExp { get; set; }
        public List<CountData> Materials { get; set; }
    }
}
