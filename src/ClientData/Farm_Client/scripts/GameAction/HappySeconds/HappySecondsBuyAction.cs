/*
 * Buys extra HappySeconds uses for the day with cash. It reads and updates the singleton
 * Farm.User.Instance rather than Context.User, and it allows a purchase only once
 * HappySecondsObject reports no visits remaining.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;
using Melvator.Model;
using Melvator.Farm;
using Melvator.Log;

namespace Melvator.GameAction.HappySeconds
{
	/// <summary>
	/// ハピネス時間とはアクションを購入するリクエスト
	/// HappySecondsBuy
	/// </summary>
	[ActionInfo(RequestType.HappySeconds_Buy, typeof(ResponseBase))]
	public class HappySecondsBuyAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HappySecondsBuyAction (BaseSessionContext context) : base (context)
		{}

		/// <summary>
		/// アクションの実行
		/// </summary>
		public override ResponseBase Execute ()
		{
			Farm.User user = Farm.User.Instance;
			
			if (Helper.HappySecondsObject.Instance.VisitRemains > 0) {
				return ResultType.Invalid;
			}
			// The price is derived from today's purchase count before that count is incremented,
			// so the first purchase of the day is priced with a count of 0.
			int Price = Helper.HappySecondsHelper.CountBuyCashPrice (user.HappySecondsBuyCountOnToday);
			
			// 必要な分のキャッシュを持っているか確認する
			if (!CashHelper.GetHelper ().SpendCash (Context, Price, CashHelper.CashSpendType.HAPPYSECONDS_BUY)) {
				// A false result from SpendCash returns before any event is raised or any count
				// changes, so a failed payment leaves the purchase counts untouched.
				return ResultType.NotEnoughCash;
			}
			
			// キャッシュの出金イベントをGameObjectに登録
			user.EventSpendCurrency (GameObject, "10200000", Price);

			// ハピネス時間とはアクション 購入回数
			user.HappySecondsBuyCountOnToday += 1;

			// Each purchase adds the number read from the HappySecondsCashBuyCount setting, with 5
			// passed as the default, to today's remaining count.
			int BuyCount = SettingData.GetSettingValueAsInteger ("HappySecondsCashBuyCount", 5);
			user.HappySecondsRemainCountOnToday += BuyCount;
	
			return ResultType.OK;
		}
	}
}
