/*
 * Response whose only member, PremiumShopInfo, is dropped from serialized JSON when null and stays
 * null when its key is missing.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Melvator.Response
{
	public class ResponsePremiumNpc : ResponseBase
	{
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public PremiumNPCShopInfo PremiumShopInfo { get;set; }

		public ResponsePremiumNpc() : base() {}
	}
}
