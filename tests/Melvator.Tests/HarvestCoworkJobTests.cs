using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class HarvestCoworkJobTests
    {
        private const string Wheat = "20100010";

        [Fact]
        public void HarvestFestivalTakesCropsAndShowsItsRankings()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                // the festival no. 1 as the server would tell it; the stand-in's polling tells none, so it is set once
                // the first polling has come
                WaitFirstPolling();
                User.Instance.HarvestInfo = new EventInfo { Number = 1, State = EventState.Main, IsStateFirst = true };
                User.Instance.CurrentHarvest = new HarvestInfo(1, "1") { RankWorld = 12, WorldRankShowType = RankShowType.Count };

                // the event board opens the festival after its story; the ranking tab fetches the rankings, which the
                // stand-in has empty
                TestFarm.Touch(Farm.Farm.Instance.EventBoard.gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<HarvestInfoUI>(), 100));
                var info = UIManager.Instance.Get<HarvestInfoUI>();
                EngineLoop.RunFrames(2);
                Assert.Equal(L.Format("Event.Rank", "12"), info.LabelRankWorld.text);
                TestFarm.Press(info.Tabs.Single(x => x.name == "Ranking"));
                Assert.True(EngineLoop.RunUntil(() => User.Instance.CurrentHarvest.RankWorld == 0, 1000));
                Assert.Equal(L.Get("Harvest.Result.NoScore"), info.LabelRankWorld.text);
                Assert.True(info.LabelTabs.Single(x => x.name == "LabelRanking").activeSelf);
                Assert.False(info.LabelTabs.Single(x => x.name == "LabelInformation").activeSelf);

                // the reward tab lists the EP rewards of the festival's data
                TestFarm.Press(info.Tabs.Single(x => x.name == "Reward"));
                EngineLoop.RunFrames(2);
                Assert.Equal(2, info.RewardUI.TableContent.GetComponentsInChildren<HarvestEPRewardSlot>().Length);

                // four wheat are handed in: 10 points each (HarvestSettingData), which reach the 30-point reward
                TestFarm.Press(info.BtnSubmit);
                var submit = UIManager.Instance.Get<HarvestSubmitUI>();
                Assert.NotNull(submit);
                Assert.False(UIManager.Instance.IsOpened<HarvestInfoUI>());
                EngineLoop.RunFrames(2);
                Assert.False(submit.BtnSubmit.activeSelf);
                TestFarm.Press(submit.ItemSlot.Single(x => x.LabelName.text == L.Item(Wheat)).gameObject);
                var select = UIManager.Instance.Get<HarvestSubmitSelectUI>();
                TestFarm.Hold(select.BtnPlus.gameObject, () => select.CurrentCount == 4);
                TestFarm.Press(select.transform.Find("BtnOK").gameObject);
                Assert.Equal("40", submit.LabelEPTotal.text);
                TestFarm.Press(submit.BtnSubmit);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<HarvestSubmitResultUI>(), 1000));
                Assert.Equal(6, User.Instance.GetItemCount(Wheat));
                var result = UIManager.Instance.Get<HarvestSubmitResultUI>();
                Assert.True(EngineLoop.RunUntil(() => result.BtnOk.activeSelf, 1000));
                Assert.Equal("40", result.LabelEP.text);
                Assert.Equal(40, User.Instance.CurrentHarvest.EP);
                Assert.Single(result.GridReward.GetComponentsInChildren<HarvestSubmitItemSlot>());
                TestFarm.Press(result.BtnOk);
                Assert.False(UIManager.Instance.IsOpened<HarvestSubmitResultUI>());

                // the festival ends while the submit screen is open: nothing is handed in
                TestFarm.Touch(Farm.Farm.Instance.EventBoard.gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<HarvestInfoUI>(), 100));
                TestFarm.Press(UIManager.Instance.Get<HarvestInfoUI>().BtnSubmit);
                submit = UIManager.Instance.Get<HarvestSubmitUI>();
                EngineLoop.RunFrames(2);
                TestFarm.Press(submit.ItemSlot.Single(x => x.LabelName.text == L.Item(Wheat)).gameObject);
                select = UIManager.Instance.Get<HarvestSubmitSelectUI>();
                TestFarm.Hold(select.BtnPlus.gameObject, () => select.CurrentCount == 2);
                TestFarm.Press(select.transform.Find("BtnOK").gameObject);
                User.Instance.HarvestInfo.State = EventState.Result;
                TestFarm.Press(submit.BtnSubmit);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertUI>(), 100));
                Assert.False(UIManager.Instance.IsOpened<HarvestSubmitUI>());
                Assert.Equal(6, User.Instance.GetItemCount(Wheat));

                // the result screen fetches the final rankings
                UIManager.Instance.CloseAll();
                TestFarm.Touch(Farm.Farm.Instance.EventBoard.gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<HarvestResultUI>(), 100));
                var final = UIManager.Instance.Get<HarvestResultUI>();
                EngineLoop.RunFrames(2);
                Assert.Equal(L.Get("Event.Rank.NotYet"), final.LabelRankWorld.text);
                TestFarm.Press(final.transform.Find("Tabs/Ranking").gameObject);
                Assert.True(EngineLoop.RunUntil(() => final.LabelRankWorld.text == L.Get("Harvest.Result.NoScore"), 1000));
                Assert.False(final.LabelLoadError.gameObject.activeSelf);
                Assert.True(final.LabelNoGroup.gameObject.activeSelf);
                TestFarm.Press(final.transform.Find("RankTabs/TabWorld").gameObject);
            }
        }

        [Fact]
        public void CoworkShowsItsRanking()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                // the cowork event no. 1 as the server would tell it, once the first polling (which tells none) has come
                WaitFirstPolling();
                User.Instance.EventCoworkInfo = new EventInfo { Number = 1, State = EventState.Main, IsStateFirst = true };
                User.Instance.CurrentCowork = new CoworkInfo(1) { Rank = 12, RankShowType = RankShowType.Count };

                TestFarm.Touch(Farm.Farm.Instance.EventBoard.gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CoworkInfoUI>(), 100));
                var info = UIManager.Instance.Get<CoworkInfoUI>();
                EngineLoop.RunFrames(2);
                Assert.Equal(L.Format("Event.Rank", "12"), info.LabelRank.text);
                // the first event has no last result to show
                Assert.False(info.Tabs.Single(x => x.name == "LastResult").activeSelf);
                TestFarm.Press(info.Tabs.Single(x => x.name == "Ranking"));
                Assert.True(EngineLoop.RunUntil(() => User.Instance.CurrentCowork.Rank == 0, 1000));
                Assert.Equal(L.Get("Harvest.Result.NoScore"), info.LabelRank.text);

                // the reward tab: the personal EP rewards, then the rewards of all players' EP
                TestFarm.Press(info.Tabs.Single(x => x.name == "Reward"));
                EngineLoop.RunFrames(2);
                Assert.Single(info.RewardUI.TablePersonal.GetComponentsInChildren<HarvestEPRewardSlot>());
                TestFarm.Press(info.RewardUI.transform.Find("TabGlobal").gameObject);
                Assert.True(info.RewardUI.ContainerGlobal.activeSelf);
            }
        }

        // The stand-in's polling tells no event and drops the current one: it has come when the marked one is gone.
        private static void WaitFirstPolling()
        {
            User.Instance.CurrentHarvest = new HarvestInfo();
            Assert.True(EngineLoop.RunUntil(() => User.Instance.CurrentHarvest == null, 1000));
        }
    }
}
