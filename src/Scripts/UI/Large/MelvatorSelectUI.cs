/*
 * Lets the player pick one placed Melvator whose current-level skill matches a requested type. The
 * caller supplies a selection callback and a close callback. Show filters the user's Melvators
 * into a scroll list, OnSelect hands the chosen object ID to the caller, and closing is left to
 * the caller's close callback. Two buttons leave for the factory or the list, or for the shop.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

using Melvator.Data;
using Melvator.Types;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Model;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UnityUtils;

using ActionHelper = Melvator.Action.ActionHelper<Melvator.Response.ResponseBase>;

namespace Melvator.UI.Large
{
    public class MelvatorSelectUI : UIBase
    {
        public delegate void DelegateCallback(string objectId);
        public delegate void CloseUIDelegateCallback(UIBase obj);

        public GameObject LabelNoMelvator;
        public ScrollList List;

        DelegateCallback callback;
        CloseUIDelegateCallback closeUICallback;
        List<string> objectId;
        SkillType targetType;

        /// <summary>
        /// Closing is left to the caller's delegate; without one, nothing closes.
        /// </summary>
        public void Close()
        {
            if(null != closeUICallback)
                closeUICallback(this);
        }

        public void Show(SkillType targetType, DelegateCallback callback, CloseUIDelegateCallback closeUICallback)
        {
            this.targetType = targetType;
            this.callback = callback;
            this.closeUICallback = closeUICallback;

            // With no Melvators, objectId is not rebuilt, and the empty label decides from its
            // null or empty state.
            if(null != User.Instance.Qltons && 0 < User.Instance.Qltons.Count)
            {
                objectId = new List<string>();
                foreach(KeyValuePair<string, MelvatorModel> pair in User.Instance.Qltons)
                {
                    // Melvators without a facility record, or whose facility is stored, are
                    // excluded.
                    if(null == pair.Value || false == User.Instance.Facility.ContainsKey(pair.Key) || true == User.Instance.Facility[pair.Key].IsStored)
                    {
                        continue;
                    }
                    
                    // The skill type comes from the ConstData row that matches both the DataId and
                    // the level.
                    QltonsData data = ConstData.Instance.Qltons.Find(x => {
                        return (x.DataId == pair.Value.DataId) && (x.Level == pair.Value.Level);
                    });
                    
                    if(null == data || data.Type != targetType) { continue; }
                    objectId.Add(pair.Key);
                }
            }

            bool noMelvator = (null == objectId || 0 >= objectId.Count);
            LabelNoMelvator.SetActive(noMelvator);
            if(!noMelvator) { List.Init(objectId.Count, SetSlot); }
        }

        public void SetSlot(ScrollListItem item, int index)
        {
            MelvatorSelectSlot slot = item as MelvatorSelectSlot;
            if(null == slot)
                return;

            slot.SetSlot(this, index, objectId[index], targetType);
        }

        public void OnSelect(string objectId)
        {
            if(null != callback)
                callback(objectId);

            Close();
        }

        public void OnShowMelvatorHome()
        {
            // 큐리톤 팩토리
            FacilityModel facilityModel;
            // If the factory does not exist or is below level 1, the camera moves to the placed
            // factory facility. If none is placed, nothing happens. Otherwise the Melvator list
            // opens.
            bool result = User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out facilityModel);
            
            if(!result || facilityModel.Level < 1)
            {
                Farm.Facility facility = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == Define.MelvatorFactoryId).FirstOrDefault();
                if(facility == null)
                    return;
                
                UIManager.Instance.CloseAll();
                MainCamera.Instance.MoveTo(facility.transform.position, 1f);
            }
            else
            {
                UIManager.Instance.CloseAll();
                UIManager.Instance.Open<MelvatorListUI>().Show();
            }
        }

        public void OnShowShop()
        {
            UIManager.Instance.CloseAll();
            FarmUI.Instance.bottom.ShowShop(ShopType.Melvator);
        }
    }
}
