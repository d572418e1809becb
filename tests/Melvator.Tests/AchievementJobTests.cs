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
                var prefab = TestScreens.Prefab<AchievementUI>();
                prefab.tabs.Add(TestScreens.Child(prefab.gameObject, "TabMain"));
                prefab.tabs.Add(TestScreens.Child(prefab.gameObject, "TabDaily"));
                prefab.ScrollList.TemplatePrefab.AddComponent<AchievementSlot>();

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
                var list = UIManager.Instance.Get<AchievementUI>().ScrollList;
                var slots = list.GetComponentsInChildren<AchievementSlot>().Where(x => x.gameObject != list.TemplatePrefab).ToList();
                var reached = slots.Single(x => x.LabelTitle.text == L.Get("Achievement.Title.3"));
                var notReached = slots.Single(x => x.LabelTitle.text == L.Get("Achievement.Title.1"));
                Assert.True(reached.BtnReward.gameObject.activeSelf);
                // ten crops are not gathered yet: no reward to collect
                Assert.False(notReached.BtnReward.gameObject.activeSelf);

                reached.CollectReward();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<RewardReceiveUI>(), 1000));
                Assert.Equal("50", UIManager.Instance.Get<RewardReceiveUI>().LabelCount[0].text);
                Assert.Equal(money + 50, User.Instance.GetCurrency(Money));
                Assert.Equal(exp + 5, (int)User.Instance.Info.Exp);
                Assert.Equal(new[] { true }, User.Instance.Achievement["3"].Collected);
                // collected once: its button is gone
                Assert.False(reached.BtnReward.gameObject.activeSelf);
            }
        }
    }
}
