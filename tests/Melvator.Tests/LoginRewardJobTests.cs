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

                // the farm screen's login-reward button: the server gives the first login's rewards
                FarmUI.Instance.OpenLoginRewardUI();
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
                Click(ui.Btn);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<LoginRewardForNewReturnedUserUI>(), 100));
                Assert.False(UIManager.Instance.IsOpened<LoginMonthlyRewardUI>());
                var weekly = UIManager.Instance.Get<LoginRewardForNewReturnedUserUI>();
                EngineLoop.RunFrames(2);
                Assert.Equal(L.Get("LoginReward.NewUser.Title"), weekly.LabelTitle.text);
                Assert.Equal(L.Format("LoginReward.Day", 7), weekly.Slot[6].LabelDay.text);
                Assert.True(weekly.Slot[0].BgEffect.activeSelf);
                Assert.False(weekly.Slot[1].BgEffect.activeSelf);
                weekly.OnBackBtn();

                // the profile shows them again, with the button that closes them
                UIManager.Instance.Open<ProfileUI>().OnLoginWeeklyRewardInfo();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<LoginRewardForNewReturnedUserUI>(), 100));
                weekly = UIManager.Instance.Get<LoginRewardForNewReturnedUserUI>();
                EngineLoop.RunFrames(2);
                Assert.True(weekly.Btn.activeSelf);
                Click(weekly.Btn);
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

                Define.GameServerURL = "http://127.0.0.1:1";
                FarmUI.Instance.OpenLoginRewardUI();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 5000));
                Assert.False(UIManager.Instance.IsOpened<LoginMonthlyRewardUI>());
            }
        }

        private static void Click(GameObject button)
        {
            button.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        }
    }
}
