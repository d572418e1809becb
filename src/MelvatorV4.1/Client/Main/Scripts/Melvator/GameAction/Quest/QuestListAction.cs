/*
 * Declares the quest list request, which carries the user's level and expects a ResponseQuestList
 * reply. Execute does no local work; it answers RunOnServer, so the list itself comes from the
 * server.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Response;
using Melvator.Network;
using Melvator.Types;

namespace Melvator.GameAction.Quest
{
    [ActionInfo(RequestType.Quest_List, typeof(ResponseQuestList))]
    public class QuestListAction : ActionBase
    {
        public QuestListAction(BaseSessionContext context, int userLevel) : base(context) { UserLevel = userLevel; }

        public int UserLevel { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
