/*
 * Raises a warehouse's level by consuming upgrade materials. Execute rejects a warehouse already
 * at the WareHouseLimit setting (default 12) and looks up the materials for the current level. It
 * checks every material in one pass before spending any in a second pass. It then raises the
 * warehouse level and the matching facility level, reports a mission step and writes per-material
 * and summary logs.
 */
using UnityEngine;
using System.Text;
using System.Linq;

using Melvator.Types;
using Melvator.Context;
using Melvator.Network;
using Melvator.Attribute;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Model;
using Melvator.Data;
using Melvator.Util;
using Melvator.Log;

namespace Melvator.GameAction.Warehouse
{
    [ActionInfo(RequestType.Warehouse_Expand, typeof(ResponseBase), ActionInfoOption.Default)]
    public class WarehouseExpandAction : ActionBase
    {
        public string DataId { get; set; }

        public WarehouseExpandAction(BaseSessionContext context, string dataId) : base(context)
        {
            this.DataId = dataId;
        }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            var schema = Context.User;
            var warehouseModel = schema.Warehouse[DataId];

            var settingLimit = SettingData.GetSettingValueAsInteger("WareHouseLimit", 12);
            // With the default limit, level 12 is rejected, so expanding from level 11 is the last
            // allowed step.
            if (warehouseModel.Level >= settingLimit)
                return ResultType.Invalid;

            // 확장을 위해 필요한 아이템 목록을 얻어 온다.
            var data = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == DataId && x.Level == warehouseModel.Level);

            // Material ids and counts are parallel lists read by the same index, with the loop
            // length taken from the id list.
            if (data == null || data.UpgradeMaterialIds == null || data.UpgradeMaterialCount == null)
                return ResultType.NotExistsData;

            // Sum of all quantities stored before the expansion, logged as the earlier capacity
            // figure.
            var beforeCapacity = warehouseModel.Storage.Sum(x => x.Value);            

            // 해당 아이템이 부족한 지확인한다.
            for (int i = 0, count = data.UpgradeMaterialIds.Count; i < count; ++i)
            {
                var itemId = data.UpgradeMaterialIds[i];
                var amount = data.UpgradeMaterialCount[i];
                var item = schema.GetItemCount(itemId);
                if (amount > item)
                    return ResultType.NotEnoughItem;
            }

            // 물건이 있다면 여기로 넘어온다. 이때는 실질적으로 물건을 삭제해주고 확장 시키도록 한다.
            for (int i = 0, count = data.UpgradeMaterialIds.Count; i < count; ++i)
            {
                var itemId = data.UpgradeMaterialIds[i];
                var amount = data.UpgradeMaterialCount[i];
                schema.SpendItem(itemId, amount);
                schema.EventSpendItem(this.GameObject, itemId, amount);
            }

            warehouseModel.Level++;

            FacilityModel fModel;
            // The facility model is raised only if one exists for DataId; the warehouse level
            // rises either way.
            if (schema.IsFacilityExist(DataId, out fModel))
                fModel.Level++;

            schema.CheckMission(MissionType.WarehouseExpand, DataId, 1);

            var usedItemString = new StringBuilder();
            var updateAmountStr = string.Format("Warehouse {0} {1}", DataId, warehouseModel.Level);

            for (int i = 0, count = data.UpgradeMaterialIds.Count; i < count; ++i)
            {
                var itemId = data.UpgradeMaterialIds[i];
                var amount = data.UpgradeMaterialCount[i];
                var existAmount = schema.GetItemCount(itemId);
                // Spending has already run, so the pre-spend count is rebuilt by adding the amount
                // back. For example, 5 left after spending 3 logs 8 as the count before and
                // appends "id(3/8),".
                var beforeAmount = existAmount + amount;

                usedItemString.AppendFormat("{0}({1}/{2}),", itemId, amount, beforeAmount);

                Logger.Instance.WriteRdbChangeMaterialLog(this.Context, itemId, beforeAmount, -amount, existAmount, updateAmountStr);
            }

            // The material string passed here keeps its trailing comma.
            Logger.Instance.WriteRdbWareHouseExpand(this.Context, DataId, warehouseModel.Level, usedItemString.ToString(), beforeCapacity);

            response.Result = ResultType.OK;
            return response;
        }
    }
}
