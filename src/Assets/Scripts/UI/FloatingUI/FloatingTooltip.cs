/*
 * Fills and places a hover tooltip for items, facilities, decorations, plain text or a sell panel.
 * Each Show variant first resets the panel through Init or InitFacility, which clear the labels
 * and pass the target to the base Show. It then fills the labels and calls Resize so the
 * background fits the laid-out table. Show routes a raw id to ShowItem, ShowFacility or ShowOthers
 * by table lookup. dataId holds the id from the last successful init, and RefreshMaterials reads
 * it, so it must be set before materials are drawn. While the shop panel is active, per-frame
 * positioning and click-to-close are suspended.
 */
using UnityEngine;
using System.Collections.Generic;

using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Util;
using Melvator.Types;
using Melvator.UI.Screen;

namespace Melvator.UI.FloatingUI
{
  public class FloatingTooltip : FloatingUIBase
  {
    #region Field

    public GameObject Container;
    public UISprite background;
    public UILabel labelName;
    public UILabel labelText;
    public GameObject timeContainer;
    public UILabel labelTime;
    public int LabelTimeFontSizeNormal;
    public Vector3 LabelTimePosCenter;
    public Vector3 LabelTimePosLeft;
    public UILabel LabelTimeReduce;
    public UISprite[] materials;
    public UITable table;
    public UISprite StoreInfo;
    public UISprite QltonhouseIcon;
    public UISprite WarehouseIcon;
    public UISprite SpecialWarehouseIcon;
    public UILabel LabelCount;
    public GameObject ContainerDeco;
    public UISprite BgDeco;
    public GameObject Line;
    public UILabel LabelNameDeco;
    public UISprite IconDeco;
    public UILabel LabelSize;
    public UILabel LabelDP;
    public GameObject DPPlus;
    public GameObject DPMinus;
    public FloatingTooltipShop ContainerShop;

    /// <summary>
    /// Id recorded by Init, InitFacility or ShowOthers; RefreshMaterials and the landmark lookup in
    /// ShowFacility read it instead of taking a parameter.
    /// </summary>
    string dataId;

    #endregion

    #region Unity

    /// <summary>
    /// Each frame while active, moves the tooltip after the cursor and closes it on any left-button
    /// release. Both are skipped while the shop panel is open, so clicks on its buttons neither
    /// move nor close the tooltip.
    /// </summary>
    void Update()
    {
      if (!_isActive) return;

      if (ContainerShop.gameObject.activeSelf) return;

      UpdatePosition();

      if (Input.GetMouseButtonUp(0) && gameObject.activeSelf)
      {
        Hide();
      }
    }

    #endregion

    #region Public - Methods - Generated

    /// <summary>
    /// Places the tooltip on the side of the owner away from the cursor. The cursor position, as a
    /// fraction of screen size, picks the offset, which is added straight to the owner's world
    /// position without the camera conversion the base version does.
    /// </summary>
    public override void UpdatePosition()
    {
      if (null == _currentObject) return;
      // 창고와 너무 붙으면 보기 안좋으니까 창고로부터 offset을 더해서 창고와 띄워줌

      float posX = Input.mousePosition.x / UnityEngine.Screen.width;
      // Example: a cursor at 50% of the width gives 0.5 > 0.35, so the tooltip shifts 0.6 left; at
      // 20% it shifts 0.6 right.
      if (posX > 0.35f)
        _posOffset.x = -0.6f;
      else
        _posOffset.x = 0.6f;

      float posY = Input.mousePosition.y / UnityEngine.Screen.height;
      // Near the bottom (under 20%) the tooltip rises 0.6, near the top (over 80%) it drops 0.1,
      // and otherwise it sits 0.3 above.
      if (posY < 0.2f)
        _posOffset.y = 0.6f;
      else if (posY > 0.8f)
        _posOffset.y = -0.1f;
      else
        _posOffset.y = 0.3f;

      Vector3 position = _currentObject.transform.position;
      position.x += _posOffset.x;
      position.y += _posOffset.y;
      transform.position = position;
    }

    #endregion

    #region private Functions

    /// <summary>
    /// Resets the shared widgets before each fill by emptying the title and hiding the description,
    /// time row and every material slot, so a fill only turns on what it uses.
    /// </summary>
    void Clear()
    {
      labelName.text = string.Empty;
      labelText.gameObject.SetActive(false);
      timeContainer.SetActive(false);
      foreach (var elem in materials)
      {
        elem.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// An empty id makes Init skip the item table check and leaves dataId empty, so any text can be
    /// shown without table data.
    /// </summary>
    public void ShowText(GameObject obj, string title, string text)
    {
      if (!Init(obj, string.Empty)) return;

      labelName.text = title;
      labelText.text = text;
      labelText.gameObject.SetActive(true);

      StoreInfo.gameObject.SetActive(false);

      Resize();
    }

    public void Show(GameObject obj, string id)
    {
      // Normalises an object id to a table key by dropping the "Facility." prefix and then
      // everything from the last underscore on. Example: "Facility.A_2" becomes "A_2" and then
      // "A"; an id without an underscore is kept whole.
      id = id.Replace("Facility.", string.Empty);
      // An id that is empty after the prefix is stripped shows nothing.
      if (string.IsNullOrEmpty(id))
        return;

      int index = id.LastIndexOf('_');
      if (index >= 0)
        id = id.Remove(index, id.Length - index);

      // The item table is checked before the facility table, so an id present in both opens as an
      // item; ids in neither fall back to localized text only.
      if (ConstData.Instance.Item.ContainsKey(id))
        ShowItem(obj, id);
      else if (ConstData.Instance.Facility.ContainsKey(id))
        ShowFacility(obj, id);
      else
        ShowOthers(obj, id);
    }

    public void ShowItem(GameObject obj, string itemId)
    {
      if (!Init(obj, itemId))
        return;

      ItemData itemData = ConstData.Instance.Item[itemId];

      labelName.text = L.Item(itemId);
      // The description key depends on the type: three types have per-item text, three share text
      // per producing facility, and all others share one text per type.
      switch (itemData.Type)
      {
      case ItemType.LivestockProduct:
      case ItemType.StorageExpansionMaterial:
      case ItemType.Logging:
        labelText.text = L.Get(string.Format("Item.{0}.DESC", itemId));
        break;
      case ItemType.Jewel:
      case ItemType.Food:
      case ItemType.Product:
        labelText.text = L.Get(string.Format("ItemType.{0}.Facility.{1}.DESC", itemData.Type.ToString(), itemData.FacilityId));
        break;
      default:
        labelText.text = L.Get(string.Format("ItemType.{0}.DESC", itemData.Type.ToString()));
        break;
      }

      labelText.gameObject.SetActive(true);

      // For produced items the time comes from the first user facility whose data id matches the
      // item's producing facility. Without such a facility, the raw ProductionTime is shown with
      // no reduction label.
      if (0 < itemData.ProductionTime)
      {
        int pdTime = itemData.ProductionTime;
        int timeReducePercent = 0;
        foreach (KeyValuePair<string, FacilityModel> item in User.Instance.Facility)
        {
          if (item.Value.DataId.Equals(itemData.FacilityId))
          {
            pdTime = item.Value.CalcProductionTime(User.Instance, itemId);

            // The reduction shown is the sum of the facility's own percent, the bonus of its
            // linked landmark deco if found, and its upgrade effect. Example: 10 + 5 + 3 gives 18,
            // which turns on the reduction label.
            timeReducePercent = item.Value.TimeReducePercent;
            LandmarkData timeReduceDeco;
            if (User.Instance.TryGetLandmarkData(item.Value.TimeReduceDecoObjectId, out timeReduceDeco))
              timeReducePercent += timeReduceDeco.Reduce;

            if (item.Value.UpgradeInfo != null)
              timeReducePercent += item.Value.UpgradeInfo.GetUpgradeEffect(FacilityUpgradeType.ReduceTime);

            break;
          }
        }

        labelTime.text = Timer.ToString(pdTime);
        SetLabelTimeReducePercent(timeReducePercent);

        timeContainer.SetActive(true);
      }

      StoreInfo.gameObject.SetActive(false);

      Resize();
    }

    public void ShowFacility(GameObject obj, string facilityId)
    {
      // InitFacility does not switch containers, so this method chooses between the normal and
      // deco containers itself below.
      if (!InitFacility(obj, facilityId))
        return;

      FacilityData facilityData = ConstData.Instance.Facility[facilityId];

      bool isDecoFacility = (facilityData.Type == FacilityType.Deco);
      Container.SetActive(isDecoFacility == false);
      ContainerDeco.SetActive(isDecoFacility);

      if (isDecoFacility)
      {
        LabelNameDeco.text = L.Facility(facilityId);

        LandmarkData data = null;

        bool isLandmark = (facilityData.DecoType == DecoType.Landmark);

        if (isLandmark)
        {
          // 해당 랜드마크 최고 레벨 데이터 가져오기
          List<LandmarkData> list = ConstData.Instance.Landmark.FindAll(t => t.DataId == dataId);
          // Landmark rows are matched on dataId, which InitFacility just set to facilityId. With
          // no rows, the method returns before filling the icon, size and points.
          if (list.Count == 0)
            return;

          // Sorting by ascending level and taking the last element picks the highest-level row;
          // for example, levels 1, 3, 2 yield the level 3 row.
          list.Sort((x, y) => x.Level.CompareTo(y.Level));
          data = list[list.Count - 1];
        }

        if (isLandmark)
          UIHelper.SetDecoIcon(IconDeco, facilityData.Id, data.PrefabIdx, 1.0f, false);
        else
          UIHelper.SetDecoIcon(IconDeco, facilityId, 1.0f, false);

        LabelSize.text = string.Format("{0}x{1}", facilityData.ColSize, facilityData.RowSize);

        bool on = false;
        bool activeGreen = (0 != facilityData.GreenPoint);
        LabelDP.gameObject.SetActive(activeGreen);
        if (activeGreen)
        {
          int dp = facilityData.GreenPoint;

          // A landmark's points add to the base facility points. The label shows the magnitude and
          // the plus or minus marker carries the sign, with zero counted as plus.
          if (isLandmark && data != null)
            dp += data.GreenPoint;

          LabelDP.text = Mathf.Abs(dp).ToString();
          DPPlus.SetActive(0 <= dp);
          DPMinus.SetActive(dp < 0);

          on = true;
        }

        Line.SetActive(on);

        // The taller background leaves room for the points row and its divider line.
        int newHeight = ((on == true) ? 215 : 170);

        BgDeco.height = newHeight;
      }
      else
      {
        labelName.text = L.Facility(facilityId);

        labelText.gameObject.SetActive(true);
        labelText.text = L.Get(string.Format("Facility.{0}", facilityId));

        // The build time row is turned on only for a positive build time; otherwise Clear has
        // already hidden it.
        if (0 < facilityData.BuildTime)
        {
          timeContainer.SetActive(true);
          labelTime.text = Timer.ToString(facilityData.BuildTime);
        }

        // Passing 0 restores the time label's normal font size and centered position, in case an
        // earlier item tooltip had changed them.
        SetLabelTimeReducePercent(0);

        StoreInfo.gameObject.SetActive(false);

        Resize();
      }
    }

    /// <summary>
    /// Used for ids found in neither table. It repeats Init's container reset without any table
    /// check, and the name must exist as a localized string or the tooltip is hidden right after
    /// being shown.
    /// </summary>
    public void ShowOthers(GameObject obj, string itemId)
    {
      Container.SetActive(true);
      ContainerDeco.SetActive(false);

      ContainerShop.gameObject.SetActive(false);

      Clear();

      base.Show(obj);
      dataId = itemId;

      string name;
      if (!L.TryGet(string.Format("Item.{0}", itemId), out name))
      {
        Hide();
        return;
      }

      labelName.text = name;

      string desc;
      // The description label is shown only when its localization key exists.
      labelText.gameObject.SetActive(L.TryGet(string.Format("Item.{0}.DESC", itemId), out desc));
      if (!string.IsNullOrEmpty(desc))
      {
        labelText.text = desc;
      }

      StoreInfo.gameObject.SetActive(false);
      Resize();
    }

    /// <summary>
    /// Shows an item offered as production input at the user facility targetId. targetId may be
    /// null or not one of the user's facilities, in which case unreduced item data is used.
    /// </summary>
    public void ShowMaterials(GameObject obj, string itemId, string targetId)
    {
      if (!Init(obj, itemId))
        return;

      ItemData itemData = ConstData.Instance.Item[itemId];

      // Vegetables show only their name and raw production time, without stock count or materials.
      if (itemData.Type == ItemType.Vegetable)
      {
        labelText.gameObject.SetActive(false);

        timeContainer.SetActive(true);

        StoreInfo.gameObject.SetActive(false);

        labelName.text = L.Item(itemId);
        labelTime.text = Timer.ToString(itemData.ProductionTime);
        SetLabelTimeReducePercent(0);
      }
      else
      {
        string name = L.Item(itemId);

        // "사료"의 경우, 인큐베이터에 한해서만 3배의 양이 표시될 수 있도록 해준다.
        if (itemData.Type == ItemType.LivestockFeed && targetId != null && User.Instance.Facility.ContainsKey(targetId) && User.Instance.Facility[targetId].DataId.Equals("4010"))
          name += " x3";

        labelName.text = name;

        // While the player is below the item's unlock level, the unlock message replaces the time
        // and the material list.
        if (User.Instance.Info.Level < itemData.UnlockLevel)
        {
          labelText.text = L.Format("Item.UnlockAtLevel", itemData.UnlockLevel);
          labelText.gameObject.SetActive(true);
        }
        else
        {
          if (0 < itemData.ProductionTime)
          {
            // Repeats ShowItem's time and reduction sum, but for the facility the tooltip was
            // opened from rather than the first matching one.
            if (targetId != null && User.Instance.Facility.ContainsKey(targetId))
            {
              FacilityModel facility = User.Instance.Facility[targetId];
              labelTime.text = Timer.ToString(facility.CalcProductionTime(User.Instance, itemId));

              int timeReducePercent = facility.TimeReducePercent;
              LandmarkData timeReduceDeco;
              if (User.Instance.TryGetLandmarkData(facility.TimeReduceDecoObjectId, out timeReduceDeco))
                timeReducePercent += timeReduceDeco.Reduce;

              if (facility.UpgradeInfo != null)
                timeReducePercent += facility.UpgradeInfo.GetUpgradeEffect(FacilityUpgradeType.ReduceTime);

              SetLabelTimeReducePercent(timeReducePercent);
            }
            else
            {
              labelTime.text = Timer.ToString(itemData.ProductionTime);
              SetLabelTimeReducePercent(0);
            }

            timeContainer.SetActive(true);

            // Material slots are filled only for items with a production time, reading the dataId
            // that Init set above.
            RefreshMaterials();
          }
        }

        // 보유한 재료의 개수 표시
        StoreInfo.gameObject.SetActive(false);
        StoreInfo.gameObject.SetActive(true);

        // The storage is chosen by item type, and each storage icon is shown only if its id
        // matches.
        string storageId = User.Instance.FindWarehouseId(itemData.Type);
        QltonhouseIcon.gameObject.SetActive(storageId.Equals(Define.MelvatorHouseId));
        WarehouseIcon.gameObject.SetActive(storageId.Equals(Define.StorageId));
        SpecialWarehouseIcon.gameObject.SetActive(storageId.Equals(Define.SpecialStorageId));

        Dictionary<string, int> storage = User.Instance.Warehouse[storageId].Storage;

        // id converter
        itemId = User.Instance.GetItemId(itemId);

        // Stock is looked up under the id returned by GetItemId rather than the raw one; a missing
        // entry shows 0.
        LabelCount.text = (storage.ContainsKey(itemId) == false) ? "0" : storage[itemId].ToString();
      }

      Resize();
    }

    /// <summary>
    /// Opens the sell panel in place of the normal container. FloatingTooltipShop fills it, and
    /// Update stops moving and auto-closing the tooltip while it is active.
    /// </summary>
    public void ShowShop(GameObject obj, string itemId)
    {
      if (!Init(obj, itemId))
        return;

      Container.SetActive(false);
      ContainerShop.gameObject.SetActive(true);
      ContainerShop.Show(obj, itemId);
    }


    /// <summary>
    /// A positive percent shrinks the time text by 2 points, moves it left and shows the reduction
    /// label; zero or less restores the centered normal size. Nothing changes when no reduction
    /// label is assigned.
    /// </summary>
    void SetLabelTimeReducePercent(int timeReducePercent)
    {
      if (LabelTimeReduce != null)
      {
        labelTime.fontSize = (timeReducePercent > 0) ? LabelTimeFontSizeNormal - 2 : LabelTimeFontSizeNormal;
        labelTime.transform.localPosition = (timeReducePercent > 0) ? LabelTimePosLeft : LabelTimePosCenter;
        LabelTimeReduce.gameObject.SetActive(timeReducePercent > 0);
        if (timeReducePercent > 0)
          LabelTimeReduce.text = L.Format("TimeReduce.3", timeReducePercent);
      }
    }

    /// <summary>
    /// Fills the material slots from dataId's recipe. Slot i is shown only if the recipe has more
    /// than i entries, so entries beyond the slot array are not displayed. Counts use NGUI colour
    /// tags: green when the player has enough, red otherwise.
    /// </summary>
    public void RefreshMaterials()
    {
      if (!ConstData.Instance.Item.ContainsKey(dataId))
        return;

      ItemData itemData = ConstData.Instance.Item[dataId];

      int count = (itemData.Materials == null) ? 0 : itemData.Materials.Count;

      for (int i = 0, max = materials.Length; i < max; ++i)
      {
        UISprite icon = materials[i];
        icon.gameObject.SetActive(count > i);

        UILabel label = icon.GetComponentInChildren<UILabel>();
        if (label != null && count > i)
        {
          ItemData data = null;
          CountData requireItem = itemData.Materials[i];
          if (ConstData.Instance.Item.TryGetValue(requireItem.DataId, out data))
          {
            UIHelper.SetItemIcon(icon, requireItem.DataId, 0.44f, false);

            WarehouseModel storage = User.Instance.FindWarehouse(requireItem.DataId);
            int itemCount = 0;
            storage.Storage.TryGetValue(requireItem.DataId, out itemCount);
            // Example: owning 3 of 5 required shows a red 3 followed by /5; owning 5 or more turns
            // the count green.
            if (itemCount >= requireItem.Count)
              label.text = string.Format("[9be93e]{0}[-]/{1}", itemCount, requireItem.Count);
            else
              label.text = string.Format("[ff6363]{0}[-]/{1}", itemCount, requireItem.Count);
          }
          else if (ConstData.Instance.Currency.ContainsKey(requireItem.DataId))
          {
            // Currency requirements show only the required amount, coloured by whether the player
            // can pay it, with a fixed 40-pixel icon width.
            UIHelper.SetItemIcon(icon, requireItem.DataId, 0.44f, false);
            icon.width = 40;
            if (User.Instance.CheckCurrency(requireItem.DataId, requireItem.Count))
              label.text = string.Format("[9be93e]{0}[-]", requireItem.Count);
            else
              label.text = string.Format("[ff6363]{0}[-]", requireItem.Count);
          }
        }
      }
    }

    /// <summary>
    /// Containers are reset before the id check, so a rejected id still switches to the normal
    /// container but keeps the previous content, owner and dataId. An empty id skips the check.
    /// </summary>
    bool Init(GameObject obj, string itemId)
    {
      Container.SetActive(true);
      ContainerDeco.SetActive(false);

      ContainerShop.gameObject.SetActive(false);

      bool needCheckItem = (itemId != string.Empty);
      if (needCheckItem && !ConstData.Instance.Item.ContainsKey(itemId))
        return false;

      Clear();
      base.Show(obj);
      dataId = itemId;

      return true;
    }

    /// <summary>
    /// Unlike Init, this leaves container visibility to the caller.
    /// </summary>
    bool InitFacility(GameObject obj, string facilityId)
    {
      bool needCheckItem = (facilityId != string.Empty);
      if (needCheckItem && !ConstData.Instance.Facility.ContainsKey(facilityId))
        return false;

      Clear();
      base.Show(obj);
      dataId = facilityId;

      return true;
    }

    /// <summary>
    /// The table is repositioned first so the measured bounds reflect the current labels. Height is
    /// the table height plus 60, plus 22 more when there is no title; for example, a 100-unit table
    /// gives 160, or 182 untitled.
    /// </summary>
    public void Resize()
    {
      table.Reposition();

      int height = (int)NGUIMath.CalculateRelativeWidgetBounds(table.transform).size.y + 60;

      if (string.IsNullOrEmpty(labelName.text))
        height = height + 22;

      background.height = height;
    }

    #endregion
  }
}
