using UnityEngine;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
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
                Farm.Farm.Instance.EventBoard.OnClick();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<HarvestInfoUI>(), 100));
                var info = UIManager.Instance.Get<HarvestInfoUI>();
                EngineLoop.RunFrames(2);
                Assert.Equal(L.Format("Event.Rank", "12"), info.LabelRankWorld.text);
                info.OnToggleTab(Tab("Ranking"));
                Assert.True(EngineLoop.RunUntil(() => User.Instance.CurrentHarvest.RankWorld == 0, 1000));
                Assert.Equal(L.Get("Harvest.Result.NoScore"), info.LabelRankWorld.text);

                // four wheat are handed in; the points they earn are the server's (the stand-in's answer has none, so the
                // result screen shows nothing more)
                info.OnShowSubmit();
                var submit = UIManager.Instance.Get<HarvestSubmitUI>();
                Assert.NotNull(submit);
                Assert.False(UIManager.Instance.IsOpened<HarvestInfoUI>());
                EngineLoop.RunFrames(2);
                Assert.False(submit.BtnSubmit.activeSelf);
                submit.OnSelectSubmitItems(Wheat);
                var select = UIManager.Instance.Get<HarvestSubmitSelectUI>();
                select.CurrentCount = 4;
                select.OnOK();
                Assert.True(submit.BtnSubmit.activeSelf);
                submit.OnSubmit();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<HarvestSubmitResultUI>(), 1000));
                Assert.Equal(6, User.Instance.GetItemCount(Wheat));

                // the festival ends while the submit screen is open: nothing is handed in
                UIManager.Instance.CloseAll();
                submit = UIManager.Instance.Open<HarvestSubmitUI>();
                EngineLoop.RunFrames(2);
                submit.OnSelectSubmitItems(Wheat);
                select = UIManager.Instance.Get<HarvestSubmitSelectUI>();
                select.CurrentCount = 2;
                select.OnOK();
                User.Instance.HarvestInfo.State = EventState.Result;
                submit.OnSubmit();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertUI>(), 100));
                Assert.False(UIManager.Instance.IsOpened<HarvestSubmitUI>());
                Assert.Equal(6, User.Instance.GetItemCount(Wheat));

                // the result screen fetches the final rankings
                UIManager.Instance.CloseAll();
                Farm.Farm.Instance.EventBoard.OnClick();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<HarvestResultUI>(), 100));
                var result = UIManager.Instance.Get<HarvestResultUI>();
                EngineLoop.RunFrames(2);
                Assert.Equal(L.Get("Event.Rank.NotYet"), result.LabelRankWorld.text);
                result.OnToggleTab(Tab("Ranking"));
                Assert.True(EngineLoop.RunUntil(() => result.LabelRankWorld.text == L.Get("Harvest.Result.NoScore"), 1000));
                Assert.False(result.LabelLoadError.gameObject.activeSelf);
                Assert.True(result.LabelNoGroup.gameObject.activeSelf);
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

                Farm.Farm.Instance.EventBoard.OnClick();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CoworkInfoUI>(), 100));
                var info = UIManager.Instance.Get<CoworkInfoUI>();
                EngineLoop.RunFrames(2);
                Assert.Equal(L.Format("Event.Rank", "12"), info.LabelRank.text);
                info.OnToggleTab(Tab("Ranking"));
                Assert.True(EngineLoop.RunUntil(() => User.Instance.CurrentCowork.Rank == 0, 1000));
                Assert.Equal(L.Get("Harvest.Result.NoScore"), info.LabelRank.text);
            }
        }

        // The stand-in's polling tells no event and drops the current one: it has come when the marked one is gone.
        private static void WaitFirstPolling()
        {
            User.Instance.CurrentHarvest = new HarvestInfo();
            Assert.True(EngineLoop.RunUntil(() => User.Instance.CurrentHarvest == null, 1000));
        }


        // A tab of the screen, chosen.
        private static GameObject Tab(string name)
        {
            var tab = new GameObject(name);
            tab.AddComponent<UIToggle>().value = true;
            return tab;
        }
    }
}
