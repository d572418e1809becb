using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class SeasonalEventJobTests
    {
        [Fact]
        public void NewYearRewardNeedsEveryCharacter()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                // the New Year event is open, and two of the twelve characters dropped from the decorations during it
                OpenEvent(EventType.NewYear);
                User.Instance.EventNewYear = new Dictionary<int, int> { { 0, 2 }, { 5, 1 } };

                TestFarm.Press(Shown(FarmUI.Instance.EventNewYearModule));
                Assert.True(UIManager.Instance.IsOpened<EventNewYearUI>());
                var ui = UIManager.Instance.Get<EventNewYearUI>();
                EngineLoop.RunFrames(1);
                Assert.True(UIManager.Instance.IsOpened<EventNewYearUI>());
                Assert.Equal(12, ui.LabelOwnCount.Count);
                Assert.Equal("2" + L.Get("Unit.Count", true), ui.LabelOwnCount[0].text);
                Assert.Equal("0" + L.Get("Unit.Count", true), ui.LabelOwnCount[1].text);
                Assert.Equal(1f, ui.Icon[5].alpha);
                Assert.Equal(0.35f, ui.Icon[1].alpha);

                // ten characters are missing: refused, nothing is sent or taken
                var reward = ui.transform.Find("BtnReward").gameObject;
                TestFarm.Press(reward);
                Assert.True(UIManager.Instance.IsOpened<AlertUI>());
                Assert.Equal(L.Get("Event.NewYear.Reward.Failed", true), UIManager.Instance.Get<AlertUI>().LabelText.text);
                EngineLoop.RunFrames(10);
                Assert.Equal(2, User.Instance.EventNewYear[0]);
                Assert.True(UIManager.Instance.IsOpened<EventNewYearUI>());

                // all twelve: the server draws the reward (EventNewYearWeight) and tells the characters left
                TestFarm.Press(UIManager.Instance.Get<AlertUI>().transform.Find("Btn").gameObject);
                User.Instance.EventNewYear = Enumerable.Range(0, 12).ToDictionary(x => x, x => 1);
                TestFarm.Press(reward);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<RewardReceiveUI>(), 1000));
                Assert.Contains(UIManager.Instance.Get<RewardReceiveUI>().ItemIcon[0].spriteName, new[] { "10100000", "10400000" });
                Assert.Empty(User.Instance.EventNewYear);
                Assert.Equal("0" + L.Get("Unit.Count", true), ui.LabelOwnCount[0].text);
            }
        }

        [Fact]
        public void FriendInviteCountIsShown()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();

                OpenEvent(EventType.FriendInvite);
                TestFarm.Press(Shown(FarmUI.Instance.EventFriendInviteModule));
                Assert.True(UIManager.Instance.IsOpened<EventFriendInviteUI>());
                var ui = UIManager.Instance.Get<EventFriendInviteUI>();
                Assert.True(EngineLoop.RunUntil(() => ui.LabelCount.gameObject.activeSelf && !ui.LabelLoadingText.gameObject.activeSelf, 1000));
                Assert.Equal(L.Format("Invite.InviteCount", 0), ui.LabelCount.text);
                Assert.Equal(0, User.Instance.FriendCountByInvitedMe);
                // the page to apply for the invite rewards is on this machine's server
                Assert.StartsWith(server.Url + "/", SystemOption.FriendInviteApplyURL);
            }
        }

        [Fact]
        public void CashShopBonusEventShowsItsReward()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();

                // no event open: no button
                Assert.False(FarmUI.Instance.BtnCashShopEvent.activeSelf);

                // the polling tells that the cash-shop event is open for a day
                long end = OpenEvent(EventType.CashShop);
                TestFarm.Press(Shown(FarmUI.Instance.BtnCashShopEvent));
                Assert.True(UIManager.Instance.IsOpened<SpecialBonusUI>());
                var ui = UIManager.Instance.Get<SpecialBonusUI>();
                Assert.Equal(Timer.ToString(end - Timer.GetTimestamp()), ui.LabelTime.text);
                // the reward of the setting CashShopEventRewardId: an axe
                var slot = Assert.Single(ui.grid.GetComponentsInChildren<SpecialBonusSlot>());
                Assert.Equal("20700010", slot.iconItem.spriteName);

                // once the screen has come up, its button opens the cash shop
                Assert.False(ui.BtnOpenShop.isEnabled);
                Assert.True(EngineLoop.RunUntil(() => ui.BtnOpenShop.isEnabled, 200));
                TestFarm.Press(ui.BtnOpenShop.gameObject);
                Assert.False(UIManager.Instance.IsOpened<SpecialBonusUI>());
                Assert.True(UIManager.Instance.IsOpened<CashShopUI>());
            }
        }

        // The event open for a day, as the polling tells it (before the first one, which then shows its button): its end.
        private static long OpenEvent(EventType type)
        {
            long now = Timer.GetTimestamp();
            User.Instance.EventState.Init(new List<EventStatus> { new EventStatus { Type = type, StartAt = now - 3600, EndAt = now + 86400 } });
            return now + 86400;
        }

        // the farm's event button once the polling has shown it
        private static GameObject Shown(GameObject button)
        {
            Assert.True(EngineLoop.RunUntil(() => button.activeSelf, 1000));
            return button;
        }
    }
}
