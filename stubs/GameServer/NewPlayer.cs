// Stand-in for the game server: a new player made plainly from the shipped data
// (UserInitData "0" and the facilities that FarmInitData places), on the app version that its login sent.
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator;
using Melvator.Data;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace GameServer
{
    public static class NewPlayer
    {
        public static UserSchema Create(string userId, int clientVersion)
        {
            var user = new UserSchema { UserId = userId, ClientVersion = clientVersion };
            string[] social = userId.Split(new[] { ':' }, 2);
            user.SocialInfo = SocialInfo.Create((SocialType)Enum.Parse(typeof(SocialType), social[0]), social[1]);
            UserInitData init = ConstData.Instance.UserInit["0"];
            user.Info.Level = init.Level;
            user.Info.GameMoney = init.GameMoney;
            user.Status.TotalGameMoney = init.GameMoney; // the money earned in all counts the money the player starts with
            user.Info.FreeCash = init.Cash;

            foreach (string warehouseId in ConstData.Instance.Warehouse.Keys)
            {
                user.Warehouse[warehouseId] = new WarehouseModel();
            }
            foreach (CountData item in init.Items)
            {
                user.EarnItem(item.DataId, item.Count, true);
            }

            user.Obstacles = new Dictionary<string, HashSet<KeyValuePair<int, int>>>();
            long now = Timer.GetTimestamp();
            foreach (var farmInit in JsonStore.Load<FarmInitData>())
            {
                FacilityData data = ConstData.Instance.Facility[farmInit.Key];
                foreach (FarmInitPositionData position in farmInit.Value.Positions)
                {
                    if (data.Type == FacilityType.Obstacle)
                    {
                        if (!user.Obstacles.ContainsKey(data.Id))
                        {
                            user.Obstacles[data.Id] = new HashSet<KeyValuePair<int, int>>();
                        }
                        user.Obstacles[data.Id].Add(new KeyValuePair<int, int>(position.Col, position.Row));
                        continue;
                    }

                    var model = new FacilityModel { DataId = data.Id, CreateAt = now, Rotate = position.Rotate };
                    model.SetColRow(position.Col, position.Row, true);
                    if (data.Type == FacilityType.Factory)
                    {
                        model.SlotCount = SettingData.GetSettingValueAsInteger("FacilitySlotDefaultCount", 2) + (data.Id == Define.FeedFactoryId ? 1 : 0);
                    }
                    // special buildings start broken (repaired by the player); the treasure box opens for free
                    if (data.Type != FacilityType.BasicObj && data.Type != FacilityType.Treasure)
                    {
                        model.Activate();
                    }
                    user.Facility[user.NewFacilityObjectId()] = model;
                }
            }

            // the roadside shop's slots had: its rows that cost no cash (RoadSideShopUIMine offers the next row; a row's
            // FriendsCount is the following that opens the follow slot of that number)
            user.UserShopExpand = FreeShopSlots();

            user.CreateQuest();

            // its first login: the first day of its new-player weekly rewards and of the first monthly group, which the
            // farm's login-reward button takes (LoginRewardGet)
            user.LoginRewardDay = 1;
            user.LoginMonthlyRewardGroup = ConstData.Instance.LoginMonthlyReward.Min(x => x.Value.GroupNumber);
            user.LoginMonthlyRewardCount = 1;
            return user;
        }

        // The roadside shop's rows that cost no cash: the slots every player has.
        public static int FreeShopSlots()
        {
            return ConstData.Instance.RoadsideShop.Values.Count(x => x.Cash <= 0 && x.KakaoInvite <= 0);
        }
    }
}
