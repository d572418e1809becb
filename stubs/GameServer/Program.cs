// Stand-in for the game server: a plain HTTP server on 127.0.0.1 that lets the client run.
// It serves data/config/* and data/Data/* by their paths, and answers the packets of the client's
// NetworkBehaviour (POST /Request): Login, RequestGuestAccessKey, FirstSync, DataCheckInfo, the pollings,
// Reconnect, follow/unfollow and the sticker list (none yet) get what the client needs; where the client reads the fields of
// another answer (market, roadside shop, ads, recommendations, letters, gacha, harvest, rankings, New Year, NPC quests),
// they are made from the request and the master data; every other request gets Result OK and an empty response of the
// type that the action's [ActionInfo] names. It keeps nothing but the sessions it hands out (with the client's version);
// the game rules stay in the client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Melvator;
using Melvator.Attribute;
using Melvator.Data;
using Melvator.GameAction;
using Melvator.GameAction.Event;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using EventInfo = Melvator.Struct.EventInfo;
using Timer = Melvator.Util.Timer;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 6601;
            string dataPath = args.Length > 1 ? Path.GetFullPath(args[1]) : Server.FindDataPath();
            UnityEngine.Application.persistentDataPath = dataPath;
            var server = new Server(port, dataPath);
            server.Start();
            Console.WriteLine("GameServer on {0}, data {1}", server.BaseUrl, dataPath);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class Server
    {
        private readonly Dictionary<string, string> userIdBySession = new Dictionary<string, string>();
        private readonly Dictionary<string, int> clientVersionBySession = new Dictionary<string, int>();
        private readonly Dictionary<RequestType, Type> responseTypes;
        private readonly string dataPath;
        private readonly HttpListener listener = new HttpListener();
        private static readonly byte[] BlankImage = new UnityEngine.Texture2D(1, 1).EncodeToPNG();

        public Server(int port, string dataPath)
        {
            this.dataPath = dataPath;
            this.BaseUrl = string.Format("http://127.0.0.1:{0}", port);

            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                Converters = new List<JsonConverter>
                {
                    new ObscuredIntConvert(), new ObscuredLongConvert(), new ObscuredUIntConvert(),
                    new ObscuredFloatConvert(), new ObscuredBoolConvert(), new ObscuredStringConvert(),
                },
            };
            this.responseTypes = typeof(ActionBase).Assembly.GetTypes()
                .Select(t => t.GetCustomAttribute<ActionInfoAttribute>(false))
                .Where(a => a != null)
                .GroupBy(a => a.RequestType)
                .ToDictionary(g => g.Key, g => g.First().ResultType);
            this.listener.Prefixes.Add(this.BaseUrl + "/");
        }

        public string BaseUrl { get; private set; }

        public void Start()
        {
            this.listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            this.listener.Close();
        }

        private void Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                try
                {
                    lock (this.userIdBySession)
                    {
                        this.Handle(context);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        public static string FindDataPath()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "data");
                    if (Directory.Exists(Path.Combine(candidate, "config")))
                    {
                        return candidate;
                    }
                }
            }
            throw new DirectoryNotFoundException("data/ with config/ not found; pass it as the second argument");
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            Console.WriteLine("{0} {1}", context.Request.HttpMethod, path);
            if (context.Request.HttpMethod == "POST" && path == NetworkBehaviour.RequestPath)
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                var packet = JsonConvert.DeserializeObject<RequestPacket>(body);
                string sessionId = context.Request.Headers[NetworkBehaviour.SessionHeader];
                var responses = packet.Requests.Select(r => new BatchedResponse
                {
                    PacketNumber = r.PacketNumber,
                    ResponseJson = JsonConvert.SerializeObject(Answer(r, sessionId)),
                }).ToList();
                Write(context, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(responses)));
                return;
            }

            if (context.Request.HttpMethod == "GET" && path.StartsWith("/Cache/"))
            {
                Write(context, BlankImage);
                return;
            }

            string file = Path.GetFullPath(Path.Combine(this.dataPath, path.TrimStart('/')));
            if (context.Request.HttpMethod == "GET" && file.StartsWith(this.dataPath) && File.Exists(file))
            {
                Write(context, File.ReadAllBytes(file));
                return;
            }
            context.Response.StatusCode = 404;
        }

        // The events' banners, cache files that the client fetches at the start: there is no art, so each is a blank image.
        private List<FileCacheInfo> EventBanners()
        {
            var names = EventConstData.Instance.HarvestSetting.Values.SelectMany(x => new[] { KeyCombineHelper.GetKeyHarvestBannerTop(x.Id), KeyCombineHelper.GetKeyHarvestBannerMain(x.Id) })
                .Concat(EventConstData.Instance.CoworkSetting.Values.Select(x => KeyCombineHelper.GetKeyCoworkBannerMain(x.Id)));
            return names.Select(name => new FileCacheInfo { Name = name, Url = this.BaseUrl + "/Cache/" + name, ETag = "blank", Size = BlankImage.Length }).ToList();
        }

        private static void Write(HttpListenerContext context, byte[] bytes)
        {
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private ResponseBase Answer(BatchedRequest request, string sessionId)
        {
            ResponseBase response = NetworkBehaviour.CreateResponse(this.responseTypes[request.RequestType], ResultType.OK);
            string userId;
            this.userIdBySession.TryGetValue(sessionId ?? string.Empty, out userId);
            switch (request.RequestType)
            {
                case RequestType.RequestGuestAccessKey:
                    ((ResponseGuestAccessKey)response).GuestAccessKey = Guid.NewGuid().ToString("N");
                    break;
                case RequestType.Login:
                    var social = JsonConvert.DeserializeObject<SocialInfo>(request.Paramaters["SocialInfo"]);
                    var login = (ResponseLogin)response;
                    login.UserId = string.Format("{0}:{1}", social.SocialType, social.Uid);
                    login.SessionId = Guid.NewGuid().ToString("N");
                    login.ServerTime = Timer.GetTimestamp();
                    this.userIdBySession[login.SessionId] = login.UserId;
                    this.clientVersionBySession[login.SessionId] = JsonConvert.DeserializeObject<AppVersion>(request.Paramaters["AppVersion"]).Version;
                    break;
                case RequestType.FirstSync:
                    if (userId == null)
                    {
                        return NetworkBehaviour.CreateResponse(this.responseTypes[request.RequestType], ResultType.NotExistsUser);
                    }
                    var firstSync = (ResponseFirstSync)response;
                    firstSync.UserSchema = NewPlayer.Create(userId, this.clientVersionBySession[sessionId]);
                    firstSync.Assets = "{}";
                    firstSync.AssetsServerURL = this.BaseUrl + "/Assets";
                    firstSync.HarvestInfo = new EventInfo();
                    firstSync.EventCoworkInfo = new EventInfo();
                    firstSync.CacheFiles = this.EventBanners();
                    firstSync.GiftBox = new Dictionary<long, GiftInfo>();
                    firstSync.DecoIds = new List<string>();
                    firstSync.SearchCode = userId.GetHashCode().ToString("X8");
                    break;
                case RequestType.DataCheckInfo:
                    var hashes = JsonConvert.DeserializeObject<Dictionary<string, MasterFileInfo>>(request.Paramaters["MasterDataHashInfo"]) ?? new Dictionary<string, MasterFileInfo>();
                    var dataInfo = (ResponseDataInfo)response;
                    dataInfo.UpdateFiles = new Dictionary<string, FileCacheInfo>();
                    foreach (string file in Directory.GetFiles(Path.Combine(this.dataPath, "Data"), "*.qlt"))
                    {
                        string name = Path.GetFileName(file);
                        string text = File.ReadAllText(file);
                        string hash = ResourceHelper.GetMd5Hash(text);
                        MasterFileInfo local;
                        if (!hashes.TryGetValue(name, out local) || local.hash != hash)
                        {
                            dataInfo.UpdateFiles[name] = new FileCacheInfo { Name = name, Url = string.Format("{0}/Data/{1}", this.BaseUrl, name), ETag = hash, Size = text.Length };
                        }
                    }
                    break;
                case RequestType.FirstPolling:
                    var firstPolling = (ResponseFirstPolling)response;
                    firstPolling.ServerTime = Timer.GetTimestamp();
                    break;
                case RequestType.Market_Refresh:
                    var market = (ResponseMarketList)response;
                    market.MarketList = MarketOffers().Select(x => MarketSlot(x, false)).ToList();
                    market.MarketRefreshedTime = Timer.GetTimestamp();
                    break;
                case RequestType.Market_BuySlot:
                    // the client reads the new slot (ResponseMarket): one of the market's goods, drawn
                    var marketSlot = (ResponseMarket)NetworkBehaviour.CreateResponse(typeof(ResponseMarket), ResultType.OK);
                    var offers = MarketOffers();
                    marketSlot.MarketSlot = MarketSlot(offers[new Random().Next(offers.Count)], true);
                    return marketSlot;
                case RequestType.UserShop_List:
                    // a friend's shop has the free slots of the data; the stand-in keeps no goods of anyone, so no buyers
                    var shopList = (ResponseUserShopList)response;
                    shopList.buyingUserInfo = new Dictionary<string, UserPartInfo>();
                    if (!string.IsNullOrEmpty(JsonConvert.DeserializeObject<string>(request.Paramaters["VisitingUserId"])))
                    {
                        shopList.UserShopSlotCount = NewPlayer.FreeShopSlots();
                    }
                    break;
                case RequestType.UserShop_Sell:
                    // the slot with the goods put on sale
                    var sell = (ResponseUserShopList)response;
                    sell.UpdateShopSlot = new UserShopModel
                    {
                        SlotIndex = JsonConvert.DeserializeObject<int>(request.Paramaters["Index"]),
                        ItemID = JsonConvert.DeserializeObject<string>(request.Paramaters["ItemID"]),
                        Quantity = JsonConvert.DeserializeObject<int>(request.Paramaters["Quantity"]),
                        Price = JsonConvert.DeserializeObject<int>(request.Paramaters["Price"]),
                        EntryAt = Timer.GetTimestamp(),
                    };
                    if (JsonConvert.DeserializeObject<bool>(request.Paramaters["IsAdvertise"]))
                    {
                        sell.UserLastAdvertiseAt = Timer.GetTimestamp();
                    }
                    break;
                case RequestType.Advertisement_Refresh:
                    // no other shops to advertise; the instant refresh costs its price
                    var ads = (ResponseRefreshAdvertisement)response;
                    ads.advertisements = new List<AdvertiseInfo>();
                    ads.servertime = Timer.GetTimestamp();
                    if (JsonConvert.DeserializeObject<bool>(request.Paramaters["IsInstantRefresh"]))
                    {
                        ads.SpendCash = SettingData.GetSettingValueAsInteger("PamphletRefreshCost", 2);
                    }
                    break;
                case RequestType.Polling:
                    var polling = (ResponsePolling)response;
                    polling.ServerTime = Timer.GetTimestamp();
                    polling.HarvestInfo = new EventInfo();
                    polling.CoworkInfo = new EventInfo();
                    break;
                case RequestType.Friend_Follow:
                case RequestType.Friend_Unfollow:
                    var follow = (ResponseFollowChange)response;
                    follow.IsFollow = request.RequestType == RequestType.Friend_Follow;
                    follow.UpdateFriendUserId = JsonConvert.DeserializeObject<string>(request.Paramaters[follow.IsFollow ? "NewFollowUserId" : "UnfollowUserId"]);
                    break;
                // the friends recommended and the senders of gift-coin letters: the users that the data knows
                case RequestType.Friend_Recommend:
                    ((ResponseUserPartInfoList)response).InfoList = this.NpcFarms().Values.ToList();
                    break;
                case RequestType.GiftLetter_Fetch:
                    ((ResponseGiftCoinLetterList)response).UserInfoList = this.NpcFarms();
                    break;
                // a gacha draw: a weighted pick from the gacha's items
                case RequestType.Gacha_Buy:
                    var buy = (ResponseGachaBuy)response;
                    var gacha = ConstData.Instance.Gacha[JsonConvert.DeserializeObject<string>(request.Paramaters["DataId"])];
                    bool free = JsonConvert.DeserializeObject<GachaBuyType>(request.Paramaters["Type"]) == GachaBuyType.Free;
                    GachaItemData drawn = Draw(gacha, free ? gacha.SrareWeightFree : gacha.SrareWeight, free ? gacha.RareWeightFree : gacha.RareWeight, free ? gacha.NormalWeightFree : gacha.NormalWeight);
                    buy.FacilityId = drawn.DataId;
                    buy.Count = drawn.Count;
                    break;
                case RequestType.Gacha_BuyMany:
                    var buyMany = (ResponseGachaBuyMany)response;
                    var gachaMany = ConstData.Instance.Gacha[JsonConvert.DeserializeObject<string>(request.Paramaters["GachaId"])];
                    buyMany.FacilityIds = new List<string>();
                    buyMany.Counts = new List<int>();
                    // the last draw of the row (the better odds) comes first: the result screen shows the first one large
                    for (int i = gachaMany.ManyCount - 1; i >= 0; i--)
                    {
                        int srare = gachaMany.SrareWeightMany[i];
                        int rare = gachaMany.RareWeightMany[i];
                        GachaItemData item = Draw(gachaMany, srare, rare, 100 - srare - rare);
                        buyMany.FacilityIds.Add(item.DataId);
                        buyMany.Counts.Add(item.Count);
                    }
                    break;
                case RequestType.SeveralRank_FetchResult:
                    ((ResponseSeveralRankResult)response).List = new List<SeveralRankResultInfo>();
                    break;
                case RequestType.Harvest_Submit:
                    HarvestSubmit(request, (ResponseEventHarvestSubmit)response);
                    break;
                case RequestType.Harvest_FetchRanking:
                case RequestType.Cowork_FetchRanking:
                    // nobody is ranked: the stand-in keeps no players
                    var ranking = (ResponseEventHarvestRanking)response;
                    ranking.GroupUserInfo = new List<EventUserPartInfo>();
                    ranking.WorldUserInfo = new List<EventUserPartInfo>();
                    break;
                case RequestType.NewYear_GetReward:
                    // the reward drawn from EventNewYearWeight; the characters left are the player's, which the stand-in doesn't keep
                    var newYear = (ResponseEventNewYear)response;
                    var draw = new WeightedSelector<EventNewYearWeightData>();
                    foreach (EventNewYearWeightData weight in EventConstData.Instance.EventNewYearWeight.Values)
                    {
                        draw.Add(weight, weight.Weight);
                    }
                    EventNewYearWeightData reward = draw.Select();
                    newYear.Reward = new DataInfo { ObjectType = reward.RewardType, DataId = reward.RewardId, Count = reward.RewardCount };
                    newYear.EventNewYear = new Dictionary<int, int>();
                    break;
                case RequestType.NpcQuest_PartlyComplete:
                    // the visitor's quest as far as the request tells: the box delivered. The stand-in keeps no quest, so
                    // the other boxes (as many as a quest can have by NpcQuestDetailData) are not known to be delivered.
                    var npcQuest = (ResponseNpcQuest)response;
                    int boxIndex = JsonConvert.DeserializeObject<int>(request.Paramaters["BoxIndex"]);
                    int boxCount = Math.Max(boxIndex + 1, ConstData.Instance.NpcQuestDetail.Max(x => x.Value.Box.Count) + 2);
                    npcQuest.NpcQuest = new NpcQuestModel { Id = JsonConvert.DeserializeObject<int>(request.Paramaters["QuestId"]) };
                    for (int i = 0; i < boxCount; i++)
                    {
                        npcQuest.NpcQuest.Box.Add(new BoxInfo(string.Empty, 0) { Completed = i == boxIndex });
                    }
                    break;
                case RequestType.Reconnect:
                    var reconnect = (ResponseReconnect)response;
                    reconnect.ServerTime = Timer.GetTimestamp();
                    reconnect.SessionId = sessionId;
                    break;
            }
            return response;
        }

        // The points of the crops handed in, as the festival's data counts them (the boost decorations on the farm are
        // the player's, which the stand-in doesn't keep), and the EP rewards they reach from none before.
        private static void HarvestSubmit(BatchedRequest request, ResponseEventHarvestSubmit submit)
        {
            var eventInfo = JsonConvert.DeserializeObject<EventInfo>(request.Paramaters["EventInfo"]);
            var items = JsonConvert.DeserializeObject<List<DataInfo>>(request.Paramaters["Items"]);
            BonusInfo submitInfo;
            BonusInfo boostDecoInfo;
            List<EPInfo> points = Melvator.Util.Event.GetEP(null, items, eventInfo.Number, out submitInfo, out boostDecoInfo);
            submit.SubmitInfo = submitInfo;
            submit.BoostDecoInfo = boostDecoInfo;
            submit.EPInfo = new EPDetail { EPBasic = points.Sum(x => x.EPBasic), EPSubmit = points.Sum(x => x.EPSubmit), EPBoostDeco = points.Sum(x => x.EPBoostDeco) };
            submit.EP = submit.EPInfo.GetEPTotal();
            submit.SubmitItemCount = items.Sum(x => x.Count);
            foreach (HarvestEPRewardData reward in EventConstData.Instance.HarvestEPReward.Values.Where(x => x.EventId == eventInfo.Number && x.NeedEP <= submit.EP).OrderBy(x => x.NeedEP))
            {
                submit.EPInfo.Rewards.Add(new DataInfo { ObjectType = reward.RewardType, DataId = reward.RewardId, Count = reward.RewardCount });
            }
        }

        // The users that the data knows: the NPC farms, with their names from the NPC texts.
        private Dictionary<string, UserPartInfo> NpcFarms()
        {
            var names = JObject.Parse(File.ReadAllText(Path.Combine(this.dataPath, "Data", "NPC.qlt")))["en"];
            return ConstData.Instance.FarmNpc.Values.ToDictionary(npc => npc.Id, npc => new UserPartInfo
            {
                UserId = npc.Id,
                Level = npc.Level,
                ProfileUrl = npc.ProfileUrl,
                Name = (string)names["NPC." + npc.Id],
            });
        }

        // A capsule of the gacha: its rarity by the weights, then one of the gacha's items of that rarity by theirs.
        private static GachaItemData Draw(GachaData gacha, int srareWeight, int rareWeight, int normalWeight)
        {
            var rarities = new WeightedSelector<RarityType>();
            rarities.Add(RarityType.Srare, srareWeight);
            rarities.Add(RarityType.Rare, rareWeight);
            rarities.Add(RarityType.Normal, normalWeight);
            RarityType rarity = rarities.Select();
            var items = new WeightedSelector<GachaItemData>();
            foreach (GachaItemData item in ConstData.Instance.GachaItem.FindAll(x => x.GachaId == gacha.Id && x.Rarity == rarity))
            {
                items.Add(item, item.Weight);
            }
            return items.Select();
        }

        // What the NPC market sells: the tools and the expansion materials, so many of each as an NPC offers (NpcMin).
        private static List<ItemData> MarketOffers()
        {
            return ConstData.Instance.Item.FindAll(x => (x.Type == ItemType.Logging || x.Type == ItemType.LandExpansionMaterial || x.Type == ItemType.StorageExpansionMaterial) && x.GameMoneyDefault > 0 && x.NpcMin > 0);
        }

        // A slot of the market: so many of the item as an NPC offers, at the data's price.
        private static MarketModel MarketSlot(ItemData item, bool isPaid)
        {
            return new MarketModel { Data = new DataInfo { ObjectType = ObjectType.Item, DataId = item.Id, Count = item.NpcMin }, Price = item.GameMoneyDefault * item.NpcMin, IsPaid = isPaid };
        }
    }
}
