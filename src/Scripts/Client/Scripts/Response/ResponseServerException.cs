/*
 * Response carrying a single Message string; it declares no constructor, so the default one is
 * used.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;

namespace Melvator.Response
{
	public class ResponseServerException : ResponseBase
	{
		public string Message { get;set; }
		
	}
}
