/*
 * Reply for an adventure quest action, adding to ResponseBase the quest info, partial user info,
 * facility model, exp, energy, one reward, gift coin list and an already-completed flag.
 */
using Melvator.Model;
using Melvator.Network;
using Melvator.Struct;
using System.Collections.Generic;

namespace Melvator.Response
{
    public class ResponseAdvQuest : ResponseBase
    {
        public ResponseAdvQuest()
        {
        }

        public AdvInfo AdvQuest { get; set; }
        public UserPartInfo UserInfo { get; set; }
        public MelvatorModel Melvator { get; set; }
        public int Exp { get; set; }
        public int Energy { get; set; }
        public DataInfo Reward { get; set; }
        public List<GiftCoinInfo> GiftCoinList { get; set; }

        public bool IsAlreadyCompleted { get; set; }
    }
}
