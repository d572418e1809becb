using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Struct;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class PamphletJobTests
    {
        [Fact]
        public void NewspaperBoxShowsTheAdsAndIsRefreshedAtOnce()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var user = User.Instance;
                var box = Farm.Farm.Instance.transform.Find("NewspaperBox").gameObject;

                // it opens with the roadside shop, at level 6
                TestFarm.Touch(box);
                Assert.False(UIManager.Instance.IsOpened<PamphletUI>());
                Assert.Contains(L.Format("Tooltip.Open.RequireUserLevel", 6), StaticObjects.UIRoot.GetComponentsInChildren<FloatingMessage>().Select(x => x.text));
                user.Info.Level = 6; // the level that quests and harvests would bring

                // eight shops' ads that a fetch a minute ago brought: shown two to a page without fetching
                user.Advertisements = new List<AdvertiseInfo>();
                for (int i = 0; i < 8; i++)
                {
                    user.Advertisements.Add(new AdvertiseInfo { UserId = "friend" + i, Name = "Friend " + i, Level = 7, UserShop = new UserShopModel { ItemID = "20100010", Quantity = 2, Price = 10 } });
                }
                long fetchedAt = Timer.GetTimestamp() - 60;
                user.AdvertisementUpdatedTime = fetchedAt;
                EngineLoop.RunFrames(30);
                TestFarm.Touch(box);
                Assert.True(UIManager.Instance.IsOpened<PamphletUI>());
                var ui = UIManager.Instance.Get<PamphletUI>();
                EngineLoop.RunFrames(10);
                Assert.Equal(4, ui.book.maxPage);
                Assert.Equal(fetchedAt, user.AdvertisementUpdatedTime);
                // each page holds its two ads and nothing else that answers as a slot
                for (int page = 0; page < 4; page++)
                {
                    Assert.Equal(new[] { "Friend " + page * 2, "Friend " + (page * 2 + 1) }, ui.book.transform.Find(page.ToString()).GetComponentsInChildren<PamphletSlot>(true).Select(x => x.LabelName.text));
                }

                // the refresh button asks first, then fetches at once for its price
                int cash = user.Info.Cash;
                TestFarm.Press(ui.transform.Find("BtnRefresh").gameObject);
                var refresh = UIManager.Instance.Get<PamphletRefreshUI>();
                Assert.Equal("2", refresh.cashLabel.text);
                TestFarm.Press(refresh.transform.Find("BtnRefresh").gameObject);
                Assert.False(UIManager.Instance.IsOpened<PamphletRefreshUI>());
                Assert.True(EngineLoop.RunUntil(() => user.AdvertisementUpdatedTime > fetchedAt, 5000));
                Assert.Equal(cash - 2, user.Info.Cash);
                // the server stand-in has no shops to advertise
                Assert.Empty(user.Advertisements);
                Assert.Equal(0, ui.book.maxPage);
                Assert.True(EngineLoop.RunUntil(() => ui.CloseBtn.enabled, 10));

                TestFarm.Press(ui.CloseBtn.gameObject);
                Assert.False(UIManager.Instance.IsOpened<PamphletUI>());
            }
        }

        [Fact]
        public void PamphletWithoutTheServerShowsTheMessageAndCanBeClosed()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                User.Instance.Info.Level = 6; // the level that quests and harvests would bring
                EngineLoop.RunFrames(10);

                Define.GameServerURL = "http://127.0.0.1:1";
                TestFarm.Touch(Farm.Farm.Instance.transform.Find("NewspaperBox").gameObject);
                var ui = UIManager.Instance.Get<PamphletUI>();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 5000));
                Assert.Null(User.Instance.Advertisements);
                Assert.True(EngineLoop.RunUntil(() => ui.CloseBtn.enabled, 10));
                TestFarm.Press(ui.CloseBtn.gameObject);
                Assert.False(UIManager.Instance.IsOpened<PamphletUI>());
            }
        }
    }
}
