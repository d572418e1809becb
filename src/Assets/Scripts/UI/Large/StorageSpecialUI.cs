/*
 * Shows the special warehouse. Start looks up the player's warehouse model, its static definition
 * and the setting for its current level, and stops quietly if any of them is missing. It then
 * lists each item type the warehouse can hold, skipping ids found in ItemMapping, with the
 * player's count. The list is sorted by count in descending order and one slot is built per entry.
 * A label and a slider show the total stored against the level's capacity. ItemSpend is subscribed
 * only after the lookups succeed and is unsubscribed in OnCloseUI, which also destroys the slots.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Melvator;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Data;
using Melvator.UI.Slot;
using GameEventPro = Melvator.GameEvent.GameEvent;
using Melvator.GameEvent;
using Melvator.Sound;

namespace Melvator.UI.Large {
	public class StorageSpecialUI : UIBase {
		public UISlider Slider;
		public UILabel LabelCount;
		public UIGrid Grid;
		public GameObject SlotPrefab;
		public UIScrollView ScrollView;
		private List<DataInfo> storage;
		private WarehouseModel warehouseModel;
		private WarehouseSettingData warehouseSettingData;

		public override void OnBackBtn() {
			Close();
		}
		
		public override void OnCloseUI() {
			GameEventPro.ItemSpend -= OnItemSpend;

			for (int i = 0; i < Grid.transform.childCount; i++) {
				Destroy(Grid.transform.GetChild(i).gameObject);
			}
		}

		public void Close() {
			UIManager.Instance.Close(this, string.Empty);
		}

		private void Start() {
			// 1. 스토리지 데이터 얻기
			if (!User.Instance.Warehouse.TryGetValue(Define.SpecialStorageId, out warehouseModel)) {
				// Returning here leaves storage null and no handler subscribed; the later -= in
				// OnCloseUI is harmless when nothing was added.
				return;
			}
			// 2. 스토리지 데이터 얻기
			WarehouseData warehouseData;
			if (!ConstData.Instance.Warehouse.TryGetValue(Define.SpecialStorageId, out warehouseData)) {
				return;
			}
			// 3. 스토리지 세팅 데이터 얻기
			warehouseSettingData = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == Define.SpecialStorageId && x.Level == warehouseModel.Level);
			if (warehouseSettingData == null) {
				return;
			}

			GameEventPro.ItemSpend += OnItemSpend;

			// 4. 스토리지 데이터 리스트 업
			storage = new List<DataInfo>();
			
			foreach (KeyValuePair<string, ItemData> item in ConstData.Instance.Item) {
				// 현재 스토리지에 들어가지 않는다면 패스
				if (!warehouseData.ContainableItemTypes.Contains(item.Value.Type)) {
					continue;
				}

				string itemId = item.Key;
				if (ConstData.Instance.ItemMapping.ContainsKey(itemId)) {
					continue;
				}

				storage.Add(new DataInfo {
					ObjectType = ObjectType.Item,
					DataId = itemId,
					Count = User.Instance.GetItemCount(itemId)
				});
			}

			// 5. 스토리지 아이템 소팅
			storage.Sort((x, y) => {
				if (x.Count > y.Count) return -1;
				else if (x.Count < y.Count) return 1;
				return 0;
			});
			
			// 6. 스토리지 그리드 아이템 생성
			for (int i = 0, len = storage.Count; i < len; i++) {
				// 스토리지 슬롯 생성
				GameObject go = NGUITools.AddChild(Grid.gameObject, SlotPrefab);
				go.SetActive(true);
				
				RoadSideItemSlot roadSideItemSlot = go.GetComponent<RoadSideItemSlot>();
				// The slot index equals the storage index, and UpdateItem relies on this when it
				// maps grid children back to storage entries.
				roadSideItemSlot.SetItemSlot(i, storage[i], 0.8f);
			}
			
			// 7. 라벨 카운트 설정
			int totalAmount = warehouseModel.GetTotalCount();
			int totalStack = warehouseSettingData.Capacity;
			LabelCount.text = L.Format(string.Format("Warehouse.{0}", Define.SpecialStorageId), totalAmount, totalStack);
			
			// 8. 그래프
			float value = (float)totalAmount / (float)totalStack;
			// The slider starts at a random point within 0.1 of the target and bounces onto it
			// over 1.2 seconds. For example, 30 of 120 gives 0.25, starting somewhere between 0.15
			// and 0.35.
			Slider.value = UnityEngine.Random.Range(value - 0.1f, value + 0.1f);
			HOTween.To(Slider, 1.2f, "value", value, false, EaseType.EaseOutBounce, 0f);
			
			// 9. 창고 열리는 소리
			SoundManager.Instance.PlaySound("tap_specialstorage.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
			
			//출력시 간혹 이상하게 나타나는 문제가 있다, 한박자쉬고 ScrollView.ResetPosition을 한번더 불러준다.
			StartCoroutine(GridCoroutine());	
		}

		private void OnItemSpend(object sender, ItemEventArgs e) {
			if (storage != null) {
				foreach (DataInfo info in storage) {
					if (info.DataId == e.DataId) {
						// Only the first entry with a matching id is reduced. The list is not
						// re-sorted, so slots keep their order and counts update in place.
						info.Count -= e.Count;
						break;
					}
				}
			}
			
			UpdateItem();
		}

		private void UpdateItem() {
			// 그리드 아이템 업데이트
			for (int i = 0; i < Grid.transform.childCount; i++) {
				RoadSideItemSlot roadSideItemSlot = Grid.transform.GetChild(i).GetComponent<RoadSideItemSlot>();
				if (roadSideItemSlot != null) {
					// Child i is redrawn from storage[i], which assumes the grid holds exactly the
					// slots built in Start, in the same order.
					roadSideItemSlot.SetItemSlot(i, storage[i], 0.8f);
				}
			}

			// 라벨 카운트 설정
			int totalAmount = warehouseModel.GetTotalCount();
			int totalStack = warehouseSettingData.Capacity;
			LabelCount.text = L.Format(string.Format("Warehouse.{0}", Define.SpecialStorageId), totalAmount, totalStack);

			// 그래프
			float value = (float)totalAmount / (float)totalStack;
			// Unlike Start, the update tweens from the slider's current value with no random
			// offset.
			HOTween.To(Slider, 1.2f, "value", value, false, EaseType.EaseOutBounce, 0f);
		}
		
		/// <summary>
		/// The grid is repositioned one frame after Start, and the scroll view is reset a frame
		/// later, so the reset measures the final grid layout.
		/// </summary>
		IEnumerator GridCoroutine(){
			yield return null;
			Grid.Reposition();
			yield return null;
			ScrollView.ResetPosition();

		}
	}
}
