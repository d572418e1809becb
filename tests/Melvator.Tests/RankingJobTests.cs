using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Xunit;

namespace Melvator.Tests
{
    public class RankingJobTests
    {
        [Fact]
        public void RankingIsOpenedFromTheTrophyAndFetched()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var trophy = Farm.Farm.Instance.Terrain.Facilities.Values.First(x => x.DataId == Define.TrophyId);
                // the trophy repaired (the new player's is broken; its repair takes money and time)
                User.Instance.Facility[trophy.ObjectId].Activate();

                trophy.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<SeveralRankUI>());
                EngineLoop.RunFrames(2);
                var slots = UIManager.Instance.Get<SeveralRankUI>().Grid.GetComponentsInChildren<SeveralRankSlot>();
                Assert.Equal(9, slots.Length);

                // the roadside shop's ranking opens at level 6: it stays shut
                var locked = slots[(int)Types.SeveralRankType.UserShopSell];
                Assert.True(locked.LabelRequire.gameObject.activeSelf);
                TestFarm.Press(locked.gameObject);
                Assert.False(UIManager.Instance.IsOpened<SeveralRankDetailUI>());

                // the order-board ranking is fetched: nobody is ranked yet, the player's own row shows
                TestFarm.Press(slots[(int)Types.SeveralRankType.BoardQuest].gameObject);
                Assert.True(UIManager.Instance.IsOpened<SeveralRankDetailUI>());
                Assert.False(UIManager.Instance.IsOpened<SeveralRankUI>());
                var detail = UIManager.Instance.Get<SeveralRankDetailUI>();
                Assert.True(EngineLoop.RunUntil(() => detail.MySlot.gameObject.activeSelf, 1000));
                Assert.True(detail.LabelNoList.activeSelf);
                Assert.False(detail.LabelError.activeSelf);

                TestFarm.Press(detail.BtnBack);
                Assert.True(UIManager.Instance.IsOpened<SeveralRankUI>());
                Assert.False(UIManager.Instance.IsOpened<SeveralRankDetailUI>());
            }
        }
    }
}
