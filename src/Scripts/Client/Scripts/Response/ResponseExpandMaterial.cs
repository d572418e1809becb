/*
 * Returns one ExpandMaterialId string on top of the base result fields.
 */
namespace Melvator.Response
{
	public class ResponseExpandMaterial : ResponseBase
	{
		public ResponseExpandMaterial()
		{
		}

		public string ExpandMaterialId { get; set; }
	}
}
