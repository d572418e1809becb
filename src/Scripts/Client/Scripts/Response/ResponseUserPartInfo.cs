/*
 * Response wrapping a single UserPartInfo under the lower-case property name info.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseUserPartInfo : ResponseBase
	{
		public UserPartInfo info { get;set; }

		public ResponseUserPartInfo() : base() {}
	}
}
