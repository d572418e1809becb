// The host's part: the game's scene ("Farm") as Unity would open it: the farm with its objects, the shared objects,
// the UI root, the network, the camera, the sound, and the title with its popups.
using UnityEngine;
using Melvator.Farm;
using Melvator.Farm.Gacha;
using Melvator.Network;
using Melvator.Sound;
using Melvator.UI;
using Melvator.UI.small;
using Melvator.Types;
using Melvator.UnityUtils;
using Melvator.Util;

public static class Scene
{
    /// <summary>
    /// Creates the scene's objects; the title starts at the next frame.
    /// </summary>
    public static Title Build()
    {
        var farmObj = new GameObject("Farm");
        farmObj.SetActive(false);
        var farm = farmObj.AddComponent<Farm>();
        farm.Grid.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        farm.EventBoard = Child<UIEventBoard>(farm, "EventBoard", true);
        farm.EventBoard.gameObject.AddComponent<Animator>(); // the board raises its event sign (its "event" state)
        farm.aimit = Child<Aimit>(farm, "Aimit", true);
        farm.aimit.outPath = Child<BezierPath>(farm.aimit, "outPath", true);
        farm.aimit.inPath = Child<BezierPath>(farm.aimit, "inPath", true);
        farm.pelican = Child<Pelican>(farm, "Pelican", true);
        farm.AdvManager = Child<AdvManager>(farm, "AdvManager", true);
        farm.AdvManager.AdvDock.AddComponent<UIFacility>().prefabType = PrefabUIType.AdvDock;
        Child<UIFacility>(farm.AdvManager.AdvDock.transform, "AdvRankBoard", true).prefabType = PrefabUIType.AdvRankBoard;
        farm.AdvManager.AdvBreakDock = Child<AdvBreakDockFacility>(farm.AdvManager, "AdvBreakDock", true);
        farm.AdvManager.AdvAirship = Child<AdvAirship>(farm.AdvManager, "AdvAirship", true);
        farm.AdvManager.AdvAirship.gameObject.AddComponent<UIFacility>().prefabType = PrefabUIType.AdvAirship;
        farm.MonthlyQuestObject = Child<EventQuestMonthlyObject>(farm, "MonthlyQuestObject", true);
        farm.AreaManager = Child<AreaManager>(farm, "AreaManager", true);
        farm.MelvatorManager = Child<MelvatorManager>(farm, "MelvatorManager", true);
        farm.UnityAdsManager = Child<UnityAdsManager>(farm, "UnityAdsManager", true);
        farm.UnityAdsManager.AdsObject.AddComponent<UIFacility>().prefabType = PrefabUIType.Ads;
        farm.NpcQuestManager = Child<NpcQuestManager>(farm, "NpcQuestManager", true);
        // the roadside shop opens its screen, on a friend's farm too; the newspaper box beside it opens the ads
        var roadsideShop = farm.RoadsideShop.AddComponent<UIFacility>();
        roadsideShop.prefabType = PrefabUIType.RoadsideShop;
        roadsideShop.enableFriend = true;
        farm.PostMail.AddComponent<UIPost>();
        Child<UIFacility>(farm, "NewspaperBox", true).prefabType = PrefabUIType.Pamphlet;
        // the areas not yet expanded (FarmAreaData), each under AreaManager's AreaGroup with its id
        Area(farm, "1");
        Area(farm, "2");
        Area(farm, "3");
        // the obstacles laid on the farm (Farm.InitObstacles: x is the row and z the column, at a big one's centre)
        Obstacle(farm, "60001", 12f, 2f);
        Obstacle(farm, "60001", 14f, 2f);
        Obstacle(farm, "60002", 5f, 27f);
        Obstacle(farm, "60002", 10f, 34f); // on area 1
        Obstacle(farm, "60003", 11f, 27f);
        // the NPC-quest visitors' places in quest order (NpcQuestManager.BasketControllers), beside the farm
        Visitor(farm, new Vector3(4f, 0f, 32f));
        Visitor(farm, new Vector3(8f, 0f, 32f));
        Visitor(farm, new Vector3(12f, 0f, 32f));
        BoardPapers(farm.Board.AddComponent<BoardQuestObject>());
        farm.Board.AddComponent<UIFacility>().prefabType = PrefabUIType.BoardQuest;

        new GameObject("StaticObjects").AddComponent<StaticObjects>().FarmObj = farmObj;
        new GameObject("UI Root").AddComponent<UIRoot>().gameObject.AddComponent<UIManager>();
        new GameObject("NetworkBehaviour").AddComponent<NetworkBehaviour>();
        var camera = new GameObject("Main Camera");
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f); // looking down on the farm
        camera.AddComponent<Camera>().gameObject.AddComponent<MainCamera>();
        new GameObject("SoundManager").AddComponent<SoundManager>();

        var title = new GameObject("Title").AddComponent<Title>();
        title.PrefabPopup = Child<MainPopupUI>(title, "PrefabPopup", false).gameObject;
        title.PrefabPopup.AddComponent<TweenScale>();
        title.PrefabPopup.AddComponent<TweenAlpha>();
        title.PrefabPopup.AddComponent<TweenPosition>();
        title.PolicyPopup = Child<PolicyPopupUI>(title, "PolicyPopup", false).gameObject;
        title.LanguagePopup = Child<LanguagePopupUI>(title, "LanguagePopup", false).gameObject;
        title.PolicyPopup.AddComponent<TweenScale>();
        title.LanguagePopup.AddComponent<TweenScale>();
        return title;
    }

    private static void Obstacle(Farm farm, string dataId, float x, float z)
    {
        var obstacle = new GameObject(dataId);
        obstacle.transform.SetParent(farm.ObstacleGroup.transform, false);
        obstacle.transform.localPosition = new Vector3(x, 0f, z);
        obstacle.AddComponent<Obstacle>();
    }

    // The order board's papers, one an order slot (the most that BoardQuestMaxUnlockList gives: four), each with the
    // check shown when its order can be delivered.
    private static void BoardPapers(BoardQuestObject board)
    {
        board.Quests = new GameObject[4];
        board.Checks = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            board.Quests[i] = new GameObject("Paper" + i);
            board.Quests[i].transform.SetParent(board.transform, false);
            board.Quests[i].SetActive(false);
            board.Checks[i] = new GameObject("Check");
            board.Checks[i].transform.SetParent(board.Quests[i].transform, false);
            board.Checks[i].SetActive(false);
        }
    }

    // A visitor's place: its cushion, its way in from the road and back, its five baskets (the most boxes a quest has),
    // and the touch that opens the NPC quests.
    private static void Visitor(Farm farm, Vector3 position)
    {
        var place = Child<BasketController>(farm.NpcQuestManager, "Visitor" + farm.NpcQuestManager.BasketControllers.Count, true);
        place.transform.localPosition = position;
        var npc = Child<Animator>(place, "Npc", false);
        npc.transitions.Add("* Leave Walk"); // its controller: the walk out follows the leave
        place.Npc = npc.gameObject;
        place.InPath = Child<BezierPath>(place, "InPath", true);
        place.InPath.points.Add(new BezierPath.BezierPoint { p1 = position + new Vector3(0f, 0f, 8f) });
        place.InPath.points.Add(new BezierPath.BezierPoint { p1 = position });
        place.OutPath = Child<BezierPath>(place, "OutPath", true);
        place.OutPath.points.Add(new BezierPath.BezierPoint { p1 = position });
        place.OutPath.points.Add(new BezierPath.BezierPoint { p1 = position + new Vector3(0f, 0f, 8f) });
        for (int i = 0; i < 5; i++)
        {
            place.Baskets.Add(Child<Basket>(place, "Basket" + i, false));
        }
        place.gameObject.AddComponent<UIFacility>().prefabType = PrefabUIType.NpcQuest;
        farm.NpcQuestManager.BasketControllers.Add(place);
    }

    // An object of the scene under its parent; a popup stays inactive until the game shows it.
    private static T Child<T>(Component parent, string name, bool active) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.SetActive(active);
        return child.AddComponent<T>();
    }

    private static void Area(Farm farm, string areaId)
    {
        var area = new GameObject("Area" + areaId);
        area.transform.SetParent(farm.AreaManager.AreaGroup.transform, false);
        area.AddComponent<AreaExtend>().AreaId = areaId;
    }
}
