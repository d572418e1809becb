/*
 * Returns one EventNewbieInfo on top of the base result fields.
 */
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseEventNewbie : ResponseBase
	{
		public ResponseEventNewbie()
		{
		}

		public EventNewbieInfo EventNewbie { get; set; }
	}
}
