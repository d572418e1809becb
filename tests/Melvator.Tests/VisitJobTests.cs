using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class VisitJobTests
    {
        private static readonly UserPartInfo Friend = new UserPartInfo { UserId = "GUEST:friend", Name = "Friend", Comment = "Hello", Level = 7 };

        [Fact]
        public void FriendsFarmIsVisitedFromThePlayerInfoAndThePlayerComesHome()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var farm = Farm.Farm.Instance;
                var user = User.Instance;

                // a friend's picture (a gift's sender, a ranking's row) opens the player's info
                PlayerInfoUI.Show(Friend);
                var info = UIManager.Instance.Get<PlayerInfoUI>();
                Assert.Equal("Friend", info.LabelName.text);
                Assert.True(info.Btn.activeSelf);

                // its visit button draws the friend's farm (the stand-in's friend has an empty one)
                info.OnVisit();
                Assert.True(farm.IsMovingToOtherFarm);
                Assert.True(EngineLoop.RunUntil(() => user.IsVisiting && farm.IsFarmLoaded && !farm.IsMovingToOtherFarm, 5000));
                Assert.Equal(Friend.UserId, user.VisitingUserId);
                Assert.False(UIManager.Instance.IsOpened<PlayerInfoUI>());
                Assert.Same(user.VisitingUser, user.CurrentFarmUser);
                Assert.DoesNotContain(farm.Terrain.Facilities.Values, x => x.DataId == Define.FieldId);
                Assert.True(FarmUI.Instance.friendContainer.activeSelf);
                EngineLoop.RunFrames(60);

                // the home button draws the player's own farm again
                FarmUI.Instance.OnClickHome();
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
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var farm = Farm.Farm.Instance;

                // the player's own info has no visit button
                PlayerInfoUI.Show(new UserPartInfo { UserId = User.Instance.UserId, Name = "Me" });
                var info = UIManager.Instance.Get<PlayerInfoUI>();
                Assert.False(info.Btn.activeSelf);
                info.Close();

                Define.GameServerURL = "http://127.0.0.1:1";
                PlayerInfoUI.Show(Friend);
                UIManager.Instance.Get<PlayerInfoUI>().OnVisit();
                Assert.True(EngineLoop.RunUntil(() => !farm.IsMovingToOtherFarm, 5000));
                Assert.True(UIManager.Instance.IsOpened<CommonUI>());
                Assert.False(User.Instance.IsVisiting);
                Assert.Equal(4, farm.Terrain.Facilities.Values.Count(x => x.DataId == Define.FieldId));
            }
        }
    }
}
