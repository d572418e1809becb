/*
 * Carries board quest state: a map of BoardQuestModel entries, a single BoardQuestModel, auxiliary
 * info and a clear count, on top of the base fields.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Melvator.Model;
using Melvator.Struct;
using UnityEngine;

namespace Melvator.Response
{
	public class ResponseBoardQuest : ResponseBase
	{
		public ResponseBoardQuest()
		{
		}

		public Dictionary<string, BoardQuestModel> BoardQuest { get; set; }

		public BoardQuestModel BoardQuestEach { get; set; }

		public BoardQuestAuxiliaryInfo BoardQuestAuxiliary { get; set; }

		public int BoardQuestClearCount { get; set; }

        /// <summary>
        /// Only CurrentCowork is dropped from JSON when null; the other four members are written
        /// even when null or zero.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public CoworkInfo CurrentCowork { get; set; }
	}
}
