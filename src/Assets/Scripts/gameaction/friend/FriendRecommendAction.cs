/*
 * Requests recommended users as a ResponseUserPartInfoList. It carries a SocialType, the current
 * friend ids and a list of already recommended entries. Execute reads none of these values; it
 * changes no local state and returns ResultType.RunOnServer under the RunOnServer(EmptyClient)
 * attribute.
 */
#region Using Directives

using System.Collections.Generic;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

#endregion

namespace Melvator.GameAction.Friend
{
    [ActionInfo(RequestType.Friend_Recommend, typeof(ResponseUserPartInfoList))]
    public class FriendRecommendAction : ActionBase
    {
        #region Constructors

        public FriendRecommendAction(
            BaseSessionContext context, 
            SocialType socialType, 
            List<string> friendUids, 
            string[] recommendedList)
            : base(context)
        {
            this.SocialType = socialType;
            this.FriendUids = friendUids;
            this.RecommendedList = recommendedList;
        }

        #endregion

        #region Properties

        public SocialType SocialType { get; set; }

        public List<string> FriendUids { get; set; }

        public string[] RecommendedList { get; set; }

        #endregion

        #region Methods

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
        #endregion
    }
}
