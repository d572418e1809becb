/*
 * Response type holding one map of partial user info keyed by string, in addition to whatever
 * ResponseBase contributes.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseGiftCoinLetterList : ResponseBase
	{
		
		public Dictionary<string, UserPartInfo> UserInfoList{ get;set; }

		public ResponseGiftCoinLetterList() : base() {
			
		}
	}
}
