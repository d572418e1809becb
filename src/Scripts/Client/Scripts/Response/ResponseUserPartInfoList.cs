/*
 * Response holding a plain list of UserPartInfo as InfoList, with an empty constructor chaining to
 * the base.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseUserPartInfoList : ResponseBase
	{
		public List<UserPartInfo> InfoList { get;set; }

		public ResponseUserPartInfoList() : base() {
			
		}
	}
}
