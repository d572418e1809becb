/*
 * Mission data rows. Each mission has an id, a MissionType, a parameter id and a list of levels,
 * and each level holds a count, money, exp, cash, deco and code values and a scale. ConstData
 * loads these rows and indexes them by Type.
 */
using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Data {

    /// <summary>
    /// 通常のミッション
    /// </summary>
    public class AchievementData {
        public string Id { get; set; }
        public MissionType Type { get; set; }
        public string ParamId { get; set; }
        public List<AchievementLevelData> Levels { get; set; }
    }

    public class AchievementLevelData {
        public int Count { get; set; }
        public int GameMoney { get; set; }
        public int Exp { get; set; }
        public int Cash { get; set; }
        public string Deco { get; set; }
        public string Code { get; set; }
        public float Scale { get; set; }
    }
}
