using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Melvator.Social;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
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
            var title = Start(server.Url);
            Assert.True(EngineLoop.RunUntil(() => title == null && Farm.Farm.Instance != null && Farm.Farm.Instance.IsFarmLoaded, 20000));
        }

        /// <summary>
        /// The scene of a new device whose static server is the one at the URL; the title starts at the next frame.
        /// </summary>
        public static Melvator.UI.Title Start(string serverUrl)
        {
            TestGame.Reset();
            foreach (string file in Directory.GetFiles(ResourceHelper.Path, "*.qlt"))
            {
                File.Delete(file);
            }
            SocialPlugin.ClearSocialUidAll();
            PlayerPrefs.DeleteAll(); // a new device: no story shown yet, no reward seen today
            ObscuredPrefs.SetString("StaticServerUrl", serverUrl);
            GameSettings.Locale = "English";
            Define.GameServerURL = string.Empty; // as the app starts: the title sets it from the server info

            return Scene.Build();
        }

        /// <summary>
        /// A farm object touched (pressed, then clicked); a building's touch handler (UIFacility) opens its screen once
        /// its press has played.
        /// </summary>
        public static void Touch(GameObject target)
        {
            target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            EngineLoop.RunFrames(20);
        }

        /// <summary>
        /// A screen's close button pressed.
        /// </summary>
        public static void Close(Component screen)
        {
            Press(screen.transform.Find("BtnClose").gameObject);
        }

        /// <summary>
        /// The button of the farm's menu (BtnSettings, BtnFriends, BtnBoard, BtnGift, BtnScreenShot, BtnCheat...).
        /// </summary>
        public static GameObject MenuButton(string name)
        {
            return FarmUI.Instance.menu.transform.Find("SubMenu/" + name).gameObject;
        }

        /// <summary>
        /// A building dragged from the shop (FarmShopSlot.OnDrag makes it) and let go over the tile: the stand-in has no
        /// pointer, so the drag's last place is set and the drag ends (Facility.Dragging then lands it).
        /// </summary>
        public static Farm.Facility Place(string dataId, int col, int row)
        {
            var facility = Farm.Farm.Instance.CreateTempFacility(dataId);
            Drop(facility, col, row);
            return facility;
        }

        /// <summary>
        /// A building that follows the pointer (from the shop or the decoration storage) let go over the tile.
        /// </summary>
        public static void Drop(Farm.Facility facility, int col, int row)
        {
            EngineLoop.RunFrames(1);
            facility.floatingCol = col;
            facility.floatingRow = row;
            facility.IsDragging = false;
            EngineLoop.RunFrames(3);
        }

        /// <summary>
        /// A button, a tab or a slot that the player sees, pressed as NGUI presses it (its OnClick).
        /// </summary>
        public static void Press(GameObject button)
        {
            Assert.True(button.activeInHierarchy, button.name + " is not shown");
            button.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        }

        /// <summary>
        /// A button held down (NGUI's OnPress(true)) until the condition holds, then let go (OnPress(false)): a count's
        /// ± buttons repeat while held.
        /// </summary>
        public static void Hold(GameObject button, System.Func<bool> until)
        {
            Assert.True(button.activeInHierarchy, button.name + " is not shown");
            button.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
            Assert.True(EngineLoop.RunUntil(until, 1000));
            button.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
        }

        /// <summary>
        /// A decoration earned earlier (drawn, given...), in the storage as UserSchema.EarnDeco puts it.
        /// </summary>
        public static void StoreDeco(string dataId)
        {
            var deco = new Model.FacilityModel { IsStored = true, DataId = dataId, CreateAt = Timer.GetTimestamp() };
            deco.SetColRow(-1, -1, false);
            deco.Activate();
            Farm.User.Instance.Facility.Add(Farm.User.Instance.NewFacilityObjectId(), deco);
        }

        /// <summary>
        /// What the open panel of the bottom bar (the farm shop or the decoration storage) lists.
        /// </summary>
        public static string[] ShopItems()
        {
            return FarmUI.Instance.bottom.GetComponentsInChildren<FarmShopSlot>().Select(x => x.dataId).ToArray();
        }

        public static FarmShopSlot ShopSlot(string dataId)
        {
            return FarmUI.Instance.bottom.GetComponentsInChildren<FarmShopSlot>().Single(x => x.dataId == dataId);
        }
    }
}
