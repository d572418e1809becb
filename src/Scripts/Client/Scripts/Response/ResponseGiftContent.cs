/*
 * Response carrying a gift coin amount, a daily exchange cap for the gift box, and the list of
 * DataInfo entries in the box.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseGiftContent : ResponseBase
	{
		public ResponseGiftContent() : base() {}

		public int GiftCoin { get;set; }
		public int GiftBoxExchangeMaxCountPerDay { get;set; }
		public List<DataInfo> GiftBoxContent { get;set; }
	}
}
