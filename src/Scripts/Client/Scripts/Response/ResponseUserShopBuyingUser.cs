/*
 * Response listing UserShopBuyingUser entries as BuyingUsers, with no attributes and an empty
 * constructor.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseUserShopBuyingUser : ResponseBase
	{
		public List<UserShopBuyingUser> BuyingUsers { get;set; }

		public ResponseUserShopBuyingUser() : base() {}
	}
}
