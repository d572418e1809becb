/*
 * Advances the tutorial by recording the sent step and then calling, by reflection, the public
 * parameterless method named after that TutorialStep value. Steps with no matching method just
 * return OK. Skipping marks steps 1 to 15 done and hands off to the server. Step methods act on
 * the user's farm: they move production or build timestamps earlier, grant items, or install a
 * first melvator after moving the tutorial quest on.
 */
using System.Reflection;
using Melvator.Attribute;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.Util;
using Melvator.GameEvent;

namespace Melvator.GameAction
{
    /// <summary>
    /// チュートリアルを進める。
    /// </summary>
    [ActionInfo(RequestType.Tutorial, typeof(ResponseBase))]
    public class TutorialAction : ActionBase
    {
		/// <summary>
		/// 赤のボードクエを作成する。
		/// </summary>
		/// <returns>生成した赤のボードクエのobjectId</returns>
		/// <param name="user">User.</param>
		public static int CreateRedMelvatorBoardQuest(UserSchema user){
			// Always uses object ID 3 and overwrites any board quest already stored under key "3".
			var objectId = 3;

			var model = new BoardQuestModel();
			model.NameKey1 = 1;
			model.NameKey2 = 1;
			model.RewardExp = 10;
			model.RewardGameMoney = 10;
			model.Orders = new System.Collections.Generic.List<BoardQuestOrderModel>();
			model.Orders.Add(new BoardQuestOrderModel()
				{
					DataId = "red1",
					Count = 1,
				});
			user.BoardQuest[objectId.ToString()] = model;

			return objectId;
		}

        /// <summary>
        /// チュートリアルのステップを進めるアクション。
        /// </summary>
        /// <param name="context">セッションのコンテキスト</param>
        /// <param name="step">ステップ数</param>
        /// <param name="isSkip">スキップするかどうか</param>
        /// <param name="locale">ロケール</param>
        public TutorialAction(Context.BaseSessionContext context, int step, bool isSkip, string locale) : base(context)
        {
			this.Step = step;
			this.IsSkip = isSkip;
			this.Locale = locale;
        }

		/// <summary>
		/// ステップ数。
		/// </summary>
		public int Step
		{ get; set; }
		public bool IsSkip
		{ get; set; }

		public string Locale{ get; set; }

		/// <summary>
		/// アクションを実行する。
		/// </summary>
		/// <returns></returns>
		[RunOnServer(RunOnServerType.DependsOnParamater)]
		public override ResponseBase Execute()
		{
			if (this.IsSkip) {
				return Skip ();
			} else {
				var user = Context.User;
                // Step 10010 is always rejected, before anything is recorded.
                if (this.Step == 10010)
                {
                    return ResultType.Invalid;
                }
				// クライアントが送ってきたインデックスをセットする

                if (user.TutorialStep.ContainsKey(this.Step))
                {
                    // A repeated step is allowed only up to 15; any repeat above 15 is rejected as
                    // Invalid.
                    if (this.Step > 15)
                    {
                        return ResultType.Invalid;
                    }
                }
			    // The step is recorded before dispatch, so steps with no handler method are still
			    // marked done.
			    user.TutorialStep [this.Step] = 1;

				// An enum value with no name turns into a digit string, and no method can have
				// that name, so GetMethod returns null and the result is OK.
				var methodName = ((TutorialStep)Step).ToString ();
				MethodInfo mi = this.GetType ().GetMethod (methodName);
				if (mi == null) {
					return ResultType.OK;
				} else {
					// The handler's ResponseBase is returned as is; Invoke passes no arguments, so
					// handlers must take no parameters.
					return (ResponseBase)mi.Invoke (this, null);
				}
			}
        }

		/// <summary>
		/// ローカルでのActionの実行。
		/// </summary>
		/// <returns></returns>
		public override ResponseBase ExecuteLocal()
		{
			// Local execution runs the same path as Execute, including the reflection dispatch.
			return Execute ();
		}

		public ResponseBase Skip(){
			var user = Context.User;

			// Only a Step from 1 to 15 triggers the fill. Missing or zero entries for steps 1 to
			// 15 are set to 1, and other values are left as they are.
			if (this.Step >= 1
			    && this.Step <= 15) {
				for (var i = 1; i <= 15; i++) {
					if (!user.TutorialStep.ContainsKey (i) || user.TutorialStep [i] == 0) {
						user.TutorialStep [i] = 1;
					}
				}
			}

			return ResultType.RunOnServer;
		}

		/// <summary>
		/// For each chicken facility with a non-empty production queue, ProducingAt moves earlier
		/// by the production time of the first queued item; an item with no item data is left
		/// unchanged.
		/// </summary>
		public ResponseBase FeedingChickens()
		{
			foreach (var pair in Context.User.Facility)
			{
				if (pair.Value.DataId != Define.ChickenId)
				{
					continue;
				}
				if (pair.Value.Producing.Count == 0)
				{
					continue;
				}
				ItemData data;
				if (ConstData.Instance.Item.TryGetValue(pair.Value.Producing[0], out data))
				{
					pair.Value.ProducingAt -= data.ProductionTime;
				}
			}

			return ResultType.OK;
		}

		/// <summary>
		/// Moves CreateAt earlier by the feed factory's build time, but only for the first feed
		/// factory found, because of the break.
		/// </summary>
		public ResponseBase BuildingFeedMill()
		{
			var response = new ResponseBase();

			foreach (var pair in Context.User.Facility)
			{
				if (pair.Value.DataId != Define.FeedFactoryId)
				{
					continue;
				}

				FacilityData data;
				if (ConstData.Instance.Facility.TryGetValue(Define.FeedFactoryId, out data))
				{
					pair.Value.CreateAt -= data.BuildTime;
					break;
				}
			}

			response.Result = ResultType.OK;
			return response;
		}

		public ResponseBase ProduceChickenFeed()
		{
            return new ResponseBase {
				Result = ResultType.OK
			};
		}

		public ResponseBase AddingFields()
		{
			return ResultType.OK;
		}

		public ResponseBase BuildingOven()
		{
			return ResultType.OK;
		}

		public ResponseBase RoadsideShopAds()
		{
			// Grants the item and also raises the matching earn event.
			Context.User.EarnItem("20100020", 1);
            Context.User.EventEarnItem(GameObject, "20100020", 1);
			return ResultType.OK;
		}

		public ResponseBase RoadsideShopPrepare()
		{
			// Removes the recorded step 120 before granting the item.
			Context.User.TutorialStep.Remove (120);
			Context.User.EarnItem("20100010", 1);
            Context.User.EventEarnItem(GameObject, "20100010", 1);
			return ResultType.OK;
		}

		public ResponseBase RoadsideShop()
		{
			// Grants the item without raising an earn event.
			Context.User.EarnItem("20100010", 1);
			return ResultType.OK;
		}

		public ResponseBase Adv()
		{
			return ResultType.OK;
		}

        /// <summary>
        /// Finds the first quest whose first mission is MelvatorTutorial and replaces it, under the
        /// same key, with its next quest. Quests whose goal is a board quest or adventure
        /// completion are skipped, and so are follow quests once the follow cap is reached.
        /// </summary>
        private void CompleteQuest(UserSchema user)
        {
            string key = string.Empty;
            QuestModel questModel = null;
            QuestData questData = null;
            foreach (var pair in user.Quests)
            {
                if (ConstData.Instance.Quest.TryGetValue(pair.Value.Id, out questData))
                {
                    if (questData.Missions != null && questData.Missions.Count > 0 && questData.Missions[0].Type == MissionType.MelvatorTutorial)
                    {
                        // 全国ショップしょんからで終了になるクエスト
                        key = pair.Key;
                        questModel = pair.Value;
                        break;
                    }
                }
            }
            // Without a match, questModel stays null and nothing changes; a quest with no NextId
            // also ends here.
            if (questModel == null || questData == null || string.IsNullOrEmpty(questData.NextId))
            {
                return;
            }
            QuestData nextQuest = null;
            // 次のクエストを取得する
            if (!ConstData.Instance.Quest.TryGetValue(questData.NextId, out nextQuest))
            {
                return;
            }
            // ボードクエやアドベンチャーの完了がゴールのクエストは飛ばす
            while (user.HasQuestMission(nextQuest, MissionType.BoardQuestComplete)
                || user.HasQuestMission(nextQuest, MissionType.AdvComplete))
            {
                if (string.IsNullOrEmpty(nextQuest.NextId) || !ConstData.Instance.Quest.ContainsKey(nextQuest.NextId))
                {
                    nextQuest = null;
                }
                else
                {
                    nextQuest = ConstData.Instance.Quest[nextQuest.NextId];
                }
            }

            // 30 is the fallback cap; follow-mission quests are skipped while the user's
            // FollowCount is at or above it.
            var maxFollowCount = SettingData.GetSettingValueAsInteger("SocialMaxFollowCount", 30);
            while (nextQuest != null && nextQuest.Missions.Count > 0 && nextQuest.Missions[0].Type == MissionType.Follow && user.FollowCount >= maxFollowCount)
            {
                if (string.IsNullOrEmpty(nextQuest.NextId) || !ConstData.Instance.Quest.ContainsKey(nextQuest.NextId))
                {
                    nextQuest = null;
                }
                else
                {
                    nextQuest = ConstData.Instance.Quest[nextQuest.NextId];
                }
            }
            if (nextQuest == null)
            {
                return;
            }

            // The new quest gets a fresh QuestModel sized to its mission count.
            user.Quests[key] = new QuestModel(nextQuest.Id, nextQuest.Missions.Count);

            // The quest event fires only when the user's level already meets the new quest's
            // unlock level.
            if (nextQuest.UnlockLevel <= user.Info.Level)
            {
                // ゴールがクエストを実行できるレベルならゴール演出を行う
                GameEvent.GameEvent.OnQuest(null, new QuestEventArgs(key, nextQuest.Id, true, false));
            }
        }
        /// <summary>
        /// 農ころをしょんから待機状態にして出荷できるようにする。
        /// </summary>
        public ResponseBase MelvatorFeed()
        {
			// Moves the tutorial quest on in every case. If the user has no melvators yet, it also
			// installs facility "30001", places it on the farm and sets up its melvator state.
			// FullSync is then always requested.
			var user = Context.User;
			// クエストを先に進めておく
            this.CompleteQuest (user);

			if (user.Qltons == null || user.Qltons.Count <= 0)
			{
				//農ことインストール
				var dataId = "30001"; //農ころ地鶏(占有)

				//建築
				var timestamp = Timer.GetTimestamp();
				var objectId = user.NewFacilityObjectId();
				var model2 = new FacilityModel()
				{
					DataId = dataId,
					CreateAt = timestamp
				};
				model2.Activate();
				user.Facility.Add(objectId, model2);
				// Placing on the terrain at 20,0 and updating the bottom UI happen only if the
				// farm has no facility under this ID yet.
				if (!Farm.Farm.Instance.Terrain.Facilities.ContainsKey (objectId)) {
					var facility = Farm.Farm.Instance.CreateFacility (objectId, model2);
					Farm.Farm.Instance.Terrain.AddFacility (objectId, facility, 20, 0);
					FacilityData facilityData;
					if (ConstData.Instance.Facility.TryGetValue (dataId, out facilityData)) {
						FarmUI.Instance.bottom.UpdateInstalledMelvator (1);
						FarmUI.Instance.bottom.UpdateDP (1, facilityData.GreenPoint);
					}
				}

				//完成
			    if (user.Qltons == null)
			    {
			        user.Qltons = new System.Collections.Generic.Dictionary<string, Model.MelvatorModel>();
			    }

				var melvatorData = ConstData.Instance.Qltons.Find(x => x.DataId == dataId && x.Level == 1);
				var finishAt = timestamp + melvatorData.Time;
				var melvator = new MelvatorModel(timestamp, finishAt, dataId, Locale);

				// Builds 5 queue items, each from the previous item's DataId, in the same way as a
				// purchase does.
				for (var i = 0; i < 5; i++) {
					var predataId = i > 0 ? melvator.Queue [i - 1].DataId : string.Empty;
					melvator.Queue.Add(QltonsHelper.CreateItem (user, predataId));
				}

				// Sets Exp to the level-1 EarnExp before any reward is claimed.
				melvator.Exp = melvatorData.EarnExp;
				// "30300040" is the fallback item ID; Trim removes surrounding whitespace from the
				// setting value.
				var baseFeedId = SettingData.GetSettingValue ("MelvatorTutorialEarnItem", "30300040").Trim();
				user.EarnItem(baseFeedId, 3);

				user.Qltons[objectId] = melvator;
			}

			Context.FullSync = true;
			return ResultType.OK;
		}
    }
}
