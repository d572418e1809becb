/*
 * Login response holding the user ID, session ID and server time.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Melvator.Response
{
	public class ResponseLogin : ResponseBase
	{
		public string UserId { get;set;}
		public string SessionId { get;set;}
		public long ServerTime { get;set; }
		/// <summary>
		/// Omitted from serialized JSON when it equals the declared default of 0; a missing key
		/// also leaves it at 0.
		/// </summary>
		[DefaultValue(0)]
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public long RemainBlockedTime { get;set;}

		public ResponseLogin() : base() {}
	}
}
