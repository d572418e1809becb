using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Xunit;

namespace Melvator.Tests
{
    public class BoardQuestJobTests
    {
        private const string Money = "10100000";

        [Fact]
        public void LevelUpOrderIsDeliveredRewardedDiscardedAndBoughtBack()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var board = Farm.Farm.Instance.Board;

                // the first level-up puts the first order on the board
                Assert.Empty(User.Instance.BoardQuest);
                User.Instance.EarnExp(20);
                Assert.Equal(2, (int)User.Instance.Info.Level);
                var order = User.Instance.BoardQuest["0"];
                Assert.True(EngineLoop.RunUntil(() => board.GetComponent<BoardQuestObject>().Quests[0].activeSelf, 100));

                // its paper shows what it asks for; the player has gathered it
                TestFarm.Touch(board);
                var ui = UIManager.Instance.Get<BoardQuestUI>();
                Assert.NotNull(ui);
                var slot = ui.Quests[0].GetComponent<BoardQuestSlot>();
                TestFarm.Press(slot.gameObject);
                Assert.True(ui.Items[0].gameObject.activeSelf);
                Assert.Equal(order.Orders.Count > 1, ui.Items[1].gameObject.activeSelf);
                foreach (var item in order.Orders)
                {
                    User.Instance.EarnItem(item.DataId, item.Count, true);
                }
                Assert.True(EngineLoop.RunUntil(() => slot.IsComplete, 100));

                // delivered: Aimit flies off with it, and hands its reward over when touched back home
                TestFarm.Press(ui.BtnComplete.gameObject);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.BoardQuestClearCount == 1, 1000));
                Assert.NotSame(order, User.Instance.BoardQuest["0"]);
                Assert.False(UIManager.Instance.IsOpened<BoardQuestUI>());
                var aimit = Farm.Farm.Instance.aimit;
                Assert.True(EngineLoop.RunUntil(() => !aimit.isMoving, 2000));
                int money = User.Instance.GetCurrency(Money);
                aimit.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.BoardQuestAuxiliary.Reward == null, 1000));
                Assert.Equal(money + order.RewardGameMoney, User.Instance.GetCurrency(Money));

                // the new order is discarded: replaced after a while, or at once for cash (the first touch on the price
                // only warns)
                TestFarm.Touch(board);
                TestFarm.Press(slot.gameObject);
                TestFarm.Press(ui.BtnDelete.gameObject);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.BoardQuest["0"].DeletedAt > 0, 1000));
                Assert.True(slot.IsDeleted);
                Assert.True(ui.BuyObj.activeSelf);
                int cash = User.Instance.Info.Cash;
                int price = int.Parse(ui.LabelCash.text);
                var buy = ui.LabelCash.transform.parent.gameObject;
                TestFarm.Press(buy);
                EngineLoop.RunFrames(10);
                Assert.True(User.Instance.BoardQuest["0"].DeletedAt > 0);
                TestFarm.Press(buy);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.BoardQuest["0"].DeletedAt == 0, 1000));
                Assert.Equal(cash - price, User.Instance.Info.Cash);
                Assert.True(EngineLoop.RunUntil(() => !slot.IsDeleted, 100));
            }
        }
    }
}
