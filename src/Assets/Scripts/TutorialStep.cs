namespace Melvator
{
    /// <summary>
    /// A step of the tutorial: the key of the user's TutorialStep (step -> 1 once done) and, by its name, the method of
    /// TutorialAction that the step runs when it is sent. Steps 1 to 15 are the main tutorial of a new player (they may
    /// be done again and skipped together; 15, the player naming the farm, ends it); the steps above 15 introduce a
    /// feature once each. End is no step: the tutorial runs none (TutorialAction refuses it).
    /// </summary>
    public enum TutorialStep
    {
        FeedingChickens = 1,
        BuildingFeedMill = 2,
        ProduceChickenFeed = 3,
        AddingFields = 4,
        BuildingOven = 5,
        InputName = 15,

        HappySeconds = 100,
        RoadsideShopPrepare = 110,
        RoadsideShop = 120,
        RoadsideShopAds = 130,
        Adv = 140,
        NpcQuest = 150,
        FruitTree = 160,
        MelvatorFeed = 170,
        Gacha = 180,
        Follow = 190,
        DestroyObstacle = 200,
        BuildingMove = 210,

        End = 10010,
    }
}
