using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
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
    public class GiftBoxJobTests
    {
        private const string Axe = "20700010";
        private const string GiftCoin = "10500000";
        private const string Bench = "70001";
        private static readonly UserPartInfo Sender = new UserPartInfo { UserId = "GUEST:sender", Name = "Sender", Level = 5 };

        [Fact]
        public void GiftCoinLetterIsReadAndAcceptedAtTheMailbox()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var user = User.Instance;
                // a letter with gift coins from the NPC farm that helped the player (the server's list of letters)
                user.GiftCoinList = new List<GiftCoinInfo> { new GiftCoinInfo { UserId = "100000001", CoinAmount = 30, LetterIdx = 1, ReceivedAt = Timer.GetTimestamp() } };
                int coins = user.GetCurrency(GiftCoin);

                // the mailbox is touched (pressed, let go, clicked): the post opens and fetches the letters' senders
                var mailbox = Farm.Farm.Instance.PostMail;
                mailbox.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
                mailbox.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
                mailbox.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<PostUI>(), 100));
                var page = UIManager.Instance.Get<PostUI>().LeftPage;
                Assert.True(EngineLoop.RunUntil(() => page.LabelCoinAmount.text == "30", 200));
                Assert.True(page.LetterSlot.activeSelf);
                Assert.Equal(L.Format("Label.GiftCoinLetter.Name", L.Get("NPC.100000001")), page.LabelSenderName.text);
                Assert.Equal("30", page.LabelCoinAmount.text);
                Assert.False(UIManager.Instance.IsOpened<CommonUI>());

                // its coins are taken: the letter is gone and the post shows the new count
                TestFarm.Press(page.BtnReceive.gameObject);
                Assert.True(EngineLoop.RunUntil(() => page.EmptySlot.activeSelf, 200));
                Assert.Equal(coins + 30, user.GetCurrency(GiftCoin));
                Assert.Empty(user.GiftCoinList);
                Assert.Equal((coins + 30).ToString(), UIManager.Instance.Get<PostUI>().LabelGiftCoin.text);
                EngineLoop.RunFrames(30);
                Assert.False(UIManager.Instance.IsOpened<CommonUI>());
            }
        }

        [Fact]
        public void GiftBoxListsItsGiftsAndRefusesOnesThatDoNotFit()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenGiftBox(server);

                // the storage (50 places) is full (a long way)
                User.Instance.EarnItem("20400010", 50 - User.Instance.Warehouse[Define.StorageId].GetTotalCount(), true);
                int axes = User.Instance.GetItemCount(Axe);

                // a gift that a player sent is not one of the user gifts' tab (GiftType.User) but of the other one
                Assert.Equal(L.Format("GiftBoxCount", 1), ui.labelCount.text);
                var slot = Assert.Single(Slots(ui));
                Assert.Equal(string.Format("[Sender] {0}x2", L.Item(Axe)), slot.LabelName.text);
                TestFarm.Press(ui.tabs[1]);
                Assert.Empty(Slots(ui));
                TestFarm.Press(ui.tabs[2]);
                slot = Assert.Single(Slots(ui));

                // the axes don't fit: the storage's expansion is offered and nothing is asked of the server
                TestFarm.Press(slot.gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertStorageExpandUI>(), 100));
                TestFarm.Close(UIManager.Instance.Get<AlertStorageExpandUI>());
                TestFarm.Press(ui.BtnGetAll);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertStorageExpandUI>(), 100));
                Assert.Equal(axes, User.Instance.GetItemCount(Axe));
                Assert.False(User.Instance.GiftBoxList[7].IsReceived);
                Assert.True(ui.BtnGetAll.activeSelf);
            }
        }

        [Fact]
        public void GiftIsSentBackToItsSenderFromTheirFarm()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenGiftBox(server);
                var user = User.Instance;
                TestFarm.StoreDeco(Bench);

                // the sender's picture opens their info, whose button visits their farm
                TestFarm.Press(Assert.Single(Slots(ui)).transform.Find("Profile").gameObject);
                var info = UIManager.Instance.Get<PlayerInfoUI>();
                Assert.Equal("Sender", info.LabelName.text);
                TestFarm.Press(info.Btn);
                Assert.True(EngineLoop.RunUntil(() => user.IsVisiting && Farm.Farm.Instance.IsFarmLoaded && !Farm.Farm.Instance.IsMovingToOtherFarm, 5000));
                Assert.Equal(Sender.UserId, user.VisitingUserId);

                // there the gift screen's first tab lists the vegetables and fruits that may be given, and the decoration tab
                // the stored bench, which is chosen and sent
                TestFarm.Press(FarmUI.Instance.friendState.BtnGift);
                var send = UIManager.Instance.Get<GiftSendUI>();
                EngineLoop.RunFrames(5);
                var crops = send.list.GetComponentsInChildren<DataInfoSlot>();
                Assert.NotEmpty(crops);
                Assert.All(crops, slot => Assert.Equal(1, ConstData.Instance.Item[slot.DataId].EnablePresent));
                TestFarm.Press(send.transform.Find("Tabs/Deco").gameObject);
                var bench = Assert.Single(send.list.GetComponentsInChildren<DataInfoSlot>());
                Assert.Equal(Bench, bench.DataId);
                Assert.False(send.BtnSend.activeSelf);
                TestFarm.Press(bench.gameObject);
                Assert.True(bench.Selected);
                TestFarm.Press(send.BtnSend);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertUI>(), 200));
                Assert.Equal(L.Get("Alert.SendGiftSuccess"), UIManager.Instance.Get<AlertUI>().LabelText.text);
                Assert.False(UIManager.Instance.IsOpened<GiftSendUI>());
                Assert.Equal(0, user.GetFacilityStoreCount(Bench));
            }
        }

        /// <summary>
        /// The farm loaded with a gift from another player in the box (as the server's list tells); the menu opens it.
        /// </summary>
        private static GiftBoxUI OpenGiftBox(GameServerProcess server)
        {
            TestFarm.Load(server);
            Tutorial.Tutorial.Instance.ClearAll();
            User.Instance.GiftBoxList = new Dictionary<long, GiftInfo>
            {
                { 7, new GiftInfo { GiftType = GiftType.SendByUser, Name = "Sender", Uid = Sender.UserId, UserInfo = Sender, Message = "hi", CreatedAt = Timer.GetTimestamp() - 60, GiftData = new GiftDataInfo { ObjectType = ObjectType.Item, DataId = Axe, Count = 2 } } },
            };
            TestFarm.Press(TestFarm.MenuButton("BtnGift"));
            Assert.True(UIManager.Instance.IsOpened<GiftBoxUI>());
            EngineLoop.RunFrames(5);
            var ui = UIManager.Instance.Get<GiftBoxUI>();
            Assert.True(ui.BtnGetAll.activeSelf);
            return ui;
        }

        private static GiftBoxSlot[] Slots(GiftBoxUI ui)
        {
            return ui.scrollList.GetComponentsInChildren<GiftBoxSlot>();
        }
    }
}
