/*
 * Keeps a list of farm Qlton units parented under this object, and runs their group reactions and
 * reward timers. InitBaseMelvator creates base units and adds them through AddMelvator. The query
 * and state methods walk that same list and skip null or inactive entries. RewardTimer starts a
 * coroutine that runs once a second outside visits: it recomputes each user model's remaining
 * seconds into RewardRemainTimes, flags matching ShopMelvator units as ready, and toggles an
 * indicator on the factory facility. UpdateTimeLock keeps these refreshes from overlapping with
 * ones started by RewardTimerRefreshNow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator.Farm.Unit;
using Melvator.Model;
using Melvator.Data;
using Melvator.GameEvent;
using Melvator.Util;

namespace Melvator.Farm.Gacha
{
	public class MelvatorManager : MonoBehaviour
	{
		public List<FarmMelvator> Qltons;
		public Dictionary<string, int> RewardRemainTimes;
		public bool UpdateTimeLock;

		private BasicObj melvatorHome = null;

		void Awake ()
		{
			Qltons = new List<FarmMelvator>();
			RewardRemainTimes = new Dictionary<string, int>();
		}
		
		public void InitBaseMelvator()
		{
			// Nothing is created until the tutorial step dictionary contains key 15.
			if (User.Instance.TutorialStep.ContainsKey(15) == false)
			{
				return;
			}

			// Falls back to 5 creation attempts when the setting is absent. Null or inactive
			// results are skipped, so fewer units than this count may be added.
			var count = SettingData.GetSettingValueAsInteger("FarmMelvatorCount", 5);

			for (int i = 0; i < count; i++)
			{
				var melvator = FarmMelvator.CreateBase(Farm.Instance);
				
				if (melvator == null || melvator.gameObject.activeSelf == false)
				{
					continue;
				}
				
				AddMelvator(melvator);
			}
		}
		
		public void ClearExceptBase()
		{
			// Walks backwards so RemoveAt does not shift entries that are still to be visited.
			// Base-type entries are destroyed and removed, null entries are only removed, and
			// every other type is kept.
			for (int i = Qltons.Count -1; i >= 0; i--)
			{
				var melvator = Qltons[i];
				if(melvator != null && melvator.Type != Melvator.Types.MelvatorType.Base)
				{
					continue;
				}
				if(melvator != null && melvator.gameObject != null)
				{
					Destroy(melvator.gameObject);
				}
				Qltons.RemoveAt(i);
			}
		}

		public void SetInfoBase()
		{
			for (int i = 0; i < Qltons.Count; i++)
			{
				var melvator = Qltons[i];
				if (melvator == null || melvator.gameObject.activeSelf == false ||
				    melvator.Type != Melvator.Types.MelvatorType.Base)
				{
					continue;
				}
				melvator.SetInfo();
			}
		}
		
		public void AddMelvator(FarmMelvator melvator)
		{
			// Parents the unit under this manager. There is no duplicate check, so adding the same
			// unit twice lists it twice.
			melvator.transform.parent = this.transform;
			Qltons.Add(melvator);
		}
		
		public bool Contains(FarmMelvator melvator)
		{
			return Qltons.Contains(melvator);
		}

		public void Remove(FarmMelvator melvator)
		{
			// Only drops the unit from the list; its GameObject is not destroyed.
			Qltons.Remove(melvator);
		}

		/// <summary>
		/// 건설/업그레이드 완료후, 근처 있는 Qlton을 크게 기뻐하는 상태로 돌린다.
		/// </summary>
		/// <param name='objectId'>
		/// Object identifier.
		/// </param>
		public void InteractMelvatorWithUpgradeFacility(string objectId)
		{
			FacilityModel facility = null;
			if (string.IsNullOrEmpty(objectId) ||
			    Farm.Instance.user.Facility.TryGetValue(objectId, out facility) == false)
			{
				return;
			}

			for (int i = 0; i < Qltons.Count; i++)
			{
				FarmMelvator melvator = Qltons[i];
				if (melvator == null ||
				    melvator.gameObject.activeSelf == false ||
				    Coordinate.IndexDistance(facility.Col, facility.Row, melvator.col, melvator.row) > 4)
				{
					continue;
				}
				melvator.SetState(FarmMelvator.State.BigHappy);
			}
		}
		
		public FarmMelvator GetNearestMelvator(int col, int row)
		{
			FarmMelvator nearestMelvator = null;
			int nearestDistance = int.MaxValue;

			for (int i = 0; i < Qltons.Count; i++)
			{
				FarmMelvator melvator = Qltons[i];

				if (null == melvator ||
				    melvator.gameObject.activeSelf == false ||
				    melvator.IsBusy == true)
				{
					continue;
				}

				int distance = Coordinate.IndexDistance(col, row, melvator.col, melvator.row);
				// The strict comparison keeps the earlier list entry on ties. The result is null
				// when every unit is null, inactive or busy.
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					nearestMelvator = melvator;
				}
			}

			return nearestMelvator;
		}

		/// <summary>
		/// Qlton들을 파티에 참여시키다.
		/// </summary>
		public void SetMelvatorParty()
		{
			for (int i = 0; i < Qltons.Count; i++)
			{
				FarmMelvator melvator = Qltons[i];
				
				if (melvator == null ||
				    melvator.gameObject.activeSelf == false ||
				    melvator.IsBusy == true)
				{
					continue;
				}
				melvator.SetState(FarmMelvator.State.RandomHappy);
			}
		}

		public void CheckMelvatorIndicator(string melvatorObjectId)
		{
			if (!Farm.Instance.Terrain.Facilities.ContainsKey(melvatorObjectId))
			{
				return;
			}
			Facility facility = Farm.Instance.Terrain.Facilities[melvatorObjectId];
			var melvator = facility.GetComponent<ShopMelvator>();
			if (melvator != null)
			{
				melvator.SetIndicator();
			}
		}

		public void RewardTimerRefreshNow()
		{
			StartCoroutine(UpdateCoroutine(null));
		}

		public void RewardTimer()
		{
			StartCoroutine(RewardTimerCoroutine());
		}

		IEnumerator RewardTimerCoroutine()
		{
			var objectIds = new List<string>();
			// Runs until this component stops. The refresh is skipped while visiting, but the
			// one-second wait still applies.
			while (true)
			{
				if (User.Instance.IsVisiting == false)
				{
					yield return UpdateCoroutine(objectIds);
				}
				yield return new WaitForSeconds(1f);
			}
		}

		IEnumerator UpdateCoroutine(List<string> objectIds)
		{
			// Yields a frame at a time while the flag is set, then holds it for the whole
			// synchronous UpdateTime call.
			while (UpdateTimeLock)
			{
				yield return null;
			}
			UpdateTimeLock = true;
			UpdateTime(ref objectIds);
			UpdateTimeLock = false;
		}

		private void UpdateTime(ref List<string> objectIds)
		{
			long now = Timer.GetTimestamp();
			// Replaces objectIds with a fresh snapshot of the user's model keys and looks each one
			// up again, so the caller's list contents are not used.
			objectIds = User.Instance.Qltons.Keys.ToList();

			int count = 0;
			for(int i = 0; i < objectIds.Count; i ++)
			{
				var key = objectIds[i];
				MelvatorModel theMelvatorModel = null;
				if (User.Instance.Qltons.TryGetValue(key, out theMelvatorModel) == false)
				{
					continue;
				}
				
				// For example, FinishAt 1000 and now 990 give 10, which is not ready. Now 1005
				// gives -5, which counts as ready.
				int remains = (int)(theMelvatorModel.FinishAt - now);
				RewardRemainTimes[key] = remains;

				if (remains <= 0)
				{
					++count;
				}
			}
			objectIds.Clear();

			for (int i = 0; i < Qltons.Count; i++)
			{
				if (Qltons[i] == null)
				{
					continue;
				}

				var shopMelvator = Qltons[i].gameObject.GetComponent<ShopMelvator>();				
				if (shopMelvator == null)
				{
					continue;
				}
				
				if (!RewardRemainTimes.ContainsKey(shopMelvator.ObjectId))
				{
					continue;
				}

				// Ready means not visiting and no seconds left, so 0 and below both count.
				shopMelvator.IsNormalRewardReady = !User.Instance.IsVisiting && !(RewardRemainTimes[shopMelvator.ObjectId] > 0);
			}
			
			SetMelvatorHomeIndicator(!User.Instance.IsVisiting && count > 0);
		}
		
		private void SetMelvatorHomeIndicator(bool isCreate)
		{
			// The factory's BasicObj is found once and then cached. If it is not found yet, the
			// indicator is left unchanged this round.
			if (melvatorHome == null)
			{
				var result = Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == Define.MelvatorFactoryId).FirstOrDefault();
				if (result == null)
				{
					return;
				}
				
				melvatorHome = result.GetComponent<BasicObj>();
				if (melvatorHome == null)
				{
					return;
				}
			}
			
			if (isCreate)
				melvatorHome.CreateIndicator();
			else
				melvatorHome.DestroyIndicator();
		}
	}
}
