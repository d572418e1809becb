/*
 * Player profile and account totals: name and comment, level and exp, game money, free and paid
 * cash, tickets and payment history, saved as JSON. Many fields use DefaultValue plus
 * DefaultValueHandling.Ignore, so zero, false or "" values are left out of the output. The exp-cap
 * helpers look up ConstData.Instance.Player by level. Cash is a derived total that is never saved.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Melvator.Data;
using Melvator.Types;
using System.Collections.Generic;
using System.ComponentModel;

namespace Melvator.Model
{
    public class UserInfoModel
    {
        public UserInfoModel()
        {
            Name = string.Empty;
            Comment = string.Empty;
            ProfileUrl = string.Empty;
            JoinAt = 0;

            Level = 1;
            Exp = 0;
            GameMoney = 0;
            FreeCash = 0;
            PaidCash = 0;
            FairyDrop = 0;
            GachaTicket = 0;
            SlotTicket = 0;

            GiftCoin = 0;
            MelvatorPoint = new Dictionary<string, int>();
            LastBoardQuestAt = 0;
            LastPurchaseCashAt = 0;
            PurchaseAmount = 0;
            FirstPaidAt = 0;
            LastPaidAt = 0;
            TotalPaymentCount = 0;
            BlockedAt = 0;
            BlockedReason = string.Empty;
        }

        /// <summary>
        /// The ObscuredString and ObscuredInt properties carry no DefaultValue attributes, so they
        /// are written every time.
        /// </summary>
        public ObscuredString Name { get; set; }
        public ObscuredString Comment { get; set; }
        public ObscuredString ProfileUrl { get; set; }
        public long JoinAt { get; set; }
        public ObscuredInt Level { get; set; }
        public ObscuredInt Exp { get; set; }
        public ObscuredInt GameMoney { get; set; }

        public ObscuredInt FreeCash { get; set; }
        public ObscuredInt PaidCash { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long FirstPaidAt { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long LastPaidAt { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public long TotalPaymentCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int FairyDrop { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int GachaTicket { get; set; } // 뽑기 기계 티켓

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int SlotTicket { get; set; } // 슬롯 머신 티켓

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int GiftCoin { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, int> MelvatorPoint { get; set; }

        // 게시판 알림 확인 여부
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public long LastBoardQuestAt { get; set; }

        // 광고 팝업 표시 여부
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public long LastAdvertiseAt { get; set; }
        
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long LastPurchaseCashAt { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PurchaseAmount { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long BlockedAt { get; set; }

        /// <summary>
        /// The constructor's "" equals this default, so an unblocked profile leaves BlockedReason
        /// out of the JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue("")]
        public string BlockedReason { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int StickerCount { get; set; }

        // 냥냥상점 보너스 티켓 수
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int CashShopBonusTicket { get; set; }

        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsProfileCustomized { get; set; }

        /// <summary>
        /// JsonIgnore keeps the derived total out of saved data, so only FreeCash and PaidCash are
        /// stored. Example: FreeCash 30 and PaidCash 70 give Cash 100.
        /// </summary>
        [JsonIgnore]
        public int Cash
        {
            get
            {
                return FreeCash + PaidCash;
            }
        }

        public int GetExpMax()
        {
            // Returns 0 when the Player table has no entry for the current level, so a caller
            // comparing Exp with this value sees a zero cap for an unknown level.
            return ConstData.Instance.Player.TryGetValue(Level, out var player) ? player.Exp : 0;
        }

        /// <summary>
        /// Same lookup as GetExpMax, but for any given level instead of the current one.
        /// </summary>
        public int GetExpMaxAtLevel(int level)
        {
            return ConstData.Instance.Player.TryGetValue(level, out var player) ? player.Exp : 0;
        }

        /// <summary>
        /// Overwrites both balances. It does not add to them, so pass the new totals.
        /// </summary>
        public void UpdateCashInfo(int freeCash, int paidCash)
        {
            FreeCash = freeCash;
            PaidCash = paidCash;
        }
    }
}
