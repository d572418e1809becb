// The host's part: what Unity does when it opens the game's scene, and no more. It sets the persistent-data folder
// and the setting that points the game at the game server stand-in, creates the scene's objects with their
// components, runs frames until the farm is loaded (or a frame limit), and prints what the game shows: the title's
// progress text, then the player's level, money and facilities.
//   dotnet run --project example [-- serverUrl maxFrames persistentDataPath]
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Farm.Gacha;
using Melvator.Network;
using Melvator.Sound;
using Melvator.UI;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;

public static class Program
{
    public static int Main(string[] args)
    {
        string serverUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:6601";
        int maxFrames = args.Length > 1 ? int.Parse(args[1]) : 20000;
        Application.persistentDataPath = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "melvator-example");
        ObscuredPrefs.SetString("StaticServerUrl", serverUrl);
        if (string.IsNullOrEmpty(GameSettings.Locale))
        {
            // a device where the player has chosen the language before
            GameSettings.Locale = "English";
        }

        // the scene
        var farmObj = new GameObject("Farm");
        farmObj.SetActive(false);
        var farm = farmObj.AddComponent<Farm>();
        farm.Grid.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        farm.EventBoard = SceneChild<UIEventBoard>(farm, "EventBoard", true);
        farm.aimit = SceneChild<Aimit>(farm, "Aimit", true);
        farm.pelican = SceneChild<Pelican>(farm, "Pelican", true);
        farm.AdvManager = SceneChild<AdvManager>(farm, "AdvManager", true);
        farm.MonthlyQuestObject = SceneChild<EventQuestMonthlyObject>(farm, "MonthlyQuestObject", true);
        farm.AreaManager = SceneChild<AreaManager>(farm, "AreaManager", true);
        farm.MelvatorManager = SceneChild<MelvatorManager>(farm, "MelvatorManager", true);
        farm.UnityAdsManager = SceneChild<UnityAdsManager>(farm, "UnityAdsManager", true);
        farm.NpcQuestManager = SceneChild<NpcQuestManager>(farm, "NpcQuestManager", true);
        farm.RoadsideShop.AddComponent<UIFacility>();
        farm.Board.AddComponent<BoardQuestObject>();
        new GameObject("StaticObjects").AddComponent<StaticObjects>().FarmObj = farmObj;
        new GameObject("UI Root").AddComponent<UIRoot>().gameObject.AddComponent<UIManager>();
        new GameObject("NetworkBehaviour").AddComponent<NetworkBehaviour>();
        new GameObject("Main Camera").AddComponent<Camera>().gameObject.AddComponent<MainCamera>();
        new GameObject("SoundManager").AddComponent<SoundManager>();
        var title = new GameObject("Title").AddComponent<Title>();
        title.PrefabPopup = SceneChild<MainPopupUI>(title, "PrefabPopup").gameObject;
        title.PolicyPopup = SceneChild<PolicyPopupUI>(title, "PolicyPopup").gameObject;
        title.LanguagePopup = SceneChild<LanguagePopupUI>(title, "LanguagePopup").gameObject;
        title.PolicyPopup.AddComponent<TweenScale>();
        title.LanguagePopup.AddComponent<TweenScale>();

        string shown = null;
        bool loaded = EngineLoop.RunUntil(() =>
        {
            if (title != null && title.ProgressStr != shown)
            {
                shown = title.ProgressStr;
                Console.WriteLine("Title: {0}", shown);
            }
            return Farm.Instance != null && Farm.Instance.IsFarmLoaded && title == null;
        }, maxFrames);

        if (!loaded)
        {
            Console.WriteLine("The farm did not load in {0} frames.", maxFrames);
            return 1;
        }

        var user = User.Instance;
        Console.WriteLine("Farm loaded: {0}", user.UserId);
        Console.WriteLine("Level {0}, game money {1}, cash {2}", user.Info.Level, user.Info.GameMoney, user.Info.Cash);
        foreach (var facility in Farm.Instance.Terrain.Facilities.Values.OrderBy(x => int.Parse(x.ObjectId)))
        {
            Console.WriteLine("Facility {0}: {1} at {2},{3}", facility.ObjectId, L.Get("Facility." + facility.DataId), facility.Col, facility.Row);
        }
        return 0;
    }

    // An object of the scene under its parent, inactive until the game shows it unless it is active.
    private static T SceneChild<T>(Component parent, string name, bool active = false) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.SetActive(active);
        return child.AddComponent<T>();
    }
}
