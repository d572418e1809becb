/*
 * Carries raw profile image bytes for server handling. Execute makes no local change and returns
 * the RunOnServer result, flagged EmptyClient by its attribute.
 */
using UnityEngine;
using Melvator.Types;
using Melvator.Context;
using Melvator.Network;
using Melvator.Attribute;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Melvator.GameAction.User
{
    [ActionInfo(RequestType.UserProfileUpload, typeof(ResponseBase), ActionInfoOption.Default)]
    public class UserProfileUploadAction : ActionBase
    {
        public byte[] Image { get; set; }

        public UserProfileUploadAction(BaseSessionContext context, byte[] image) : base(context)
        {
            Image = image;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
