/*
 * Response for an NPC quest: the quest model, partial user info, a flag telling whether it was
 * already completed, and a list of gift coin entries.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseNpcQuest : ResponseBase
	{
		public NpcQuestModel NpcQuest { get;set;}
		public UserPartInfo UserInfo { get;set;}
		public bool IsAlreadyCompleted{ get;set; }
		public List<GiftCoinInfo> GiftCoinList { get;set;}
		
		public ResponseNpcQuest() : base() {}
	}
}
