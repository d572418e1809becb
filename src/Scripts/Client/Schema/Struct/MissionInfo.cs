/*
 * Describes a mission by its MissionType, a parameter id and a count. The three-argument
 * constructor fills all three, while the parameterless one leaves ParamId null and Count at 0.
 */
using System;
using Melvator.Data;
using Melvator.Log;
using Melvator.Types;

namespace Melvator.Struct
{
    public class MissionInfo
    {
        public MissionInfo ()
        {

        }

        public MissionInfo (MissionType type, string paramId, int count)
        {
            Type = type;
            ParamId = paramId;
            Count = count;
        }

        public MissionType Type
        {
            get;
            set;
        }

        public string ParamId
        {
            get;
            set;
        }

        public int Count
        {
            get;
            set;
        }

    }
}
