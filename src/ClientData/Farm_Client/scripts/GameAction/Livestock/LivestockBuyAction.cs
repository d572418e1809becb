/*
 * Adds a new animal of a given facility type to one of the player's livestock cages. Execute
 * checks the master row, the cage, that the cage type matches and has room, and the general
 * purchase rules from CheckBuyFacility, returning the first failing ResultType. On success it
 * creates a FacilityModel under a fresh object id, links it into the cage, updates missions, runs
 * the shared FacilityBuyAction.BuyProcess, and finally stores the model in the player's
 * facilities. ExecuteLocal simply runs the same checked path.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Event;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

using Melvator.GameAction.Facility;

namespace Melvator.GameAction.Livestock
{
    /// <summary>
    /// 家畜小屋に動物を追加するリクエスト
    /// </summary>
    [ActionInfo (RequestType.Livestock_Buy, typeof (ResponseObjectId))]
    public class LivestockBuyAction : ActionBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LivestockBuyAction (BaseSessionContext context, string dataId, string cageId)
            : base (context) {
            this.DataId = dataId;
            this.CageId = cageId;
        }

        /// <summary>
        /// どの家畜を追加したいか
        /// </summary>
        public string DataId {
            get;
            set;
        }

        /// <summary>
        /// 家畜をどの小屋に追加するのか
        /// </summary>
        public string CageId {
            get;
            set;
        }

        /// <summary>
        /// アクションの実行
        /// </summary>
        public override ResponseBase Execute () {
            // ファシリティのマスターデータにあるかどぇか
            if (!ConstData.Instance.Facility.ContainsKey (DataId)) {
                return ResultType.NotExistsData;
            }
            if (!Context.User.Facility.ContainsKey (CageId)) {
                return ResultType.NotExistsModel;
            }

            UserSchema user = Context.User;
            FacilityData data = ConstData.Instance.Facility [DataId];
            FacilityModel cage = user.Facility [CageId];

            // 家畜小屋が追加できる家畜なのか
            if (cage.DataId != data.StrParams [0]) {
                // The animal's first string parameter names the cage type it may live in, and a
                // cage with any other DataId rejects it.
                return ResultType.Invalid;
            }
            if (!ConstData.Instance.Facility.ContainsKey (cage.DataId)) {
                return ResultType.NotExistsData;
            }
            FacilityData cageData = ConstData.Instance.Facility [cage.DataId];
            // The cage type's first integer parameter is its capacity; with a capacity of 3 and 3
            // animals already listed, 3 <= 3 holds and the buy fails with FacilityCountMax.
            int maxCount = cageData.IntParams [0];
            if (maxCount <= cage.Livestocks.Count) {
                return ResultType.FacilityCountMax;
            }
            
            // 購入条件を満たしているかどうか
            ResultType result = user.CheckBuyFacility (DataId);
            if (result != ResultType.OK) {
                return result;
            }

            ResponseObjectId res = new ResponseObjectId ();
            // The object id is taken before anything else changes, and the same id goes into the
            // cage's Livestocks, the buy process and the facility map.
            res.objectId = user.NewFacilityObjectId ();

            // The new model records its cage through Cage and its creation time, and it is
            // activated before it is attached.
            FacilityModel model = new FacilityModel {
                DataId = DataId,
                Cage = CageId,
                CreateAt = Timer.GetTimestamp ()
            };
            model.Activate ();
            
            cage.Livestocks.Add (res.objectId);
            
            // ミッション
            if (data.Type == FacilityType.Livestock) {
                user.CheckMission (MissionType.LivestockBuy, DataId);
            }
            user.CheckMission (MissionType.LivestockCount, DataId);
            
            FacilityBuyAction.BuyProcess (Context, DataId, res.objectId, GameObject);

            // 購入成功したので施設情報を追加
            user.Facility.Add (res.objectId, model);

            res.Result = ResultType.OK;
            return res;
        }
        
        /// <summary>
        /// ExecuteLocal.
        /// </summary>
        public override ResponseBase ExecuteLocal()
        {
            // Local execution keeps the full validation, unlike the produce and gather actions,
            // whose local paths skip it.
            return Execute();
        }
    }
}
