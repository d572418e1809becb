/*
 * Event payload for a facility upgrade. It pairs the data id with the upgrade info from before the
 * attempt and whether the attempt succeeded.
 */
using UnityEngine;
using System;
using Struct = Melvator.Struct;

namespace Melvator
{
    namespace GameEvent
    {
        public class FacilityUpgradeEventArgs : EventArgs
        {
            public FacilityUpgradeEventArgs(string dataId, Struct.FacilityUpgradeInfo upgradeBefore, bool success)
            {
                DataId = dataId;
                UpgradeBefore = upgradeBefore;
                Success = success;
            }

            public string DataId { get; set; }
            public Struct.FacilityUpgradeInfo UpgradeBefore { get; set; }
            public bool Success { get; set; }
        }
    }
}
