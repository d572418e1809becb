/*
 * Returns a list of ExpandMaterialIds strings on top of the base result fields.
 */
using System.Collections.Generic;

namespace Melvator.Response
{
	public class ResponseExpandMaterials : ResponseBase
	{
		public ResponseExpandMaterials()
		{
		}

		public List<string> ExpandMaterialIds { get; set; }
	}
}
