/*
 * Response carrying one DataInfo value as Reward, the same type that ResponseMelvatorReward uses
 * for its reward.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseTreasureBox : ResponseBase
	{
		public DataInfo Reward { get;set; }

		public ResponseTreasureBox() : base() {}
	}
}
