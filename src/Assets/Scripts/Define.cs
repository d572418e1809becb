namespace Melvator
{
    /// <summary>
    /// Fixed ids of the master data, sizes and limits the game's code names.
    /// </summary>
    public static class Define
    {
        /// <summary>
        /// The game server, set from the server info (see Title.SystemOptionUpdateCoroutine).
        /// </summary>
        public static string GameServerURL = string.Empty;

        public const string Success = "Success";

        // farm
        public const int FarmColSize = 40;
        public const int FarmRowSize = 40;
        public const int GameUILayer = 5;
        public const int FactoryMaxSlotCount = 9;
        public const int BoardListCount = 20;
        public const int DefaultAdvertiseCount = 10;
        public const int HappySecondsMax = 3600;
        public const int NetworkToleranceSeconds = 5;
        public const int PreventTimeCrackLimit = 300;

        // facilities
        public const string FieldId = "10001";
        public const string FeedFactoryId = "20001";
        public const string OvenId = "20002";
        public const string GrillId = "20003";
        public const string JuicerId = "20004";
        public const string SugarFactoryId = "20005";
        public const string FishFeedMillId = "20006";
        public const string JewelFactoryId = "20007";
        public const string ChickenCageId = "40001";
        public const string CowCageId = "40002";
        public const string PigCageId = "40003";
        public const string BeeCageId = "40004";
        public const string FishFarmId = "40005";
        public const string ChickenId = "41001";
        public const string CowId = "41002";
        public const string BeeId = "41004";
        public const string StorageId = "50001";
        public const string SpecialStorageId = "50002";
        public const string MelvatorHouseId = "50003";
        public const string HouseId = "50004";
        public const string MelvatorFactoryId = "50005";
        public const string MarketId = "50006";
        public const string MineId = "50007";
        public const string LaboratoryId = "50008";
        public const string GachaId = "50009";
        public const string TreasureId = "50010";
        public const string TrophyId = "50011";
        public const string ObstaclePrefix = "6";
        public const string ObstacleBushId = "60001";
        public const string ObstacleTreeId = "60002";
        public const string ObstacleMarshId = "60003";

        // items
        public const string TreeHelpRequestId = "20900000";

        // push notifications
        public const string PushProductionId = "push_production";
        public const string PushFacilityId = "push_facility";
        public const string PushMidnightId = "push_midnight";
        public const string PushAdvStartId = "push_adv_start";
        public const string PushAdvEndId = "push_adv_end";
        public const string PushEventStartId = "push_event_start";
        public const string PushEventEndId = "push_event_end";
        public const string PushEtcEmotionId = "push_etc_emotion";
        public const string PushEtcTreasureBoxId = "push_etc_treasurebox";
        public const string LocalPushBrokerClass = "com.ixtelin.gqlton.LocalPushBroker";
        public const string RemotePushBrokerClass = "com.ixtelin.gqlton.RemotePushBroker";
    }
}
