/*
 * Advertisement refresh response with a list of AdvertiseInfo and a long servertime, both named in
 * lower case.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseRefreshAdvertisement : ResponseBase
	{
		public List<AdvertiseInfo> advertisements { get;set; }
		public long servertime{ get;set; }

		public ResponseRefreshAdvertisement() : base() {}
	}
}
