using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Struct;
using Melvator.UI.FloatingUI;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class HappySecondsJobTests
    {
        private const string GiftCoin = "10500000";

        [Fact]
        public void HeartsFromFriendsAreReceivedFromTheDecorationAndAllAtOnce()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var user = User.Instance;

                // a flower on the farm, touched today by three friends (the polling tells the hearts received)
                string objectId = user.NewFacilityObjectId();
                var model = new FacilityModel { DataId = "70001", CreateAt = Timer.GetTimestamp() };
                model.SetColRow(12, 16, true);
                model.Activate();
                user.Facility[objectId] = model;
                for (long key = 1; key <= 3; key++)
                {
                    user.ReceivedHappySeconds[key] = new HappySecondsInfo { Key = key, FriendUserId = "friend" + key, ObjectId = objectId, ReduceTime = 60, Timestamp = Timer.GetTimestamp() };
                }
                var deco = (Deco)Farm.Farm.Instance.CreateFacility(objectId, model);
                Assert.True(EngineLoop.RunUntil(() => deco.Indicator != null, 100));
                int coins = user.GetCurrency(GiftCoin);

                // the flower's click receives one heart's gift coin
                deco.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.Equal(coins + 1, user.GetCurrency(GiftCoin));
                Assert.NotEqual(0, user.ReceivedHappySeconds[1].ReceivedAt);
                Assert.Equal(0, user.ReceivedHappySeconds[2].ReceivedAt);
                EngineLoop.RunFrames(60);

                // the receive-all button takes the rest, then goes
                StaticObjects.Instance.HappySecondsReceiveAllButton.btn.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.Equal(coins + 3, user.GetCurrency(GiftCoin));
                Assert.True(user.ReceivedHappySeconds.Values.All(x => x.ReceivedAt != 0));
                Assert.Null(deco.Indicator);
                Assert.Null(StaticObjects.Instance.HappySecondsReceiveAllButton);
                EngineLoop.RunFrames(60);

                // with no hearts left its click shows the flower's info instead
                deco.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.Equal(coins + 3, user.GetCurrency(GiftCoin));
                Assert.True(FloatingUI.Instance.DecoInfo.gameObject.activeSelf);
            }
        }
    }
}
