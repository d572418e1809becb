using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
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
                var prefab = TestScreens.Prefab<EventNewYearUI>();
                TestScreens.AddWidgets(prefab, prefab.Icon, 12);
                TestScreens.AddWidgets(prefab, prefab.LabelOwnCount, 12);
                // two of the twelve characters dropped from the decorations during the event
                User.Instance.EventNewYear = new Dictionary<int, int> { { 0, 2 }, { 5, 1 } };

                FarmUI.Instance.OnClickEventNewYear();
                Assert.True(UIManager.Instance.IsOpened<EventNewYearUI>());
                var ui = UIManager.Instance.Get<EventNewYearUI>();
                EngineLoop.RunFrames(1);
                Assert.True(UIManager.Instance.IsOpened<EventNewYearUI>());
                Assert.Equal("2" + L.Get("Unit.Count", true), ui.LabelOwnCount[0].text);
                Assert.Equal("0" + L.Get("Unit.Count", true), ui.LabelOwnCount[1].text);
                Assert.Equal(1f, ui.Icon[5].alpha);
                Assert.Equal(0.35f, ui.Icon[1].alpha);

                // ten characters are missing: refused, nothing is sent or taken
                ui.OnReward();
                Assert.True(UIManager.Instance.IsOpened<AlertUI>());
                Assert.Equal(L.Get("Event.NewYear.Reward.Failed", true), UIManager.Instance.Get<AlertUI>().LabelText.text);
                EngineLoop.RunFrames(10);
                Assert.Equal(2, User.Instance.EventNewYear[0]);
                Assert.True(UIManager.Instance.IsOpened<EventNewYearUI>());
            }
        }

        [Fact]
        public void FriendInviteCountIsShown()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();

                FarmUI.Instance.OnClickEventFriendInvite();
                Assert.True(UIManager.Instance.IsOpened<EventFriendInviteUI>());
                var ui = UIManager.Instance.Get<EventFriendInviteUI>();
                Assert.True(EngineLoop.RunUntil(() => ui.LabelCount.gameObject.activeSelf && !ui.LabelLoadingText.gameObject.activeSelf, 1000));
                Assert.Equal(L.Format("Invite.InviteCount", 0), ui.LabelCount.text);
                Assert.Equal(0, User.Instance.FriendCountByInvitedMe);
            }
        }

        [Fact]
        public void CashShopBonusEventShowsItsReward()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                TestScreens.Prefab<SpecialBonusUI>().slotPrefab.AddComponent<SpecialBonusSlot>();

                // no event open: the button does nothing
                FarmUI.Instance.OnCashShopEventBtn();
                Assert.False(UIManager.Instance.IsOpened<SpecialBonusUI>());

                // the polling tells that the cash-shop event is open for a day
                long now = Timer.GetTimestamp();
                User.Instance.EventState.Init(new List<EventStatus> { new EventStatus { Type = EventType.CashShop, StartAt = now - 3600, EndAt = now + 86400 } });
                FarmUI.Instance.OnCashShopEventBtn();
                Assert.True(UIManager.Instance.IsOpened<SpecialBonusUI>());
                var ui = UIManager.Instance.Get<SpecialBonusUI>();
                Assert.Equal(Timer.ToString(86400), ui.LabelTime.text);
                // the reward of the setting CashShopEventRewardId: an axe
                var slot = Assert.Single(ui.grid.GetComponentsInChildren<SpecialBonusSlot>());
                Assert.Equal("20700010", slot.iconItem.spriteName);
            }
        }
    }
}
