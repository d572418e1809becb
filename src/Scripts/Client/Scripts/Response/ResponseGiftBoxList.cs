/*
 * Carries gift box entries and data entries, each keyed by a long ID, plus a count held in a
 * public field rather than a property.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseGiftBoxList : ResponseBase
	{

		public ResponseGiftBoxList() : base() {
			
		}

		public Dictionary<long, GiftInfo> UpdateGiftBox { get;set; }
		public Dictionary<long, DataInfo> RandomBoxData { get;set; }
        public int AddHappySecondCount;
    }
}
