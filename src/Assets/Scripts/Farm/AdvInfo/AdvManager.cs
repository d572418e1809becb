/*
 * Controls the ruin dock part of the farm: the broken dock, its repair animation, the repaired
 * dock, and the airship that brings quests, along with the timed quest cycle. Start subscribes to
 * the farm render, farm switch and indicator events and installs the own-farm helper. A farm
 * switch replaces it with the friend or own variant depending on IsVisiting. Each farm render
 * calls the current helper's DrawAdv, after DurationTime and WaitingTime have been read once from
 * settings. The own-farm helper also runs a once-a-second coroutine that compares the quest start
 * time with these two durations and requests a new quest when the duration runs out.
 */
using UnityEngine;
using Melvator.Util;
using Melvator.UI;
using Melvator.Data;
using Melvator.Schema;
using Melvator.Action;
using Melvator.Trv;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

/// <summary>
/// 遺跡関連を管理するクラス.
/// </summary>
namespace Melvator.Farm{
	public class AdvManager : MonoBehaviour {
		public GameObject AdvDock;
		public AdvBreakDockFacility AdvBreakDock;
		public GameObject AdvRepairAnim;
		public AdvAirship AdvAirship;

		/// <summary>
		/// Set in Start and cleared by the first DrawAdv, which then loads the durations from
		/// settings.
		/// </summary>
		private bool isFirstInit = false;	// 初期化が必要かどうか

		/// <summary>
		/// クエストの持続時間(Seconds)
		/// </summary>
		public int DurationTime { get; private set; }
		/// <summary>
		/// クエスト再生成までの時間(Seconds)
		/// </summary>
		public int WaitingTime { get; private set; }
		
		/// <summary>
		/// Strategy for the farm being shown. It holds the manager whose scene objects it toggles
		/// and the user whose repair and quest state it reads.
		/// </summary>
		public abstract class AdvHelper{
			protected AdvManager advManager = null;
			protected UserSchema user = null;
			public abstract void DrawAdv();		// DrawAdvのHelper
			public abstract void CreateFirstQuest();	// CreateFirstQuestのHelper
			public AdvHelper(AdvManager advManager, UserSchema user){
				this.advManager = advManager;
				this.user = user;
			}
		}
		public class AdvHelperFriend:AdvHelper{
			public AdvHelperFriend(AdvManager manager, UserSchema user):base(manager, user){}
			public override void DrawAdv()
			{
				// A friend's farm only mirrors the repair state. The help marker and repair
				// animation stay hidden, and no quest timer starts.
				var isCompleteRepair = user.AdvDockRepiarIsComplete;

				if(advManager.AdvBreakDock != null)
				{
					advManager.AdvBreakDock.gameObject.SetActive(!isCompleteRepair);
					advManager.AdvBreakDock.HelpMelvator.SetActive(false);
				}

				if(advManager.AdvRepairAnim != null)
				{
					advManager.AdvRepairAnim.SetActive(false);
				}

				// 修復後に変更するオブジェクト
				if(advManager.AdvDock != null)
				{
					advManager.AdvDock.SetActive(isCompleteRepair);
				}

				if(advManager.AdvAirship != null)
				{
					advManager.AdvAirship.Init();
					// The airship is shown only once the dock is repaired and a quest is in
					// progress.
					advManager.AdvAirship.gameObject.SetActive(isCompleteRepair && user.AdvQuest != null && user.AdvQuest.IsInProgress());
					advManager.AdvAirship.SetAnim("Idle");
				}
			}
			public override void CreateFirstQuest()
			{
				// 友人は何もしない
			}
		}

		public class AdvHelperMine:AdvHelper{
			public AdvHelperMine(AdvManager manager, UserSchema user):base(manager, user){}

			public override void DrawAdv()
			{
				var isCompleteRepair = user.AdvDockRepiarIsComplete;
				var isRepairStart = user.AdvDockRepairStartTime > 0;
				
				// Terrainの真ん中にある岩の表示非表示
				if (advManager.AdvBreakDock != null) {
					advManager.AdvBreakDock.gameObject.SetActive(!isCompleteRepair);
					// The help marker appears only before repair completes and once the player's
					// level reaches the AdvUnlockLevel setting, which defaults to 14.
					var unlockLevel = SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14);
					var isOpened = User.Instance.Info.Level >= unlockLevel;
					advManager.AdvBreakDock.HelpMelvator.SetActive(!isCompleteRepair && isOpened);
					advManager.AdvBreakDock.Init();	// 修復状態に応じて初期化
				}
				
				// 修復中アニメーションの表示非表示
				if( advManager.AdvRepairAnim != null )
				{
					// The repair animation plays only after repair has started (a positive start
					// time) and before it completes.
					advManager.AdvRepairAnim.SetActive(!isCompleteRepair && isRepairStart);
				}

				// 修復後に変更するオブジェクト
				if(advManager.AdvDock != null)
				{
					advManager.AdvDock.SetActive(isCompleteRepair);
				}

				if(advManager.AdvAirship != null)
				{
					advManager.AdvAirship.Init();
					advManager.AdvAirship.gameObject.SetActive(isCompleteRepair && user.AdvQuest != null && user.AdvQuest.IsInProgress());
					advManager.AdvAirship.SetAnim("Idle");
				}

				// 依頼の表示制御
				if(user.AdvQuest != null)
				{
					// The timer runs on the manager, so it stops with the manager's GameObject.
					advManager.StartCoroutine(AdvQuestTimerCoroutine());
				}
			}

			public override void CreateFirstQuest()
			{
				// The indicator is hidden at the end of the coroutine, after the request's yield
				// returns.
				UIManager.Instance.ShowIndicator();
				// Runs on CoroutineManager rather than on the manager itself.
				CoroutineManager.Instance.StartCoroutine(CreateFirstQuestCorountine());
			}

			// 初回飛行船到来
			System.Collections.IEnumerator CreateFirstQuestCorountine()
			{
				// Rewards are hidden first. On response the new quest is stored, the airship
				// arrives and the quest timer starts.
				Farm.Instance.AdvManager.AdvAirship.Rewards.SetActive(false);
				ActionHelper<ResponseAdvQuest> helper = new ActionHelper<ResponseAdvQuest>(new GameAction.Adv.AdvCreateFirstAction(User.Instance.Context){GameObject = advManager.gameObject},false, false);
				yield return helper.StartCoroutine(res=>{
						User.Instance.AdvQuest = res.AdvQuest;
						advManager.AdvAirship.Come();
						advManager.StartCoroutine(AdvQuestTimerCoroutine());	// 残り時間を管理する
						return true;
					});
				UIManager.Instance.HideIndicator();
			}

			// 依頼を更新する周期。
			System.Collections.IEnumerator AdvQuestTimerCoroutine()
			{
				// Short delay before the first check. The manager reference is then tested in case
				// it was destroyed in the meantime.
				yield return new WaitForSeconds( 0.1f );
				if( advManager == null )
				{
					yield break;
				}

				var advAirship = advManager.AdvAirship;
				while( true )
				{
					yield return new WaitForSeconds(1);

					// コルーチン中断
					if( User.Instance.IsVisiting )
					{
						// Moving to another farm ends the loop. A later own-farm DrawAdv with a
						// quest starts a new one.
						break;
					}

					var quest = User.Instance.AdvQuest;
					if( quest == null )
					{
						continue;
					}
					
					var now = Melvator.Util.Timer.GetTimestamp();
					var elapsed = now - quest.StartedAt;	// クエスト開始からの経過時間
					UpdateTime(elapsed);	// 時間更新

					// 遺跡UIオブジェクトが存在しない、リクエスト送信状態の場合は何もしない
					if( advManager == null || StaticObjects.Instance.IsAdvDoingAction || advAirship == null || advAirship.IsMoving )
					{
						// While a refresh request is in flight (IsAdvDoingAction) or the airship
						// is still moving, only the time display above is updated.
						continue;
					}
					// 飛行船表示非表示
					if(elapsed < 0)	// 2回目到来までの待機時間
					{
						// Negative elapsed means the quest's start time is still in the future.
						// The airship is hidden and set to its Wait animation.
						if(advAirship.gameObject.activeSelf)
						{
							advAirship.gameObject.SetActive(false);
						}
						advAirship.SetAnim("Wait");
					}
					else if (0 <=elapsed && elapsed < advManager.DurationTime) // クエスト依頼が来ていて、持続時間内の場合
					{
						if(!advAirship.gameObject.activeSelf)
						{
							advAirship.Come();
						}
						continue;
					}
					else if (elapsed >= advManager.DurationTime)	// 持続時間を超えた場合
					{
						// This flag blocks the branches above on later ticks until the request
						// returns.
						StaticObjects.Instance.IsAdvDoingAction = true;

						// With the default 36000-second duration and 14400-second wait: elapsed
						// 40000 gives false, and the airship leaves. Elapsed 50400 or more gives
						// true, and the airship comes at once.
						var isStartNow = (elapsed >= (advManager.DurationTime + advManager.WaitingTime));	// サーバーに送るパラメータ デリバラーを見て依頼発生するならtrue
						
						// 受注できずに時間になったら消去してサーバーから新しい依頼を貰う。
						ActionHelper<ResponseAdvQuest> helper = new ActionHelper<ResponseAdvQuest>(new GameAction.Adv.AdvRefreshAction(User.Instance.Context, isStartNow){GameObject = advManager.gameObject},false, false);
						yield return helper.StartCoroutine(res=>{
							User.Instance.AdvQuest = res.AdvQuest;
							if( !User.Instance.IsVisiting ) {
								if( isStartNow ) {
									advAirship.Come();
								}
								else {
									advAirship.Leave(false);
								}
								Farm.Instance.AdvManager.SetIndicator(false);	// 依頼インジケーター消す
							}
							return true;
						}, res=>{
							// An Invalid result still replaces the local quest with the one
							// returned. Other failures leave the local quest as it is and return
							// false.
							if(res.Result == ResultType.Invalid)
							{
								User.Instance.AdvQuest = res.AdvQuest;
								return true;
							}
							return false;
						});
						StaticObjects.Instance.IsAdvDoingAction = false;
					}
				}
			}

			private void UpdateTime( long elapsed )
			{
				long remainTime = 0;

				// The displayed remaining time counts down to the start before the quest, counts
				// down to DurationTime during it, and is 0 after that. Example: DurationTime 36000
				// and elapsed 1000 give 35000; elapsed -300 gives 300.
				if( elapsed <= 0 )
				{	// 2回目到来までの待機時間
					remainTime = -elapsed;
				}
				else if ( 0 < elapsed && elapsed < advManager.DurationTime )
				{	// クエスト持続時間中
					remainTime = advManager.DurationTime - elapsed;
				}

				// 更新
				StaticObjects.Instance.AdvRemainTime = remainTime;
			}
		}
		private AdvHelper advHelper = null;
		void Start () {
			// Starts with the own-farm helper; OnSwitchFarm swaps it later.
			advHelper = new AdvHelperMine(this,User.Instance);
			GameEvent.GameEvent.FarmRender += DrawAdv;
			GameEvent.GameEvent.SwitchFarm += OnSwitchFarm;
			GameEvent.GameEvent.CheckAdvIndicator += OnCheckAdvIndicator;
			isFirstInit = true;
		}

		void OnDestroy(){
			// 遷移しなくなったらイベント解除する
			GameEvent.GameEvent.FarmRender -= DrawAdv;
			GameEvent.GameEvent.SwitchFarm -= OnSwitchFarm;
			GameEvent.GameEvent.CheckAdvIndicator -= OnCheckAdvIndicator;
		}
		
		void OnSwitchFarm(object sender, GameEvent.CommonEventArgs e){
			UserSchema user = User.Instance.CurrentFarmUser;
			if(User.Instance.IsVisiting) {
				advHelper = new AdvHelperFriend(this, user);
			}else{
				advHelper = new AdvHelperMine(this, user);	
			}
		}
		
		/// <summary>
		/// 崩落遺跡の描画
		/// </summary>
		void DrawAdv(object sender, GameEvent.CommonEventArgs e)
		{
			if(isFirstInit)
			{
				isFirstInit = false;
				// Defaults are in seconds: 36000 is ten hours for a quest, and 14400 is four hours
				// of waiting before a new one.
				DurationTime = SettingData.GetSettingValueAsInteger("DurationTime", 36000);
				WaitingTime = SettingData.GetSettingValueAsInteger("WaitingTime", 14400);
			}
			advHelper.DrawAdv();
		}

		// 指定クエストが持っている未完了の指示を、自分のクエストで照らし合わせて、
		// 1つでも完了しているものがある場合、インジケータを表示する。
		public void CheckHelp( AdvInfo quest )
		{
			var current = User.Instance.AdvQuest;
			if( current == null || current.Orders == null )
			{
				return;
			}
			if( quest == null || quest.Orders == null )
			{
				return;
			}
			// Orders are merged only for the same quest, and only while it is in progress.
			if( !current.IsInProgress() || current.AdvId != quest.AdvId )
			{
				return;
			}
			bool changed = false;
			// Orders are matched by index, and extra entries in the given quest are ignored.
			// Example: given [done, done] and local [done, open], slot 1 is copied, and the
			// indicator turns on only if slot 1 is a helped slot.
			for( int i = 0 ; i < quest.Orders.Count ; i++ )
			{
				if( i >= current.Orders.Count )
				{
					continue;
				}
				var c1 = current.Orders[i];
				var c2 = quest.Orders[i];
				if( c2.IsCompleted && !c1.IsCompleted )
				{
					c1.IsCompleted = c2.IsCompleted;
					changed |= quest.IsHelpedSlot(i);
				}
			}
			if( changed )
			{
				SetIndicator(true);
			}
		}
		// 初期一度目だけ飛ばしてくる
		public void CreateFirstQuest()
		{
			advHelper.CreateFirstQuest();
		}


		private void FocusToBreakDock(object sender, GameEvent.CommonEventArgs e) {
			if (AdvBreakDock != null) {
				AdvBreakDock.TryToFocus(null, null);
			}
		}
		private void OnCheckAdvIndicator(object sender, GameEvent.CheckAdvIndicatorEventArgs e) {
			// Shows the dock indicator when the event reports that help requests remain.
			AdvDock.GetComponent<UIFacility>().SetActiveIndicator(e.IsRequestedHelpRemain);
		}
		public void SetIndicator(bool enabled)
		{
			AdvDock.GetComponent<UIFacility>().SetActiveIndicator(enabled);
		}
	}
}
