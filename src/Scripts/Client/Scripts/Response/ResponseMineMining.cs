/*
 * Response holding the ProduceJewel list of strings; apart from a constructor that calls the base
 * one, it has no logic.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;

namespace Melvator.Response
{
	public class ResponseMineMining : ResponseBase
	{
		public ResponseMineMining() : base() {}
		public List<string> ProduceJewel{ get;set; }
    }
}
