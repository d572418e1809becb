/*
 * Carries a melvator object ID and name text; Execute does no local work and returns RunOnServer,
 * and the attribute marks this action as EmptyClient.
 */
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.ShopMelvator
{
	[ActionInfo(RequestType.Melvator_NameSubmit, typeof(ResponseBase))]
	public class MelvatorNameSubmitAction : ActionBase
	{
		public MelvatorNameSubmitAction(Context.BaseSessionContext context, string objectId, string text) : base(context)
		{
			ObjectId = objectId;
            Text = text;
		}

		public string ObjectId
		{
			get; set;
		}
       
        public string Text
		{
			get; set;
		}

        [RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return ResultType.RunOnServer;
		}
	}
}
