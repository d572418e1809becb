using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Slot;
using Xunit;

namespace Melvator.Tests
{
    public class AchievementJobTests
    {
        private const string Money = "10100000";

        [Fact]
        public void AchievementRewardIsCollectedFromTheHouse()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();

                // three obstacles cleared: the first level of achievement 3 is reached
                User.Instance.CheckAchievement(MissionType.DestroyObstacle, null, 3);
                int money = User.Instance.GetCurrency(Money);
                int exp = User.Instance.Info.Exp;

                var house = Farm.Farm.Instance.Terrain.Facilities.Values.First(x => x.DataId == Define.HouseId);
                house.gameObject.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
                house.gameObject.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
                house.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AchievementUI>(), 100));
                EngineLoop.RunFrames(10); // the list fills its slots
                var ui = UIManager.Instance.Get<AchievementUI>();
                Assert.True(ui.tabs[0].GetComponent<UIToggle>().value);
                var slots = ui.ScrollList.GetComponentsInChildren<AchievementSlot>().ToList();
                var reached = slots.Single(x => x.LabelTitle.text == L.Get("Achievement.Title.3"));
                var notReached = slots.Single(x => x.LabelTitle.text == L.Get("Achievement.Title.1"));
                Assert.True(reached.BtnReward.gameObject.activeSelf);
                // ten crops are not gathered yet: no reward to collect
                Assert.False(notReached.BtnReward.gameObject.activeSelf);

                Assert.Equal("medal_copper_00", reached.IconMedals[0].spriteName);
                TestFarm.Press(reached.BtnReward.gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<RewardReceiveUI>(), 1000));
                var reward = UIManager.Instance.Get<RewardReceiveUI>();
                Assert.Equal("50", reward.LabelCount[0].text);
                Assert.Equal(money + 50, User.Instance.GetCurrency(Money));
                Assert.Equal(exp + 5, (int)User.Instance.Info.Exp);
                Assert.Equal(new[] { true }, User.Instance.Achievement["3"].Collected);
                // collected once: its button is gone
                Assert.False(reached.BtnReward.gameObject.activeSelf);
                TestFarm.Press(reward.LabelBtn.transform.parent.gameObject);
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<RewardReceiveUI>(), 100));

                // the daily tab lists the daily achievements
                TestFarm.Press(ui.tabs[1]);
                Assert.Equal(AchievementType.Daily, ui.SelectedTab);
                Assert.True(ui.tabs[1].GetComponent<UIToggle>().value);
                EngineLoop.RunFrames(10);
                var daily = ui.ScrollList.GetComponentsInChildren<AchievementSlot>().Where(x => x.gameObject.activeSelf).ToList();
                Assert.Equal(ui.IdBag[AchievementType.Daily].Count, daily.Count);
                Assert.Contains(daily, x => x.LabelTitle.text == L.Get("AchievementDaily.Title." + ui.IdBag[AchievementType.Daily][0]));
            }
        }
    }
}
