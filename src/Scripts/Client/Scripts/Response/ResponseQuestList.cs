/*
 * Quest list response mapping string keys to QuestModel, plus event, monthly and weekly event
 * quest info. It declares no constructor, so the compiler's default one applies.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;

namespace Melvator.Response
{
	public class ResponseQuestList : ResponseBase
	{
        public Dictionary<string, QuestModel> Quests { get;set;}
        public EventQuestInfo EventQuest { get;set; }
		public EventQuestMonthlyInfo EventQuestMonthly { get;set; }
		public EventQuestWeeklyInfo EventQuestWeekly { get;set; }
	}
}
