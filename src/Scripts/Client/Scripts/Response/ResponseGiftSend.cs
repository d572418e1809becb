/*
 * Response holding a single integer, GiftSendCountOnToday, with an empty constructor chaining to
 * the base.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseGiftSend : ResponseBase
	{

		public int GiftSendCountOnToday{ get;set;}
		
		public ResponseGiftSend() : base() {
			
		}
	}
}
