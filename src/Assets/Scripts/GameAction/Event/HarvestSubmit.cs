using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.Event
{
    /// <summary>
    /// Hands in crops to the running harvest festival. The client checks the festival and spends the items; the event
    /// points, the bonuses, the rankings among the other players and the EP rewards in the gift box are the server's,
    /// which answers them.
    /// </summary>
    [ActionInfo(RequestType.Harvest_Submit, typeof(ResponseEventHarvestSubmit))]
    public class HarvestSubmit : ActionBase
    {
        public HarvestSubmit(BaseSessionContext context, EventInfo eventInfo, List<DataInfo> items, string locale)
            : base(context)
        {
            this.EventInfo = eventInfo;
            this.Items = items;
            this.Locale = locale;
        }

        /// <summary>
        /// The harvest festival handed in to.
        /// </summary>
        public EventInfo EventInfo { get; set; }

        /// <summary>
        /// The items and their counts.
        /// </summary>
        public List<DataInfo> Items { get; set; }

        /// <summary>
        /// The player's locale (the ranking group and the gift box message).
        /// </summary>
        public string Locale { get; set; }

        [RunOnServer(RunOnServerType.ServerOverrides)]
        public override ResponseBase Execute()
        {
            UserSchema user = this.Context.User;

            if (this.EventInfo == null || this.EventInfo.State != EventState.Main)
            {
                return ResultType.ExceedTimeLimit;
            }
            if (this.Items == null || this.Items.Count <= 0)
            {
                return ResultType.Invalid;
            }

            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (DataInfo item in this.Items)
            {
                if (item == null || string.IsNullOrEmpty(item.DataId) || item.Count <= 0)
                {
                    return ResultType.Invalid;
                }
                int count;
                counts.TryGetValue(item.DataId, out count);
                counts[item.DataId] = count + item.Count;
            }
            foreach (KeyValuePair<string, int> count in counts)
            {
                if (!user.CheckSpendItem(count.Key, count.Value))
                {
                    return ResultType.NotEnoughItem;
                }
            }

            foreach (KeyValuePair<string, int> count in counts)
            {
                user.SpendItem(count.Key, count.Value);
                user.EventSpendItem(this.GameObject, count.Key, count.Value);
            }

            return ResultType.RunOnServer;
        }
    }
}
