/*
 * Abstract base for roadside shop screen helpers, holding the shop UI, user and slot-indexed shop
 * models for subclasses, which implement clearing, title, loading, response handling, slot
 * selection and slot updates.
 */
using System.Collections.Generic;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.Model;
using Melvator.Response;
using Melvator.Schema;
using UnityEngine;
using Melvator.UnityUtils.CustomType;

namespace Melvator.UI.Screen
{
    public abstract class RoadsideShopUIHelper
    {
        protected RoadSideShopUI ui;
        protected UserSchema user;
        protected Dictionary<int, UserShopModel> userShopData;

        public abstract void Clear();
        public abstract void SetTitle();
        public abstract void Load();
        public abstract void LoadData(ResponseUserShopList response);
        public abstract void OnSelectSlot(int slotIdx);
        public abstract void UpdateData(int slotIdx, UserShopModel data);
    }
}
