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
    public class VisitJobTests
    {
        private static readonly UserPartInfo Friend = new UserPartInfo { UserId = "GUEST:friend", Name = "Friend", Comment = "Hello", Level = 7 };

        [Fact]
        public void FriendsFarmIsVisitedFromTheFollowListAndThePlayerComesHome()
        {
            using (var server = new GameServerProcess())
            {
                var slot = OpenFollowList(server);
                var farm = Farm.Farm.Instance;
                var user = User.Instance;

                // the friend's visit button draws the friend's farm (the stand-in's friend has an empty one)
                Assert.Equal(L.Get("Btn.Visit", true), slot.labelBtn.text);
                TestFarm.Press(slot.btn.gameObject);
                Assert.True(farm.IsMovingToOtherFarm);
                Assert.True(EngineLoop.RunUntil(() => user.IsVisiting && farm.IsFarmLoaded && !farm.IsMovingToOtherFarm, 5000));
                Assert.Equal(Friend.UserId, user.VisitingUserId);
                Assert.False(UIManager.Instance.IsOpened<FriendsUI>());
                Assert.Same(user.VisitingUser, user.CurrentFarmUser);
                Assert.DoesNotContain(farm.Terrain.Facilities.Values, x => x.DataId == Define.FieldId);
                Assert.True(FarmUI.Instance.friendContainer.activeSelf);
                EngineLoop.RunFrames(60);

                // the home button draws the player's own farm again
                TestFarm.Press(FarmUI.Instance.HomeButton.gameObject);
                Assert.True(EngineLoop.RunUntil(() => !user.IsVisiting && farm.IsFarmLoaded && !farm.IsMovingToOtherFarm, 5000));
                Assert.Equal(4, farm.Terrain.Facilities.Values.Count(x => x.DataId == Define.FieldId));
                Assert.False(FarmUI.Instance.friendContainer.activeSelf);
            }
        }

        [Fact]
        public void PlayerStaysHomeWhenTheFriendsFarmCannotBeFetched()
        {
            using (var server = new GameServerProcess())
            {
                var slot = OpenFollowList(server);
                var farm = Farm.Farm.Instance;

                Define.GameServerURL = "http://127.0.0.1:1";
                TestFarm.Press(slot.btn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => !farm.IsMovingToOtherFarm, 5000));
                Assert.True(UIManager.Instance.IsOpened<CommonUI>());
                Assert.False(User.Instance.IsVisiting);
                Assert.Equal(4, farm.Terrain.Facilities.Values.Count(x => x.DataId == Define.FieldId));
            }
        }

        /// <summary>
        /// The farm loaded with a friend followed (as the first polling tells); the friends' screen lists the friend.
        /// </summary>
        private static FriendsSlot OpenFollowList(GameServerProcess server)
        {
            TestFarm.Load(server);
            Tutorial.Tutorial.Instance.ClearAll();
            User.Instance.Follows.Add(Friend.UserId);
            User.Instance.UserInfo[Friend.UserId] = Friend;
            TestFarm.Press(TestFarm.MenuButton("BtnFriends"));
            EngineLoop.RunFrames(5);
            var ui = UIManager.Instance.Get<FriendsUI>();
            return ui.contents.transform.Find("Follow").GetComponentsInChildren<FriendsSlot>().Single();
        }
    }
}
