using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// Asks for the monthly event quest once the special storage stands: the quest of the running month is the server's.
    /// </summary>
    [ActionInfo(RequestType.EventQuestMonthly_New, typeof(ResponseQuestList))]
    public class EventQuestMonthlyNewAction : ActionBase
    {
        public EventQuestMonthlyNewAction(BaseSessionContext context)
            : base(context)
        {
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
