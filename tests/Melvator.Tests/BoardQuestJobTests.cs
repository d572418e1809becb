using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class BoardQuestJobTests
    {
        private const string Money = "10100000";
        private const string Wheat = "20100010";
        private const string Corn = "20100020";

        [Fact]
        public void OrdersAreDeliveredDiscardedAndRewardedByAimit()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                // the order board's two orders: two of the player's ten wheat, and sixty corn of which it has six
                User.Instance.BoardQuest["0"] = Order(Wheat, 2, 30, 5);
                User.Instance.BoardQuest["1"] = Order(Corn, 60, 200, 40);
                var board = BuildBoard();

                // the wheat order is delivered: Aimit flies off with it and keeps its reward
                Touch(board);
                var ui = UIManager.Instance.Get<BoardQuestUI>();
                Assert.NotNull(ui);
                var slot = ui.Quests[0].GetComponent<BoardQuestSlot>();
                var delivered = User.Instance.BoardQuest["0"];
                Assert.True(slot.IsComplete);
                slot.SelectQuest();
                ui.Complete();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.BoardQuestClearCount == 1, 1000));
                Assert.Equal(8, User.Instance.GetItemCount(Wheat));
                Assert.Equal(30, User.Instance.BoardQuestAuxiliary.Reward.GameMoney);
                Assert.NotSame(delivered, User.Instance.BoardQuest["0"]); // a new order in its place
                Assert.False(UIManager.Instance.IsOpened<BoardQuestUI>());

                // back from the delivery, Aimit hands the reward over when touched
                var aimit = Farm.Farm.Instance.aimit;
                Assert.True(aimit.isMoving);
                Assert.True(EngineLoop.RunUntil(() => !aimit.isMoving, 2000));
                int money = User.Instance.GetCurrency(Money);
                aimit.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.BoardQuestAuxiliary.Reward == null, 1000));
                Assert.Equal(money + 30, User.Instance.GetCurrency(Money));

                // the corn order lacks 54 corn, for 54 cash: the player's 50 lead to the cash shop
                Touch(board);
                ui.Quests[1].GetComponent<BoardQuestSlot>().SelectQuest();
                ui.Complete();
                var cashUi = UIManager.Instance.Get<BoardQuestCashUI>();
                Assert.NotNull(cashUi);
                Assert.Equal("54", cashUi.LabelCash.text);
                cashUi.OnOk();
                Assert.True(UIManager.Instance.IsOpened<CashShopUI>());
                Assert.Equal(6, User.Instance.GetItemCount(Corn));
                UIManager.Instance.CloseAll();

                User.Instance.Info.FreeCash += 50; // cash bought in the shop
                int cash = User.Instance.Info.Cash;
                Touch(board);
                ui.Quests[1].GetComponent<BoardQuestSlot>().SelectQuest();
                ui.Complete();
                UIManager.Instance.Get<BoardQuestCashUI>().OnOk();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.BoardQuestClearCount == 2, 1000));
                Assert.Equal(0, User.Instance.GetItemCount(Corn));
                Assert.Equal(cash - 54, User.Instance.Info.Cash);
                Assert.Equal(200, User.Instance.BoardQuestAuxiliary.Reward.GameMoney);

                // a discarded order is replaced after ten minutes, or at once for their price; the first touch on the
                // price only warns
                Touch(board);
                slot.SelectQuest();
                ui.Discard();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.BoardQuest["0"].DeletedAt > 0, 1000));
                Assert.True(slot.IsDeleted);
                Assert.True(ui.BuyObj.activeSelf);
                Assert.Equal("10", ui.LabelCash.text);
                cash = User.Instance.Info.Cash;
                ui.Buy();
                Assert.True(FarmUI.Instance.IsCashUsageAlerted);
                EngineLoop.RunFrames(10);
                Assert.True(User.Instance.BoardQuest["0"].DeletedAt > 0);
                ui.Buy();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.BoardQuest["0"].DeletedAt == 0, 1000));
                Assert.Equal(cash - 10, User.Instance.Info.Cash);
                Assert.True(EngineLoop.RunUntil(() => !slot.IsDeleted, 100));
            }
        }

        private static BoardQuestModel Order(string itemId, int count, int gameMoney, int exp)
        {
            return new BoardQuestModel
            {
                NameKey1 = 1,
                NameKey2 = 1,
                Orders = new List<BoardQuestOrderModel> { new BoardQuestOrderModel { DataId = itemId, Count = count } },
                RewardGameMoney = gameMoney,
                RewardExp = exp,
            };
        }

        // What the host's scene (example/Scene.cs) doesn't give the board and Aimit yet: the board's touch handler and
        // Aimit's flight paths; and the board screen's prefab holds a slot for each order.
        private static GameObject BuildBoard()
        {
            var farm = Farm.Farm.Instance;
            var prefab = Assets.Load<GameObject>("UI/Prefab/UI/BoardQuestUI.prefab");
            var screen = prefab.GetComponent<BoardQuestUI>();
            var quests = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                var slot = new GameObject(i.ToString());
                slot.transform.SetParent(prefab.transform, false);
                slot.AddComponent<BoardQuestSlot>().ui = screen;
                quests.Add(slot.transform);
            }
            screen.Quests = quests.ToArray();
            return farm.Board;
        }

        // A tap on a farm object: NGUI sends the press, then the click; the object opens its screen when its touch
        // animation has played.
        private static void Touch(GameObject target)
        {
            target.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
            target.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            EngineLoop.RunFrames(20);
        }
    }
}
