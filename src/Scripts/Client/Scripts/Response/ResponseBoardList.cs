/*
 * Returns BoardInfo entries plus UserPartInfo records keyed by string, on top of the base result.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseBoardList : ResponseBase
	{
		public ResponseBoardList()
		{}

		public List<BoardInfo> BoardLists { get; set; }

		public Dictionary<string, UserPartInfo> UserInfo { get; set; }
	}
}
