using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Struct;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class PamphletJobTests
    {
        [Fact]
        public void PamphletShowsTheAdsAndIsRefreshedAtOnce()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var user = User.Instance;
                // six shops' ads that a fetch a minute ago brought
                user.Advertisements = new List<AdvertiseInfo>();
                for (int i = 0; i < 6; i++)
                {
                    user.Advertisements.Add(new AdvertiseInfo { UserId = "friend" + i, Name = "Friend " + i, Level = 7, UserShop = new UserShopModel { ItemID = "20100010", Quantity = 2, Price = 10 } });
                }
                long fetchedAt = Timer.GetTimestamp() - 60;
                user.AdvertisementUpdatedTime = fetchedAt;

                // fresh enough: shown two to a page without fetching
                var ui = UIManager.Instance.Open<PamphletUI>();
                EngineLoop.RunFrames(10);
                Assert.Equal(4, ui.book.maxPage);
                Assert.Equal(fetchedAt, user.AdvertisementUpdatedTime);

                // the refresh button asks first, then fetches at once
                ui.OnRefreshClick();
                var refresh = UIManager.Instance.Get<PamphletRefreshUI>();
                Assert.True(UIManager.Instance.IsOpened<PamphletRefreshUI>());
                Assert.Equal("2", refresh.cashLabel.text);
                refresh.OnRefresh();
                Assert.False(UIManager.Instance.IsOpened<PamphletRefreshUI>());
                Assert.True(EngineLoop.RunUntil(() => user.AdvertisementUpdatedTime > fetchedAt, 5000));
                // the server stand-in has no shops to advertise
                Assert.Empty(user.Advertisements);
                Assert.Equal(0, ui.book.maxPage);
                Assert.True(EngineLoop.RunUntil(() => ui.CloseBtn.enabled, 10));

                ui.Close();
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

                Define.GameServerURL = "http://127.0.0.1:1";
                var ui = UIManager.Instance.Open<PamphletUI>();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 5000));
                Assert.Null(User.Instance.Advertisements);
                Assert.True(EngineLoop.RunUntil(() => ui.CloseBtn.enabled, 10));
                ui.Close();
                Assert.False(UIManager.Instance.IsOpened<PamphletUI>());
            }
        }
    }
}
