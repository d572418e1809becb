using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class GiftBoxJobTests
    {
        private const string Axe = "20700010";

        [Fact]
        public void GiftBoxShowsItsGiftAndRefusesOneThatDoesNotFit()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                User.Instance.GiftBoxList = new Dictionary<long, GiftInfo>
                {
                    { 7, new GiftInfo { GiftType = GiftType.User, Name = "friend", Message = "hi", CreatedAt = Timer.GetTimestamp() - 60, GiftData = new GiftDataInfo { ObjectType = ObjectType.Item, DataId = Axe, Count = 2 } } },
                };

                // the storage (50 places) is full (a long way)
                User.Instance.EarnItem("20400010", 50 - User.Instance.Warehouse[Define.StorageId].GetTotalCount(), true);
                int axes = User.Instance.GetItemCount(Axe);

                FarmUI.Instance.OnMenuGift();
                Assert.True(UIManager.Instance.IsOpened<GiftBoxUI>());
                EngineLoop.RunFrames(5);
                var ui = UIManager.Instance.Get<GiftBoxUI>();
                Assert.Equal(L.Format("GiftBoxCount", 1), ui.labelCount.text);
                Assert.True(ui.BtnGetAll.activeSelf);

                // the axes don't fit: the storage's expansion is offered and nothing is asked of the server
                ui.OnClickGetAll();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertStorageExpandUI>(), 100));
                Assert.Equal(axes, User.Instance.GetItemCount(Axe));
                Assert.False(User.Instance.GiftBoxList[7].IsReceived);
                Assert.True(ui.BtnGetAll.activeSelf);
            }
        }
    }
}
