/*
 * Holds one placed facility's saved state and derives its timing state from the current timestamp
 * and the item and facility tables in ConstData. Json.NET omits most fields when they hold their
 * default and fills that default when they are missing. Build progress is timed from CreateAt;
 * fields, livestock and fruit trees are timed from ProducingAt and the first queued item.
 * Factories use per-item start times in ProducingFactoryAt through GetCompletedCount, whose
 * production times come from CalcProductionTime with the facility's own, landmark and upgrade
 * reductions.
 */
using System;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;
using Newtonsoft.Json;
using System.ComponentModel;
using Melvator.Struct;

namespace Melvator.Model {
    public class FacilityModel {
        public string DataId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0L)]
        public long CreateAt { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0L)]
        public long DeletedAt { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int Level { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int Exp { get; set; }

        /// <summary>
        /// Row and Col are set only through SetColRow or by Json.NET during deserialization, where
        /// a missing value is filled with 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int Row { get; private set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int Col { get; private set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool Rotate { get; set; }

        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool IsStored { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int PrefabIdx { get; set; }

        public List<string> Producing { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0L)]
        public long ProducingAt { get; set; }

        public List<long> ProducingFactoryAt { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int SlotCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int DisposableSlotCount { get; set; }


        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(default(string))]
        public string Cage {get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(default(List<string>))]
        public List<string> Livestocks { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int HelpReceived { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(default(string))]
        public string HelperUid { get; set; }
		

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
		public int TimeReducePercent {get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(default(string))]
		public string TimeReduceDecoObjectId {get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(default(string))]
        public string TimeReduceFacilityObjectId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(default(FacilityUpgradeInfo))]
		public FacilityUpgradeInfo UpgradeInfo {get; set; }

        /// <summary>
        /// Passing false lets the constructor store -1 for both coordinates, which a default
        /// SetColRow call would refuse.
        /// </summary>
        public FacilityModel() {
            this.Producing = new List<string>();
            this.Livestocks = new List<string>();
            this.ProducingFactoryAt = new List<long>();
            this.PrefabIdx = 0;
             this.SetColRow(-1, -1, false);
        }

        /// <summary>
        /// With isNotInit true, a -1 in either coordinate makes the call do nothing, so the
        /// previous position is kept.
        /// </summary>
        public void SetColRow(int col, int row, bool isNotInit = true) {
            if (isNotInit && (col == -1 || row == -1)) {
                return;
            }
            this.Col = col;
            this.Row = row;
        }
        /// <summary>
        /// Returns the ids of the finished items at the head of the queue, or null rather than an
        /// empty list when nothing is queued or finished.
        /// </summary>
        public List<string> GetCompletedItems(UserSchema user) {
            var producingCount = this.Producing.Count;
            int completeCount = this.GetCompletedCount(user);
            if (producingCount == 0 || completeCount == 0) {
                return null;
            } else {
                var itemList = new List<string>();
                for (var i = 0; i < completeCount; i++) {
                    itemList.Add(this.Producing[i]);
                }
                return itemList;
            }
        }
        public int GetCompletedCount(UserSchema user) {
            int remain = 0;
            return this.GetCompletedCount(user,out remain);
        }
        /// <summary>
        /// Sums adjusted production times along the queue and counts each item whose running total
        /// has passed since its start. It stops at the first unfinished item and reports that
        /// item's remaining seconds in remain. Items sharing a start time run back to back, while a
        /// start later than the previous one resets the sum. Example: starts 100 and 100, times 60
        /// and 30, now 170. The first needs 60 of 70 seconds and is done; the second needs 90, so
        /// the result is 1 with remain 20. remain stays 0 when everything is finished.
        /// </summary>
        public int GetCompletedCount(UserSchema user,out int remain) {
            remain = 0;
            long now = Timer.GetTimestamp();
            int completeCount = 0;
            int sumAdjustedProductionTime = 0;
            for (int i = 0; i < this.Producing.Count; i++) {
                string itemId = this.Producing[i];

                long startAt = 0;
                if (this.ProducingFactoryAt.Count > i) {
                    startAt = this.ProducingFactoryAt[i];
                    if(i > 0 && this.ProducingFactoryAt[i].CompareTo(this.ProducingFactoryAt[i-1]) > 0) {
						sumAdjustedProductionTime = 0;
                    }
                }

                sumAdjustedProductionTime += this.CalcProductionTime(user,itemId);

                int passedTime = (int)(now - startAt);

                if (sumAdjustedProductionTime > passedTime) { // 생산 물건이 남아있음.
                    remain = sumAdjustedProductionTime - passedTime;
                    break;
                }
                completeCount += 1;
            }

            return completeCount;
        }
		/// <summary>
		/// The reduction percent adds TimeReducePercent, the landmark found by
		/// TimeReduceDecoObjectId when a user is given, and the upgrade ReduceTime effect, and the
		/// cut is rounded up. Example: 45 seconds with 10 percent cuts ceil(4.5) = 5, giving 40.
		/// Unknown items take 0 seconds.
		/// </summary>
		public int CalcProductionTime(UserSchema user, string itemId) {
			ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(itemId,out itemData)) {
                return 0;
            }

			int reducePercent = 0;
			reducePercent += this.TimeReducePercent;
			LandmarkData landmark;
            if (user != null && user.TryGetLandmarkData(this.TimeReduceDecoObjectId,out landmark)) {
				reducePercent += landmark.Reduce;
			}
			if (UpgradeInfo != null) {
				reducePercent += UpgradeInfo.GetUpgradeEffect(FacilityUpgradeType.ReduceTime);
			}
			int reduceTime = (int)Math.Ceiling(itemData.ProductionTime * (0.01f * reducePercent));
			return itemData.ProductionTime - reduceTime;
		}
		/// <summary>
		/// Idle for unknown data, zero BuildTime or an already activated facility. Otherwise it is
		/// InProgress until BuildTime seconds after CreateAt, then Complete until Activate sets
		/// Level to 1.
		/// </summary>
		public FacilityState GetBuildState() {
			if (!ConstData.Instance.Facility.ContainsKey (DataId)) {
				return FacilityState.Idle;
			}
			var facilityData = ConstData.Instance.Facility [DataId];
            if(facilityData.BuildTime == 0 || Level > 0) {
                return FacilityState.Idle;
            }
			long now = Timer.GetTimestamp ();
			int elapsed = (int)(now - CreateAt);
			var remains = (facilityData.BuildTime - elapsed);
			if (remains > 0) {
				return FacilityState.InProgress;
			}

			if (Level == 0) {
				return FacilityState.Complete;
			}

			return FacilityState.Idle;
		}

		public void Activate() {
			Level = 1;
		}

        /// <summary>
        /// Only the first queued item matters, timed from ProducingAt; an unknown item id reports
        /// Idle.
        /// </summary>
        public FacilityState GetFieldState() {
            if (Producing.Count == 0) {
                return FacilityState.Idle;
            }
            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - ProducingAt);
            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(Producing [0], out itemData)) {
                return FacilityState.Idle;
            }

			var remains = (itemData.ProductionTime - elapsed);
            if (remains > 0) {
                return FacilityState.InProgress;
            }

            return FacilityState.Complete;
        }

        /// <summary>
        /// WaitNetwork means items are queued but no start times exist yet; Complete means at least
        /// one item is finished, even if others are still running.
        /// </summary>
        public FacilityState GetFactoryState(UserSchema user) {
            if (this.Producing.Count == 0) {
                return FacilityState.Idle;
            }

            if(this.ProducingFactoryAt.Count == 0) {
                return FacilityState.WaitNetwork;
            }

			if (this.GetCompletedCount(user) > 0) {
                return FacilityState.Complete;
            }

            return FacilityState.InProgress;
        }

        public FacilityState GetLivestockState() {
            if (Producing.Count == 0) {
                return FacilityState.Idle;
            }

            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - ProducingAt);
            string itemId = this.Producing [0];
            ItemData itemData;
            // Unlike the other state methods, an unknown item id here also clears the queue, so
            // later calls report Idle.
            if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData)) {
                this.Producing.Clear();
                return FacilityState.Idle;
            }
            int remains = (itemData.ProductionTime - elapsed);
            if (remains <= 0) {
                return FacilityState.Complete;
            }
			return FacilityState.InProgress;
        }

        /// <summary>
        /// Disabled once Level reaches the count of IntParams in its facility data, checked before
        /// the queue; a queued item with ProducingAt 0 reports WaitNetwork.
        /// </summary>
        public FacilityState GetFruitTreeState() {
			var maxLevel = GetFruitTreeMaxLevel();
			if (maxLevel <= Level) {
				return FacilityState.Disabled;
			}
            if (Producing.Count == 0) {
                return FacilityState.Idle;
            }

			if (ProducingAt == 0) {
				return FacilityState.WaitNetwork;
			}
            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - ProducingAt);
            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(Producing [0], out itemData)) {
                return FacilityState.Idle;
            }

			int remains = (itemData.ProductionTime - elapsed);
            if (remains <= 0) {
                return FacilityState.Complete;
            }
			return FacilityState.InProgress;
        }

		public int GetFruitTreeMaxLevel () {
			var facilityData = ConstData.Instance.Facility [DataId];
			var maxLevel = facilityData.IntParams.Count;
			return maxLevel;
		}
	}
}
