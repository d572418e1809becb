/*
 * Response wrapping one list of partial user info under the name FollowList, built on
 * ResponseBase.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseHelpUserPartInfoList : ResponseBase
	{
		public List<UserPartInfo> FollowList { get;set; }

		public ResponseHelpUserPartInfoList() : base() {
			
		}
	}
}
