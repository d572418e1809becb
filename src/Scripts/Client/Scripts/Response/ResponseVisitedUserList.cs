/*
 * Response with two lists of UserPartInfo, HappySecondsList and HelpList, both plain settable
 * properties without serialization attributes.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseVisitedUserList : ResponseBase
	{
		public List<UserPartInfo> HappySecondsList { get;set ;}
		public List<UserPartInfo> HelpList { get;set; }

		public ResponseVisitedUserList() : base() {}
	}
}
