/*
 * Carries a user comment for server handling, with Text as its only payload. Execute makes no
 * local change and returns the RunOnServer result under the EmptyClient RunOnServer attribute.
 */
using UnityEngine;

using Melvator.Types;
using Melvator.Context;
using Melvator.Network;
using Melvator.Attribute;
using Melvator.Response;
using Melvator.Schema;

namespace Melvator.GameAction.User
{
    [ActionInfo(RequestType.UserCommentSubmit, typeof(ResponseBase), ActionInfoOption.Default)]
    public class UserCommentSubmitAction : ActionBase
    {
        public string Text { get; set; }

        public UserCommentSubmitAction(BaseSessionContext context, string text) : base(context)
        {
            this.Text = text;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
