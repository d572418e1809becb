/*
 * Grants a gacha's completion reward once, after checking that the player owns at least one placed
 * facility for every item the gacha can give. Execute runs a fixed chain of checks over the master
 * data in ConstData and the player's data in Context.User, and returns the first failing
 * ResultType, which converts implicitly to a ResponseBase. Only when all checks pass does it
 * record the gacha id in GachaCompleteReward and pay out up to four currency amounts taken from
 * the gacha's master row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Event;
using Melvator.GameData;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;
using Melvator.GameAction.GFarm;

namespace Melvator.GameAction.Gacha
{
    /// <summary>
    /// ガチャ排出完了報酬取得リクエスト
    /// </summary>
    [ActionInfo (RequestType.Gacha_GetCompleteReward, typeof (ResponseBase))]
    public class GachaGetCompleteRewardAction : ActionBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GachaGetCompleteRewardAction (BaseSessionContext context, string gachaId) : base (context) {
            GachaId = gachaId;
        }

        /// <summary>
        /// ガチャID
        /// </summary>
        public string GachaId {
            get;
            set;
        }

        /// <summary>
        /// Execute this instance.
        /// </summary>
        public override ResponseBase Execute ()
        {
            ResponseBase res = new ResponseBase ();

            // パラメータを確認する
            if (string.IsNullOrEmpty (GachaId)) {
                return ResultType.Invalid;
            }

            // マスタデータを確認する
            GachaData gachaData;
            if (!ConstData.Instance.Gacha.TryGetValue (GachaId, out gachaData)) {
                return ResultType.NotExistsData;
            }

            // ガチャに関連するガチャ商品情報を取得する
            List<GachaItemData> gachaItemDataList = ConstData.Instance.GachaItem.FindAll ((x) => {
                // FindAll keeps every gacha item row whose GachaId equals this request's id; an
                // empty result means the gacha has nothing to collect, so it is treated as missing
                // data.
                return GachaId.Equals (x.GachaId);
            });

            if (gachaItemDataList == null || gachaItemDataList.Count <= 0) {
                return ResultType.NotExistsData;
            }

            // プレイヤーが持ってる配置物をチェック
            if (null == Context.User.GachaDecoBuyCount || !Context.User.GachaDecoBuyCount.ContainsKey (GachaId)) {
                return ResultType.NotExistsModel;
            }

            // 配置物となる対象があるかチェック
            for (int i = 0; i < gachaItemDataList.Count; i++) {
                string decoDataId = gachaItemDataList [i].DataId;

                FacilityModel facilityModel = Context.User.Facility.Where (x => x.Value.DataId == decoDataId).Select (x => x.Value).FirstOrDefault ();
                if (facilityModel == null) {
                    return ResultType.NotEnoughItem;
                }
            }

            // すでに完了報酬を受け取っていないかチェック
            if (null == Context.User.GachaCompleteReward || Context.User.GachaCompleteReward.Contains (GachaId)) {
                return ResultType.AlreadyCompleted;
            }
				
            // Melvator Pointを付与
            Context.User.GachaCompleteReward.Add (GachaId);

            // The id is recorded in GachaCompleteReward before any payout, so a repeat request for
            // this gacha stops at the AlreadyCompleted check. The four point columns of the gacha
            // row map to four currency ids; a row with MelvatorPoint 100 and the other three at 0
            // makes only one EarnCurrency call, for 100.
            Dictionary<string, int> completeRewardDic = new Dictionary<string, int> ();

            completeRewardDic ["10700000"] = gachaData.MelvatorPoint;
            completeRewardDic ["10700010"] = gachaData.MelvatorPoint2;
            completeRewardDic ["10700020"] = gachaData.MelvatorPoint3;
            completeRewardDic ["10700030"] = gachaData.MelvatorPoint4;

            foreach (KeyValuePair<string,int> pair in completeRewardDic) {
                
                // Zero or negative amounts are skipped, so unused columns grant nothing and raise
                // no earn event.
                if (pair.Value <= 0) {
                    continue;
                }

                // Each payout is booked with EarnCurrency, with a memo carrying the gacha id, and
                // is then mirrored as an earn event on GameObject.
                Context.User.EarnCurrency (pair.Key, pair.Value, string.Format ("GachaComplete {0}", GachaId));
                Context.User.EventEarnCurrency (GameObject, pair.Key, pair.Value, true);
            }

            res.Result = ResultType.OK;

            return res;
        }
    }
}
