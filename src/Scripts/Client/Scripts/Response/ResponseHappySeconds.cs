/*
 * Response bundling happy seconds updates with daily counters, a reduce time value and several
 * event fields. Every property is a plain get/set with no serialization attributes, so an absent
 * key keeps its C# default.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseHappySeconds : ResponseBase
	{
		public ResponseHappySeconds() : base() {
			
		}

		public List<HappySecondsInfo> UpdateHappySeconds {get;set;}
		public int ReduceTime { get;set; }
		public int HappySecondsRemainCountOnToday { get;set; }
		public Dictionary<string, int> HappySecondsTouchCountOnToday { get;set; }
		public string ExpandMaterialId { get;set; }
		public int EventNewYearCharacter { get;set; }
		public bool IsGetWhiteDayRandomBox { get;set; }
		public Dictionary<int, int> EventNewYear { get;set; }
	}
}
