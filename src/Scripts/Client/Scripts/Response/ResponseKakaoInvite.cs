/*
 * Response returning invited users, each mapped by string to a long value, plus gift box entries
 * keyed by long ID.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseKakaoInvite : ResponseBase
	{
		public Dictionary<string, long> InvitedKakaoUser{ get;set;}
		public Dictionary<long, GiftInfo> UpdateGiftBox{ get;set;}

		public ResponseKakaoInvite() : base() {
		}
	}
}
