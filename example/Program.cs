// The host's part: what Unity does when it opens the game's scene, and no more. It sets the persistent-data folder
// and the setting that points the game at the game server stand-in, creates the scene's objects with their
// components, runs frames until the farm is loaded (or a frame limit), and prints what the game shows: the title's
// progress text and its popups, then the player's level, money and facilities.
//   dotnet run --project example [-- serverUrl maxFrames persistentDataPath]
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.small;
using Melvator.UnityUtils;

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

        var title = Scene.Build();

        string shown = null;
        string shownPopup = null;
        bool loaded = EngineLoop.RunUntil(() =>
        {
            if (title != null && title.ProgressStr != shown)
            {
                shown = title.ProgressStr;
                Console.WriteLine("Title: {0}", shown);
            }
            MainPopupUI popup = title != null && title.PrefabPopup != null && title.PrefabPopup.activeSelf ? title.PrefabPopup.GetComponent<MainPopupUI>() : null;
            if (popup != null && popup.LabelTitle.text + popup.LabelText.text != shownPopup)
            {
                shownPopup = popup.LabelTitle.text + popup.LabelText.text;
                Console.WriteLine("Title popup: {0}: {1} [{2}]", popup.LabelTitle.text, popup.LabelText.text, popup.LabelBtnOk.text);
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
        foreach (var facility in Farm.Instance.Terrain.Facilities.Values.Where(x => !(x is Obstacle)).OrderBy(x => int.Parse(x.ObjectId)))
        {
            Console.WriteLine("Facility {0}: {1} at {2},{3}", facility.ObjectId, L.Get("Facility." + facility.DataId), facility.Col, facility.Row);
        }
        return 0;
    }
}
