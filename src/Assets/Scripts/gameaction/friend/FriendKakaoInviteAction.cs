/*
 * Sends an invite under Friend_KakaoInvite, with ResponseKakaoInvite as the response. The request
 * carries a locale, a Kakao user id and a hashed talk user id. These values are only stored on the
 * action; Execute does no local work and returns ResultType.RunOnServer under the
 * RunOnServer(EmptyClient) attribute.
 */
#region Using Directives

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

#endregion

namespace Melvator.GameAction.Friend
{
    [ActionInfo(RequestType.Friend_KakaoInvite, typeof(ResponseKakaoInvite))]
    public class FriendKakaoInviteAction : ActionBase
    {
        #region Constructors

        public FriendKakaoInviteAction(
            BaseSessionContext context, 
            string locale, 
            string kakaoUserId, 
            string hashedTalkUserId)
            : base(context)
        {
            this.Locale = locale;
            this.KakaoUserId = kakaoUserId;
            this.HashedTalkUserId = hashedTalkUserId;
        }

        #endregion

        #region Properties

        public string Locale { get; set; }

        public string KakaoUserId { get; set; }

        public string HashedTalkUserId { get; set; }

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
