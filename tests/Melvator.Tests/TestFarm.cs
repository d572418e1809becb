using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Melvator.Social;
using Melvator.Util;
using Melvator.UnityUtils;
using Xunit;

namespace Melvator.Tests
{
    /// <summary>
    /// The program's start as the host runs it: a new guest logs in from the title against the server stand-in
    /// and the farm scene loads.
    /// </summary>
    public static class TestFarm
    {
        public static void Load(GameServerProcess server)
        {
            TestGame.Reset();
            foreach (string file in Directory.GetFiles(ResourceHelper.Path, "*.qlt"))
            {
                File.Delete(file);
            }
            SocialPlugin.ClearSocialUidAll();
            ObscuredPrefs.SetString("StaticServerUrl", server.Url);
            GameSettings.Locale = "English";

            var title = Scene.Build();
            Assert.True(EngineLoop.RunUntil(() => title == null && Farm.Farm.Instance != null && Farm.Farm.Instance.IsFarmLoaded, 20000));
        }
    }
}
