/*
 * Starting values for a user of a given NewUserType: level, game money, cash and initial items.
 */
using System.Collections.Generic;
using Melvator.Util;

namespace Melvator.Data
{
    public class UserInitData
    {
        public UserInitData()
        {
        }

        public int NewUserType { get; set; }

        public int Level { get; set; }

        public int GameMoney { get; set; }

        public int Cash { get; set; }

        public List<CountData> Items { get; set; }
    }
}
