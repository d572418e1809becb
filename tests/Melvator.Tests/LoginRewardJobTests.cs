using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class LoginRewardJobTests
    {
        [Fact]
        public void MonthlyRewardScreenShowsTodaysRewardThenTheNewUserRewards()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var user = User.Instance;

                // the farm screen's login-reward button (shown by the polling once the tutorial is over): the server gives the
                // first login's rewards
                TestFarm.Press(LoginRewardButton());
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<LoginMonthlyRewardUI>(), 5000));
                var ui = UIManager.Instance.Get<LoginMonthlyRewardUI>();

                // the seven days of the new player's monthly group; today's is marked as received once its icon has played
                Assert.True(EngineLoop.RunUntil(() => ui.Grid.transform.childCount == 7, 100));
                var slots = ui.Grid.GetComponentsInChildren<LoginRewardSlot>();
                Assert.False(slots[0].IconGet.activeSelf);
                Assert.True(EngineLoop.RunUntil(() => slots[0].IconGet.activeSelf && ui.Btn.activeSelf, 5000));
                Assert.False(slots[1].IconGet.activeSelf);
                Assert.Equal(1, PlayerPrefs.GetInt(string.Format("{0}.LoginMonthly.{1}", user.UserId, user.LastRefreshedDay), 0));

                // its button closes it; the new player's weekly rewards follow, today's the first
                TestFarm.Press(ui.Btn);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<LoginRewardForNewReturnedUserUI>(), 100));
                Assert.False(UIManager.Instance.IsOpened<LoginMonthlyRewardUI>());
                var weekly = UIManager.Instance.Get<LoginRewardForNewReturnedUserUI>();
                EngineLoop.RunFrames(2);
                Assert.Equal(L.Get("LoginReward.NewUser.Title"), weekly.LabelTitle.text);
                Assert.Equal(L.Format("LoginReward.Day", 7), weekly.Slot[6].LabelDay.text);
                Assert.True(weekly.Slot[0].BgEffect.activeSelf);
                Assert.False(weekly.Slot[1].BgEffect.activeSelf);
                EngineLoop.PressBack();
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<LoginRewardForNewReturnedUserUI>(), 100));

                // the profile shows them again, with the button that closes them
                TestFarm.Press(FarmUI.Instance.userState.level);
                TestFarm.Press(UIManager.Instance.Get<ProfileUI>().transform.Find("BtnLoginWeekly").gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<LoginRewardForNewReturnedUserUI>(), 100));
                weekly = UIManager.Instance.Get<LoginRewardForNewReturnedUserUI>();
                EngineLoop.RunFrames(2);
                Assert.True(weekly.Btn.activeSelf);
                TestFarm.Press(weekly.Btn);
                Assert.False(UIManager.Instance.IsOpened<LoginRewardForNewReturnedUserUI>());
            }
        }

        [Fact]
        public void RewardScreenStaysClosedWhenTheServerFails()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();

                var button = LoginRewardButton();
                Define.GameServerURL = "http://127.0.0.1:1";
                TestFarm.Press(button);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 5000));
                Assert.False(UIManager.Instance.IsOpened<LoginMonthlyRewardUI>());
            }
        }

        // the farm's login-reward button, which the next polling shows once the tutorial is over
        private static GameObject LoginRewardButton()
        {
            Assert.True(EngineLoop.RunUntil(() => FarmUI.Instance.LoginRewardUIBtn.activeSelf, 1000));
            return FarmUI.Instance.LoginRewardUIBtn;
        }
    }
}
