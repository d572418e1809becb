/*
 * Returns a list of GiftCoinInfo entries on top of the base result fields.
 */
using System.Collections.Generic;
using Melvator.Struct;


namespace Melvator.Response
{
	public class ResponseFruitTreeHelp : ResponseBase
	{
		public ResponseFruitTreeHelp()
		{
		}

		public List<GiftCoinInfo> GiftCoinList { get; set; }
	}
}
