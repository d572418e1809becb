using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class BuyResourceJobTests
    {
        private const string Wheat = "20100010";

        [Fact]
        public void MissingSeedIsBoughtForCashAndPlanted()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var fields = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Field>().ToList();
                Plant(fields[0]);
                // the rest of the wheat is sold (a long way)
                User.Instance.SpendItem(Wheat, User.Instance.GetItemCount(Wheat));
                int cash = User.Instance.Info.Cash;

                // no seed left: the field offers to buy one (its InstantCash is 1)
                fields[1].gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                fields[1].gameObject.SendMessage("OnMenuDragOver", Wheat, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<BuyResourceUI>(), 100));
                var buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.Equal("1", buy.cashLabel.text);
                Assert.Equal("x1", buy.grid.GetComponentInChildren<UILabel>().text);
                Assert.Empty(fields[1].Model.Producing);

                TestFarm.Press(buy.buyMaterialBtn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => fields[1].Model.Producing.Count > 0, 1000));
                Assert.Equal(cash - 1, User.Instance.Info.Cash);
                Assert.Equal(0, User.Instance.GetItemCount(Wheat));
                Assert.Equal(Wheat, fields[1].Model.Producing.Single());
                Assert.False(UIManager.Instance.IsOpened<BuyResourceUI>());

                // without the cash the cash shop opens instead
                EngineLoop.RunFrames(10);
                User.Instance.Info.FreeCash = 0; // the cash is spent (a long way)
                fields[2].gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                fields[2].gameObject.SendMessage("OnMenuDragOver", Wheat, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<BuyResourceUI>(), 100));
                TestFarm.Press(UIManager.Instance.Get<BuyResourceUI>().buyMaterialBtn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CashShopUI>(), 100));
                Assert.False(UIManager.Instance.IsOpened<BuyResourceUI>());
                Assert.Empty(fields[2].Model.Producing);
                Assert.Equal(0, User.Instance.GetItemCount(Wheat));
            }
        }

        private static void Plant(Field field)
        {
            field.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            field.gameObject.SendMessage("OnMenuDragOver", Wheat, SendMessageOptions.RequireReceiver);
            Assert.True(EngineLoop.RunUntil(() => field.Model.Producing.Count > 0, 1000));
            EngineLoop.RunFrames(10);
        }
    }
}
