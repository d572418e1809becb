using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class FactoryJobTests
    {
        // the feed mill's recipe: 2 of 20100010 and 1 of 20100020 make 3 feeds in 180 seconds
        private const string Feed = "20400010";
        private const string Wheat = "20100010";
        private const string Corn = "20100020";

        [Fact]
        public void FeedIsQueuedAtTheMillCompletedForCashAndCollected()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var mill = FindMill();
                int wheat = User.Instance.GetItemCount(Wheat);
                int corn = User.Instance.GetItemCount(Corn);
                int feeds = User.Instance.GetItemCount(Feed);

                // two feeds are dragged from the mill's menu onto the mill
                mill.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(FloatingUI.Instance.menu.IsTarget(mill.ObjectId));
                Assert.Equal(new[] { Feed }, FloatingUI.Instance.menu.GetComponentsInChildren<FloatingMenuItem>().Select(x => x.ItemId));
                Queue(mill, 1);
                Queue(mill, 2);
                Assert.Equal(wheat - 4, User.Instance.GetItemCount(Wheat));
                Assert.Equal(corn - 2, User.Instance.GetItemCount(Corn));
                Assert.Equal(new[] { Feed, Feed }, mill.Model.Producing);

                // the slot's button finishes the first for cash (3 minutes left, a cash a minute): the first click only warns
                int cash = User.Instance.Info.Cash;
                var complete = FloatingUI.Instance.slot.btnComplete.gameObject;
                Assert.True(complete.activeSelf);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.Equal(cash, User.Instance.Info.Cash);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => mill.Model.Producing.Count == 1, 1000));
                Assert.Equal(cash - 3, User.Instance.Info.Cash);
                Assert.Equal(feeds + 3, User.Instance.GetItemCount(Feed));
                EngineLoop.RunFrames(10);

                // the second is made in its time; a click on the mill collects it
                mill.Model.ProducingFactoryAt[0] -= 180; // its three minutes have passed
                EngineLoop.RunFrames(70);
                mill.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => mill.Model.Producing.Count == 0, 1000));
                Assert.Equal(feeds + 6, User.Instance.GetItemCount(Feed));
                Assert.False(UIManager.Instance.IsOpened<AlertStorageExpandUI>());
            }
        }

        [Fact]
        public void MillRefusesWithoutMaterialsSlotsCashOrStorage()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var mill = FindMill();
                int wheat = User.Instance.GetItemCount(Wheat);
                mill.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);

                // one wheat is too few: the screen to buy the rest opens, nothing is queued
                User.Instance.SpendItem(Wheat, wheat - 1); // the rest of the wheat has been sown
                mill.gameObject.SendMessage("OnMenuDragOver", Feed, SendMessageOptions.RequireReceiver);
                mill.gameObject.SendMessage("OnMenuDragEnd", Feed, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<BuyResourceUI>());
                Assert.Empty(mill.Model.Producing);
                Assert.Equal(1, User.Instance.GetItemCount(Wheat));
                UIManager.Instance.CloseAll();
                User.Instance.EarnItem(Wheat, wheat - 1, true); // and harvested again

                // three slots: a fourth feed is refused with a message
                for (int i = 1; i <= 3; i++)
                {
                    Queue(mill, i);
                }
                mill.gameObject.SendMessage("OnMenuDragOver", Feed, SendMessageOptions.RequireReceiver);
                mill.gameObject.SendMessage("OnMenuDragEnd", Feed, SendMessageOptions.RequireReceiver);
                EngineLoop.RunFrames(10);
                Assert.Equal(3, mill.Model.Producing.Count);
                Assert.Equal(wheat - 6, User.Instance.GetItemCount(Wheat));
                Assert.Contains(L.Get("ResultType.NotEnoughCapacity", true), Messages());

                // no cash to finish one: the cash shop opens
                User.Instance.Info.FreeCash = 0; // the cash has been spent
                var complete = FloatingUI.Instance.slot.btnComplete.gameObject;
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<CashShopUI>());
                Assert.Equal(3, mill.Model.Producing.Count);
                UIManager.Instance.CloseAll();

                // the first is done but the storage is full: the storage's expansion is offered, the feed stays
                mill.Model.ProducingFactoryAt[0] -= 180; // its three minutes have passed
                User.Instance.EarnItem("30300040", 50 - User.Instance.GetItemCount(Feed) - User.Instance.GetItemCount("30300040") - 3, true); // the storage (50) has filled up
                mill.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                EngineLoop.RunFrames(10);
                Assert.True(UIManager.Instance.IsOpened<AlertStorageExpandUI>());
                Assert.Equal(3, mill.Model.Producing.Count);
            }
        }

        private static Factory FindMill()
        {
            return Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Factory>().First(x => x.DataId == Define.FeedFactoryId);
        }

        // the drag of the recipe from the menu passes over the mill and ends there; the mill waits for the server
        private static void Queue(Factory mill, int count)
        {
            mill.gameObject.SendMessage("OnMenuDragOver", Feed, SendMessageOptions.RequireReceiver);
            mill.gameObject.SendMessage("OnMenuDragEnd", Feed, SendMessageOptions.RequireReceiver);
            Assert.True(EngineLoop.RunUntil(() => mill.Model.Producing.Count == count, 1000));
            EngineLoop.RunFrames(10);
        }

        // the floating messages on the screen
        private static string[] Messages()
        {
            return StaticObjects.UIRoot.GetComponentsInChildren<FloatingMessage>().Select(x => x.text).ToArray();
        }
    }
}
