using System;
using UnityEngine;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class FriendsJobTests
    {
        private static readonly UserPartInfo Friend = new UserPartInfo { UserId = "GUEST:friend", Name = "Friend", Level = 7 };

        [Fact]
        public void FriendsAreListedSearchedByCodeAndUnfollowed()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenFriends(server);
                var user = User.Instance;

                // the follow tab lists the followed friend
                Assert.Equal(string.Format("{0}/30", L.Format("FriendsUITab.Follow", 1)), ui.FollowNum.text);
                Assert.Same(user.UserInfo[Friend.UserId], Assert.Single(ui.CurrentList));

                // the search tab shows the player's own code; a code is searched (the stand-in finds nobody)
                ui.OnToggleTabToSearch();
                Assert.Equal(L.Format("Friend.Search.Code", user.SearchCode), ui.LabelSearchCode.text);
                ui.labelSearch.text = "0A1B2C3D\n";
                ui.OnSearchFriends();
                var noResult = ui.contents.transform.GetChild((int)FriendsUITab.Search).Find("Default");
                var noResultLabel = noResult.GetComponentInChildren<UILabel>();
                Assert.True(EngineLoop.RunUntil(() => noResultLabel.text == L.Get("NoSearchResult"), 5000));
                Assert.True(noResult.gameObject.activeSelf);
                Assert.False(UIManager.Instance.IsOpened<CommonUI>());

                // in the unfollow mode the friend's slot button sends the unfollow (the server's answer names the friend to
                // take off the list; the stand-in's names none, so the list stays)
                ui.ShowUnfollowMode();
                var slot = FriendSlot(ui);
                Assert.Equal(L.Get("Btn.Unfollow", true), slot.labelBtn.text);
                slot.btn.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                EngineLoop.RunFrames(60);
                Assert.False(UIManager.Instance.IsOpened<CommonUI>());
                Assert.True(ui.UnfollowMode);
            }
        }

        [Fact]
        public void FriendGivenHeartsTodayIsNotUnfollowedAndNoOneIsFollowedBeyondTheLimit()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenFriends(server);
                var user = User.Instance;
                ui.ShowUnfollowMode();
                Define.GameServerURL = "http://127.0.0.1:1";

                // hearts given on the friend's farm today keep the friend
                user.HappySeconds[1] = new HappySecondsInfo { Key = 1, FriendUserId = Friend.UserId, ObjectId = "1", ReduceTime = 60 };
                var slot = FriendSlot(ui);
                slot.btn.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.Equal(L.Get("Error.UnfollowHappySeconds"), UIManager.Instance.Get<CommonUI>().labelText.text);
                Assert.Contains(Friend.UserId, user.Follows);

                // thirty followed: one more is refused before asking the server
                for (int i = user.Follows.Count; i < 30; i++)
                {
                    user.Follows.Add("GUEST:other" + i);
                }
                slot.Init(ui, new UserPartInfo { UserId = "GUEST:new", Name = "New", Level = 3 }, FriendsUITab.Follow);
                Assert.Equal(L.Get("Btn.Follow", true), slot.labelBtn.text);
                slot.btn.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertUI>(), 10));
                Assert.Equal(L.Get("FollowMaxError"), UIManager.Instance.Get<AlertUI>().LabelText.text);
                Assert.DoesNotContain("GUEST:new", user.Follows);
            }
        }

        /// <summary>
        /// The farm loaded with a friend followed (as the first polling tells); the menu opens the friends' screen.
        /// </summary>
        private static FriendsUI OpenFriends(GameServerProcess server)
        {
            TestFarm.Load(server);
            Tutorial.Tutorial.Instance.ClearAll();
            User.Instance.Follows.Add(Friend.UserId);
            User.Instance.UserInfo[Friend.UserId] = Friend;

            FarmUI.Instance.OnMenuFriends();
            Assert.True(UIManager.Instance.IsOpened<FriendsUI>());
            var ui = UIManager.Instance.Get<FriendsUI>();

            // the prefab's tabs and their lists, in the order of FriendsUITab (the stand-in's placeholder has none)
            foreach (FriendsUITab tab in Enum.GetValues(typeof(FriendsUITab)))
            {
                if (tab == FriendsUITab.None)
                {
                    continue;
                }
                GameObject toggle = NGUITools.AddChild(ui.tabGrid.gameObject);
                toggle.name = tab.ToString();
                toggle.AddComponent<UIToggle>();
                GameObject content = NGUITools.AddChild(ui.contents);
                content.name = tab.ToString();
                content.AddComponent<UIPanel>();
                content.AddComponent<UIScrollView>();
                content.AddComponent<ScrollList>();
                GameObject empty = NGUITools.AddChild(content);
                empty.name = "Default";
                NGUITools.AddChild(empty).AddComponent<UILabel>();
            }
            EngineLoop.RunFrames(5);
            return ui;
        }

        /// <summary>
        /// The follow list's slot of the friend, as the list sets it up (the stand-in's list makes no items).
        /// </summary>
        private static FriendsSlot FriendSlot(FriendsUI ui)
        {
            EngineLoop.RunFrames(5);
            var slot = new GameObject("Left").AddComponent<FriendsSlot>();
            slot.Init(ui, User.Instance.UserInfo[Friend.UserId], FriendsUITab.Follow);
            return slot;
        }
    }
}
