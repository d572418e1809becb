/*
 * Holds the common result of a server call: a ResultType status plus earn and spend tallies for
 * exp, money, cash, items, currencies, event rewards, missions and board quests, which every
 * response type below inherits. Most members carry Json.NET's DefaultValueHandling.Ignore with a
 * DefaultValue, so a zero int or a null reference is left out when the object is serialized. The
 * constructor creates seven of the collections up front, while the others stay null until assigned
 * or first touched by a Set method. The Set methods add counts into their dictionaries under an
 * id, and IsError looks only at Result.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Melvator.Data;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;


namespace Melvator.Response
{
	public class ResponseBase
	{
		/// <summary>
		/// The parameterless constructor chains here, so Result starts as ResultType.Invalid until
		/// something sets it. Derived constructors call it implicitly, as do Json.NET and the
		/// implicit conversion below.
		/// </summary>
		public ResponseBase() : this(ResultType.Invalid) { }
		public ResponseBase(ResultType resultType)
		{
			Result = resultType;

			// These seven collections start empty, not null, and an empty collection does not
			// equal the null default, so they are written as an empty list or object instead of
			// being dropped. A JSON body that lacks their key leaves them empty rather than null.
			EventEarnedItem = new List<DataInfo>();
			EventSpendItem = new List<DataInfo>();

			CheckMissions = new List<MissionInfo>();

			EarnItem = new Dictionary<string, int>();
			SpendItem = new Dictionary<string, int>();

			EarnCurrency = new Dictionary<string, int>();
			SpendCurrency = new Dictionary<string, int>();
		}

		/// <summary>
		/// Result has no JSON attribute, so it is always written.
		/// </summary>
		public ResultType Result { get; set; }

		public UserSchema UserSchema { get; set; }

	    /// <summary>
	    /// With Ignore and a DefaultValue of 0, an EarnedExp of 0 is left out of the serialized
	    /// JSON; the other int fields marked the same way below behave alike.
	    /// </summary>
	    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EarnedExp { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EarnedLevel { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EarnedGameMoney { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int SpendGameMoney { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EarnedCash { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int SpendCash { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public UserInfoModel Info { get; set; }


		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int IncrExp { get; set; }


        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EventEarnedExp { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EventEarnedLevel { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, int> EarnCurrency { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, int> SpendCurrency { get; set; }

        /// <summary>
        /// Unlike EarnCurrency and SpendCurrency, the constructor does not create the two event
        /// currency dictionaries, so they stay null and are omitted from JSON until
        /// SetEventEarnCurrency or SetEventSpendCurrency first runs.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, int> EventEarnCurrency { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, int> EventSpendCurrency { get; set; }

        /// <summary>
        /// The two MelvatorPoint dictionaries are not created by the constructor and have no Set
        /// helper here, so they stay null unless assigned directly.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, int> EventEarnedMelvatorPoint { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, int> EventSpendMelvatorPoint { get; set; }


        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EventEarnedGameMoney { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EventSpendGameMoney { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EventEarnedCash { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EventSpendCash { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EventEarnedCashShopBonusTicket { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int EventSpendCashShopBonusTicket { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, int> EarnItem { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, int> SpendItem { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<DataInfo> EventEarnedItem { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<DataInfo> EventSpendItem { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<MissionInfo> CheckMissions { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public string CapacityFullWarehouseId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, BoardQuestModel> BoardQuestList { get; set; }

		/// <summary>
		/// Adds count to the running total for itemId, first creating the dictionary if a caller or
		/// a JSON null left it null. For example, SetEarnItem("a", 3) followed by SetEarnItem("a",
		/// 2) leaves "a" at 5, and a negative count lowers the total. A null itemId makes the
		/// dictionary throw. The five Set methods below repeat these steps on their own
		/// dictionaries.
		/// </summary>
		public void SetEarnItem(string itemId, int count)
		{
			if (EarnItem == null) EarnItem = new Dictionary<string, int>();

			// The ContainsKey check is needed because reading the indexer for a missing key
			// throws, so the first count for an id is stored by plain assignment.
			if (EarnItem.ContainsKey(itemId)) EarnItem[itemId] += count;
			else EarnItem[itemId] = count;
		}

		public void SetSpendItem(string itemId, int count)
		{
			if (SpendItem == null) SpendItem = new Dictionary<string, int>();

			if (SpendItem.ContainsKey(itemId)) SpendItem[itemId] += count;
			else SpendItem[itemId] = count;
		}

		public void SetEarnCurrency(string itemId, int count)
		{
			if (EarnCurrency == null) EarnCurrency = new Dictionary<string, int>();

			if (EarnCurrency.ContainsKey(itemId)) EarnCurrency[itemId] += count;
			else EarnCurrency[itemId] = count;
		}

		public void SetSpendCurrency(string itemId, int count)
		{
			if (SpendCurrency == null) SpendCurrency = new Dictionary<string, int>();

			if (SpendCurrency.ContainsKey(itemId)) SpendCurrency[itemId] += count;
			else SpendCurrency[itemId] = count;
		}

		public void SetEventEarnCurrency(string itemId, int count)
		{
			if (EventEarnCurrency == null) EventEarnCurrency = new Dictionary<string, int>();

			if (EventEarnCurrency.ContainsKey(itemId)) EventEarnCurrency[itemId] += count;
			else EventEarnCurrency[itemId] = count;
		}

		public void SetEventSpendCurrency(string itemId, int count)
		{
			if (EventSpendCurrency == null) EventSpendCurrency = new Dictionary<string, int>();

			if (EventSpendCurrency.ContainsKey(itemId)) EventSpendCurrency[itemId] += count;
			else EventSpendCurrency[itemId] = count;
		}

		/// <summary>
		/// Only a Result equal to ResultType.OK counts as success; every other ResultType value
		/// reports an error.
		/// </summary>
		public bool IsError()
		{
			return Result != ResultType.OK;
		}

		/// <summary>
		/// Lets code return a bare ResultType where a ResponseBase is expected. The object it
		/// builds is a plain ResponseBase, not a derived type. It goes through the parameterless
		/// constructor, so the seven pre-created collections exist before Result is overwritten.
		/// </summary>
		public static implicit operator ResponseBase(ResultType resultType)
		{
			return new ResponseBase {Result = resultType};
		}
	}
}
