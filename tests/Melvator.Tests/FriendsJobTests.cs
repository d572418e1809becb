using System.Linq;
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
        private static readonly UserPartInfo Fan = new UserPartInfo { UserId = "GUEST:fan", Name = "Fan", Level = 3 };

        [Fact]
        public void FriendsAreListedRecommendedSearchedAndAFollowerIsFollowedOnTheirFarm()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenFriends(server);
                var user = User.Instance;

                // the follow tab lists the followed friend
                Assert.Equal(string.Format("{0}/30", L.Format("FriendsUITab.Follow", 1)), ui.FollowNum.text);
                Assert.Equal("Friend", Assert.Single(Slots(ui, FriendsUITab.Follow)).labelName.text);

                // the recommendations: the server's (the stand-in knows the NPC farm of the data)
                Tab(ui, FriendsUITab.Recommend);
                Assert.True(EngineLoop.RunUntil(() => Slots(ui, FriendsUITab.Recommend).Length == 1, 100));
                Assert.Equal(L.Get("NPC.100000001"), Slots(ui, FriendsUITab.Recommend)[0].labelName.text);

                // nobody asked for help or visited yet
                foreach (var tab in new[] { FriendsUITab.Help, FriendsUITab.VisitedUser })
                {
                    Tab(ui, tab);
                    var nobody = ui.contents.transform.Find(tab.ToString() + "/Default").gameObject;
                    Assert.True(EngineLoop.RunUntil(() => nobody.activeSelf, 100));
                }

                // the search tab shows the player's own code; a code is searched (the stand-in finds nobody)
                Tab(ui, FriendsUITab.Search);
                Assert.Equal(L.Format("Friend.Search.Code", user.SearchCode), ui.LabelSearchCode.text);
                var search = ui.contents.transform.Find("Search");
                search.Find("Input").GetComponent<UIInput>().value = "0A1B2C3D\n";
                TestFarm.Press(search.Find("BtnSearch").gameObject);
                var noResult = search.Find("Default");
                Assert.True(EngineLoop.RunUntil(() => noResult.GetComponentInChildren<UILabel>().text == L.Get("NoSearchResult"), 100));
                Assert.True(noResult.gameObject.activeSelf);
                Assert.False(UIManager.Instance.IsOpened<CommonUI>());

                // a follower is visited from the follower tab and followed back on their farm
                Tab(ui, FriendsUITab.Follower);
                TestFarm.Press(Assert.Single(Slots(ui, FriendsUITab.Follower)).btn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => user.IsVisiting && Farm.Farm.Instance.IsFarmLoaded && !Farm.Farm.Instance.IsMovingToOtherFarm, 5000));
                Assert.Equal(Fan.UserId, user.VisitingUserId);
                TestFarm.Press(FarmUI.Instance.friendState.BtnFollow);
                TestFarm.Press(UIManager.Instance.Get<ConfirmUI2>().btnOk.gameObject);
                Assert.True(EngineLoop.RunUntil(() => user.Follows.Contains(Fan.UserId), 200));
            }
        }

        [Fact]
        public void FollowingBeyondTheLimitOpensTheUnfollowListWhereAFriendGivenHeartsTodayStays()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenFriends(server);
                var user = User.Instance;
                for (int i = user.Follows.Count; i < 30; i++)
                {
                    user.Follows.Add("GUEST:other" + i);
                }

                // thirty followed: following the follower is refused before asking the server, and the list opens to unfollow
                Tab(ui, FriendsUITab.Follower);
                TestFarm.Press(Assert.Single(Slots(ui, FriendsUITab.Follower)).btn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => user.IsVisiting && Farm.Farm.Instance.IsFarmLoaded && !Farm.Farm.Instance.IsMovingToOtherFarm, 5000));
                TestFarm.Press(FarmUI.Instance.friendState.BtnFollow);
                Assert.Equal(L.Get("FollowMaxError"), UIManager.Instance.Get<AlertUI>().LabelText.text);
                EngineLoop.PressBack();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<FriendsUI>(), 100));
                ui = UIManager.Instance.Get<FriendsUI>();
                Assert.True(EngineLoop.RunUntil(() => Slots(ui, FriendsUITab.Follow).Length == 1, 100));
                Assert.True(ui.UnfollowMode);
                Assert.DoesNotContain(Fan.UserId, user.Follows);

                // hearts given on the friend's farm today keep the friend
                user.HappySeconds[1] = new HappySecondsInfo { Key = 1, FriendUserId = Friend.UserId, ObjectId = "1", ReduceTime = 60 };
                var slot = Slots(ui, FriendsUITab.Follow)[0];
                Assert.Equal(L.Get("Btn.Unfollow", true), slot.labelBtn.text);
                TestFarm.Press(slot.btn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 10));
                Assert.Equal(L.Get("Error.UnfollowHappySeconds"), UIManager.Instance.Get<CommonUI>().labelText.text);
                Assert.Contains(Friend.UserId, user.Follows);
            }
        }

        [Fact]
        public void InviteTabShowsTheInviteRewardsAndFacebookStaysUnlinked()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenFriends(server);

                // nobody invited yet: the first reward (500 money for one friend) is the next, the second (10 cash for five) after it
                Tab(ui, FriendsUITab.SocialInvite);
                Assert.Equal(L.Format("Invite.InvitedCount", 0), ui.LabelSocialInviteRewardTitle.text);
                var rewards = ui.SocialInviteRewards;
                Assert.True(rewards[0].ContainerProgress.activeSelf);
                Assert.Equal(L.Format("Invite.InviteCount", 1), rewards[0].LabelInviteCountProgress.text);
                Assert.Equal("x 500", rewards[0].LabelCountProgress.text);
                Assert.True(rewards[1].ContainerNone.activeSelf);
                Assert.Equal("x 10", rewards[1].LabelCountNone.text);

                // a guest sees the button to link Facebook; the sign-in is never granted
                Assert.True(ui.SocialTabDisconnectedContainer.activeSelf);
                TestFarm.Press(ui.SocialTabDisconnectedContainer.transform.Find("BtnConnect").gameObject);
                EngineLoop.RunFrames(10);
                Assert.Equal(Types.SocialType.GUEST, User.Instance.SocialInfo.SocialType);
            }
        }

        /// <summary>
        /// The farm loaded with a friend followed and a follower (as the first polling tells); the menu opens the
        /// friends' screen.
        /// </summary>
        private static FriendsUI OpenFriends(GameServerProcess server)
        {
            TestFarm.Load(server);
            Tutorial.Tutorial.Instance.ClearAll();
            User.Instance.Follows.Add(Friend.UserId);
            User.Instance.UserInfo[Friend.UserId] = Friend;
            User.Instance.Followers.Add(Fan.UserId);
            User.Instance.UserInfo[Fan.UserId] = Fan;

            TestFarm.Press(TestFarm.MenuButton("BtnFriends"));
            Assert.True(UIManager.Instance.IsOpened<FriendsUI>());
            EngineLoop.RunFrames(5);
            return UIManager.Instance.Get<FriendsUI>();
        }

        /// <summary>
        /// The friends that the tab's list shows.
        /// </summary>
        private static FriendsSlot[] Slots(FriendsUI ui, FriendsUITab tab)
        {
            return ui.contents.transform.Find(tab.ToString()).GetComponentsInChildren<FriendsSlot>().ToArray();
        }

        private static void Tab(FriendsUI ui, FriendsUITab tab)
        {
            TestFarm.Press(ui.tabGrid.transform.Find(tab.ToString()).gameObject);
            EngineLoop.RunFrames(5);
        }
    }
}
