/*
 * Sets the profile URL on the local user info and always reports OK. The value is stored exactly
 * as passed, including null or empty, with no check here.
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
    [ActionInfo(RequestType.UserProfileSet, typeof(ResponseBase), ActionInfoOption.Default)]
    public class UserProfileSetAction : ActionBase
    {
        public string ProfileUrl { get; set; }

        public UserProfileSetAction(BaseSessionContext context, string profileUrl) : base(context)
        {
            ProfileUrl = profileUrl;
        }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            this.Context.User.Info.ProfileUrl = ProfileUrl;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
