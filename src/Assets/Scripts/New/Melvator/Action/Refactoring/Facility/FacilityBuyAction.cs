/*
 * Buys a new facility and places it on the user's layout. Execute runs checks in a fixed order:
 * the data exists, deco count limits, green-point headroom for a negative GreenPoint, a required
 * storage for a second-track factory, landability of the footprint, and CheckBuyFacility. Only
 * after all of them pass does it build a FacilityModel, add warehouse or slot setup, run missions,
 * charge through BuyProcess and add the model under a fresh object id. BuyProcess and
 * CheckDecoLandable are static so that other actions can reuse them; FacilityLandAction and
 * FacilityLandAllAction call CheckDecoLandable.
 */
using System;
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Misc;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Facility {
    [ActionInfo(RequestType.Facility_Buy, typeof(ResponseBuyFacility))]
    public class FacilityBuyAction : ActionBase {
        public string DataId { get; set; }  // FacilityData.Id
        /// <summary>
        /// When true, the footprint uses RowSize as its column span and ColSize as its row span.
        /// </summary>
        public bool Rotate { get; set; }
        public int Col { get; set; }        // 레이아웃 상 좌표값
        /// <summary>
        /// Together with Col, this is the layout cell given to IsLandable and SetColRow.
        /// </summary>
        public int Row { get; set; }

        public FacilityBuyAction(BaseSessionContext context, string dataId, bool rotate, int col, int row) : base(context) {
            DataId = dataId;
            Rotate = rotate;
            Col = col;
            Row = row;
        }

        public override ResponseBase Execute() {
            if (!ConstData.Instance.Facility.ContainsKey(DataId))
                return ResultType.NotExistsData;

            var facilityData = ConstData.Instance.Facility[DataId];

            // 데코는 요정의 능력에 따라 설치 조건을 제한한다.
            if (facilityData.Type == FacilityType.Deco) {
                // Deco limits depend on how many decorations of the same group are already placed,
                // counted by CheckDecoLandable.
                ResultType deco = CheckDecoLandable(Context, facilityData.DecoType);
                if (deco != ResultType.OK)
                    return deco;
            }

            // 녹색지수가 loss일 경우, 요정의 능력에 따라 설치 조건을 제한한다.
            if (facilityData.GreenPoint < 0) {
                int totalPoint;
                int usedPoint;
                Context.User.GetDP(out totalPoint, out usedPoint);
                // The free points must cover the cost. For example, total 10 and used 7 leave 3,
                // so a facility with GreenPoint -4 needs 4 and is refused.
                if (totalPoint - usedPoint < Math.Abs(facilityData.GreenPoint))
                    return ResultType.NotEnoughGreenPoint;
            }

            // 두번째 생산라인은 창고가 있어야한다.
            if (facilityData.Track == FactoryTrackType.Second) {
                // A second-track factory is refused with NotExistsModel unless a facility with
                // Define.SpecialStorageId exists.
                if (!Context.User.IsFacilityExist(Define.SpecialStorageId))
                    return ResultType.NotExistsModel;
            }
            
            int col;
            int row;

            // Rotation swaps the spans. For example, ColSize 2 and RowSize 3 rotated gives col 3
            // and row 2.
            if (Rotate) {
                col = facilityData.RowSize;
                row = facilityData.ColSize;
            } else {
                col = facilityData.ColSize;
                row = facilityData.RowSize;
            }

            UserSchema userSchema = Context.User;
            if (!userSchema.IsLandable(Col, Row, col, row, string.Empty, facilityData))
                return ResultType.NotLandable;

            // Any non-OK result from CheckBuyFacility is passed straight back to the caller.
            ResultType buyRes = userSchema.CheckBuyFacility(DataId);
            if (buyRes != ResultType.OK)
                return buyRes;

            var res = new ResponseBuyFacility();

            // The id is created before payment because BuyProcess logs it and the model is stored
            // under it at the end.
            res.objectId = userSchema.NewFacilityObjectId();

            // CreateAt is the start of construction; FacilityInstantCompleteAction measures
            // elapsed build time from it.
            FacilityModel getFacilityModel = new FacilityModel() {
                DataId = DataId,
                Rotate = Rotate,
                CreateAt = Timer.GetTimestamp()
            };

            getFacilityModel.SetColRow(Col, Row, true);

            if (facilityData.Type == FacilityType.Storage) {
                // A WarehouseModel is added only when warehouse data exists for this facility id
                // and the user has none yet. The warehouse is keyed by the data id, so buying
                // another storage of the same id keeps its existing contents.
                if (ConstData.Instance.Warehouse.ContainsKey(facilityData.Id)) {
                    if (!userSchema.Warehouse.ContainsKey(facilityData.Id)) {
                        userSchema.Warehouse.Add(facilityData.Id, new WarehouseModel());
                    }
                }
            } else if(facilityData.Type == FacilityType.Factory) {
                // The slot count comes from the setting, with 2 when the setting is absent. The
                // feed factory gets one more, so 3 with the fallback, and a second-track factory
                // is fixed at 1.
                int count = SettingData.GetSettingValueAsInteger("FacilitySlotDefaultCount", 2);
                if (DataId.Equals(Define.FeedFactoryId)) {
                    count++;
                } else if (facilityData.Track == FactoryTrackType.Second) {
                    count = 1;
                }
                getFacilityModel.SlotCount = count;

                // 과거 데이터 카운트 슬롯 마이그레이션
                FacilityModel oldData;
                // If a facility with the same DataId already exists, its upgrade levels are copied
                // into a new FacilityUpgradeInfo, so the two models do not hold the same instance.
                if (userSchema.IsFacilityExist(DataId, out oldData)) {
                    if (oldData.UpgradeInfo != null) {
                        getFacilityModel.UpgradeInfo = new Melvator.Struct.FacilityUpgradeInfo() {
                            IncreaseGameMoneyRewardLevel = oldData.UpgradeInfo.IncreaseGameMoneyRewardLevel,
                            IncreaseExpRewardLevel = oldData.UpgradeInfo.IncreaseExpRewardLevel,
                            ReduceTimeLevel = oldData.UpgradeInfo.ReduceTimeLevel,
                            IncreaseSlotLevel = oldData.UpgradeInfo.IncreaseSlotLevel,
                        };
                    }
                }
            }

            // With a zero BuildTime the facility is active at once; otherwise it stays under
            // construction until it is activated or instantly completed.
            if (facilityData.BuildTime == 0) {
                getFacilityModel.Activate();
            }

            // Missions are checked before payment and before the model is added to the user.
            userSchema.CheckMission(MissionType.FacilityCount, DataId);

            if (facilityData.Type == FacilityType.Factory) {
                userSchema.CheckMission(MissionType.FactoryBuy, DataId);
            } else if (facilityData.Type == FacilityType.Deco) {
                userSchema.CheckMission(MissionType.DecoBuy, DataId);
            }

            // All spending happens here, after every check has passed; a null return means no
            // sales info was found and nothing was charged.
            SalesInformationData priceInfo = BuyProcess(Context, DataId, res.objectId, GameObject);

            if (priceInfo != null && priceInfo.PriceInfo != null) {
                // PriceInfo is copied into a new list for the response.
                res.PriceInfo = new List<SalesPrice>(priceInfo.PriceInfo);
            }

            // The model is added last, so every early return above leaves the user's facilities
            // untouched.
            userSchema.Facility.Add(res.objectId, getFacilityModel);
            
            res.Result = Types.ResultType.OK;
            return res;
        }

        public override ResponseBase ExecuteLocal() {
            return Execute();
        }

        /// <summary>
        /// Charges every price entry in the facility's sales info according to its currency and
        /// reports each charge to the event quest. It returns null, without charging, when
        /// FindSalesInfo finds nothing. Price entries whose currency is not GameMoney, Cash or
        /// MelvatorPoint fall through the switch and are not charged.
        /// </summary>
        public static SalesInformationData BuyProcess(BaseSessionContext context, string dataId, string objectId, object sender) {
            UserSchema userSchema = context.User;
            FacilityData facilityData = ConstData.Instance.Facility[dataId];
            CashHelper.CashSpendType cashSpendType = CashHelper.CashSpendType.FACILITY_BUY;
            // Decorations are charged under FACILITY_DECO_BUY; every other type uses FACILITY_BUY.
            if (facilityData.Type == FacilityType.Deco) {
                cashSpendType = CashHelper.CashSpendType.FACILITY_DECO_BUY;
            }

            // For example, a factory produces "FACILITY_BUY Factory <dataId>", because enum values
            // format as their names.
            string spendCashLog = string.Format("{0} {1} {2}", cashSpendType, facilityData.Type, dataId);

            SalesInformationData salesInfo = userSchema.FindSalesInfo(dataId);
            if (salesInfo == null) {
                return null;
            }

            if (salesInfo.PriceInfo != null) {
                for (int i = 0; i < salesInfo.PriceInfo.Count; ++i) {
                    SalesPrice salesPrice = salesInfo.PriceInfo[i];

                    switch (salesPrice.Currency) {
                        case CurrencyType.GameMoney:
                            userSchema.SpendCurrency("10100000", salesPrice.Price, spendCashLog);

                            // 이벤트퀘스트
                            userSchema.EventSpendCurrency(sender, "10100000", salesPrice.Price);

                            if (facilityData.Type == FacilityType.Deco) {
                                // Only deco purchases paid in GameMoney feed the DecoBuyGameMoney
                                // mission, and the price is passed with it.
                                userSchema.CheckMission(MissionType.DecoBuyGameMoney, dataId, salesPrice.Price);
                            }
                            break;
                        case CurrencyType.Cash:
                            // The bool result of SpendCash is not inspected on this path.
                            CashHelper.GetHelper().SpendCash(context, salesPrice.Price, cashSpendType, spendCashLog);

                            // 이벤트퀘스트
                            userSchema.EventSpendCurrency(sender, "10200000", salesPrice.Price);
                            break;
                        case CurrencyType.MelvatorPoint:
                            // MelvatorPoint prices are spent under their own entry Id, not a fixed
                            // currency id.
                            userSchema.SpendCurrency(salesPrice.Id, salesPrice.Price, spendCashLog);

                            // 이벤트퀘스트
                            userSchema.EventSpendCurrency(sender, salesPrice.Id, salesPrice.Price);
                            break;
                    }
                }
            }

            // Landmark purchases with at least one price entry also write a log line.
            if (facilityData.DecoType == DecoType.Landmark) {
                if (salesInfo.PriceInfo != null && salesInfo.PriceInfo.Count > 0) {
                    var priceDetailBuilder = new System.Text.StringBuilder();
                    for (int i = 0; i < salesInfo.PriceInfo.Count; ++i) {
                        SalesPrice salesPrice = salesInfo.PriceInfo[i];
                        // For example, two entries produce "GameMoney 500 Cash 10 ", with a
                        // trailing space.
                        priceDetailBuilder.AppendFormat("{0} {1} ", salesPrice.Currency, salesPrice.Price);
                    }
                    context.RdbLogContext.LogLandmarkExpUp(objectId, dataId, 0, 0, 1, 1, 0, 0, priceDetailBuilder.ToString());
                }
            }
            return salesInfo;
        }
        
        /// <summary>
        /// Counts the user's placed decorations in three groups (fence and road together, floor,
        /// everything else) and compares the group of decoType against its setting limit. Farm NPC
        /// users and the QA_GLOBAL deploy target always pass.
        /// </summary>
        public static ResultType CheckDecoLandable(BaseSessionContext context, DecoType decoType) {
            // NPC는 항상 프리
            if (ConstData.Instance.FarmNpc.ContainsKey(context.User.SocialInfo.Uid)) return ResultType.OK;
            // QA 배포 대상에서는 항상 프리
            if (Version.DeployTarget == DeployTarget.QA_GLOBAL) return ResultType.OK;
            int fenceCount = 0, decoCount = 0, floorCount = 0;
            FacilityData facilityData;
            foreach (var it in context.User.Facility) {
                FacilityModel facility = it.Value;
                // Facilities with unknown data, non-deco types, and stored decorations do not
                // count toward any limit.
                if (!ConstData.Instance.Facility.TryGetValue(facility.DataId, out facilityData) ||
                    facilityData.Type != FacilityType.Deco ||
                    facility.IsStored)
                    continue;
                // 울타리는 따로
                if (facilityData.DecoType == DecoType.Fence || facilityData.DecoType == DecoType.Road) {
                    fenceCount++;
                } else if (facilityData.DecoType == DecoType.Floor) {
                    floorCount++;
                } else {
                    decoCount++;
                }
            }
            // The check uses limit <= count, so a full group refuses one more. For example, with
            // the fallback limit 200, 199 fences allow a 200th, but 200 fences are refused.
            if (decoType == DecoType.Fence || decoType == DecoType.Road) {
                int fenceLimit = SettingData.GetSettingValueAsInteger("FenceLandLimit", 200);
                if (fenceLimit <= fenceCount) return ResultType.FenceRoadMaxLimit;
            } else if (decoType == DecoType.Floor) {
                int floorLimit = SettingData.GetSettingValueAsInteger("FloorLandLimit", 150);
                if (floorLimit <= floorCount) return ResultType.FloorLandMaxLimit;
            } else {
                int decoLimit = SettingData.GetSettingValueAsInteger("DecoLandLimit", 100);
                if (decoLimit <= decoCount) return ResultType.DecoMaxLimit;
            }
            return ResultType.OK;
        }
    }
}
