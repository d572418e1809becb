/*
 * Central static hub for game-wide notifications: code that detects a change calls the matching On
 * method, and any listener that attached to the static event with += receives the sender and
 * argument object. Each raiser copies the event's delegate into a local before the null check, so
 * a handler removed on another thread between the check and the call cannot cause a null
 * invocation. When nothing is subscribed, the raise does nothing and the notification is lost.
 * Because the events are static, they keep every subscribed handler's target object reachable
 * until it unsubscribes with -=.
 */
namespace Melvator.GameEvent
{
    public static class GameEvent
    {
        /// <summary>
        /// Same shape as EventHandler&lt;T&gt;, but it has no constraint requiring TEventArgs to
        /// derive from EventArgs, so any type can serve as the payload.
        /// </summary>
        public delegate void GameEventHandler<TEventArgs>(object sender, TEventArgs e);

        public static event GameEventHandler<ExpEventArgs> Exp;
        /// <summary>
        /// Every raiser below follows this pattern: copy the event to a local, test it for null,
        /// then invoke it. Handlers run synchronously in subscription order, so an exception in one
        /// handler propagates to the caller and the remaining handlers do not run.
        /// </summary>
        public static void OnExp(object sender, ExpEventArgs e) { GameEventHandler<ExpEventArgs> handler = Exp; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<LevelEventArgs> Level;
        /// <summary>
        /// Unlike the other raisers, this one takes no sender and always passes null, so Level
        /// handlers must not rely on the sender argument.
        /// </summary>
        public static void OnLevel(LevelEventArgs e) { GameEventHandler<LevelEventArgs> handler = Level; if (handler != null) handler(null, e); }

        public static event GameEventHandler<AddBoardQuestEventArgs> AddBoardQuest;
        /// <summary>
        /// The method name differs from the event it raises: calling OnLevelupAddQuest fires
        /// AddBoardQuest.
        /// </summary>
        public static void OnLevelupAddQuest(object sender, AddBoardQuestEventArgs e) { GameEventHandler<AddBoardQuestEventArgs> handler = AddBoardQuest; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<BoardQuestVisibleArgs> BoardQuestVisible;
        public static void OnBoardQuestVisible(object sender, BoardQuestVisibleArgs e) { GameEventHandler<BoardQuestVisibleArgs> handler = BoardQuestVisible; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<ItemEventArgs> ItemEarn;
        /// <summary>
        /// ItemEarn and ItemSpend share ItemEventArgs, so a handler can only tell earning from
        /// spending by which event it subscribed to.
        /// </summary>
        public static void OnItemEarn(object sender, ItemEventArgs e) { GameEventHandler<ItemEventArgs> handler = ItemEarn; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<ItemEventArgs> ItemSpend;
        public static void OnItemSpend(object sender, ItemEventArgs e) { GameEventHandler<ItemEventArgs> handler = ItemSpend; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<CurrencyEventArgs> CurrencyEarn;
        /// <summary>
        /// CurrencyEarn and CurrencySpend likewise share one argument type and keep separate
        /// subscriber lists.
        /// </summary>
        public static void OnCurrencyEarn(object sender, CurrencyEventArgs e) { GameEventHandler<CurrencyEventArgs> handler = CurrencyEarn; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<CurrencyEventArgs> CurrencySpend;
        public static void OnCurrencySpend(object sender, CurrencyEventArgs e) { GameEventHandler<CurrencyEventArgs> handler = CurrencySpend; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<FacilityEventArgs> FacilityAdded;
        /// <summary>
        /// FacilityAdded, FacilityRemoved, FacilityGather and FacilityRest all carry
        /// FacilityEventArgs, while FacilityUpgrade uses its own argument type.
        /// </summary>
        public static void OnFacilityAdded(object sender, FacilityEventArgs e) { GameEventHandler<FacilityEventArgs> handler = FacilityAdded; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<FacilityEventArgs> FacilityRemoved;
        public static void OnFacilityRemoved(object sender, FacilityEventArgs e) { GameEventHandler<FacilityEventArgs> handler = FacilityRemoved; if (handler != null) handler(sender, e); }
        public static event GameEventHandler<FacilityUpgradeEventArgs> FacilityUpgrade;
        public static void OnFacilityUpgrade(object sender, FacilityUpgradeEventArgs e) { GameEventHandler<FacilityUpgradeEventArgs> handler = FacilityUpgrade; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<FacilityEventArgs> FacilityGather;
        public static void OnFacilityGather(object sender, FacilityEventArgs e) { GameEventHandler<FacilityEventArgs> handler = FacilityGather; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<FacilityEventArgs> FacilityRest;
        public static void OnFacilityRest(object sender, FacilityEventArgs e) { GameEventHandler<FacilityEventArgs> handler = FacilityRest; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<CommonEventArgs> HappySecondsAdded;
        /// <summary>
        /// Several unrelated events carry CommonEventArgs, so the argument type alone does not
        /// identify which notification occurred.
        /// </summary>
        public static void OnHappySecondsAdded(object sender, CommonEventArgs e) { GameEventHandler<CommonEventArgs> handler = HappySecondsAdded; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<CommonEventArgs> DecoEarn;
        public static void OnDecoEarn(object sender, CommonEventArgs e) { GameEventHandler<CommonEventArgs> handler = DecoEarn; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<AchievementIncrementEventArgs> AchievementIncrement;
        public static void OnAchievementIncrement(object sender, AchievementIncrementEventArgs e) { GameEventHandler<AchievementIncrementEventArgs> handler = AchievementIncrement; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<AchievementEventArgs> AchievementComplete;
        public static void OnAchievementComplete(object sender, AchievementEventArgs e) { GameEventHandler<AchievementEventArgs> handler = AchievementComplete; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<QuestEventArgs> Quest;
        public static void OnQuest(object sender, QuestEventArgs e) { GameEventHandler<QuestEventArgs> handler = Quest; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<QuestEventArgs> EventQuest;
        /// <summary>
        /// EventQuest reuses QuestEventArgs but has a subscriber list separate from Quest, so
        /// raising one never reaches handlers of the other.
        /// </summary>
        public static void OnEventQuest(object sender, QuestEventArgs e) { GameEventHandler<QuestEventArgs> handler = EventQuest; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<CommonEventArgs> FarmRender;
        public static void OnFarmRender(object sender, CommonEventArgs e){ GameEventHandler<CommonEventArgs> handler = FarmRender; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<CheckAdvIndicatorEventArgs> CheckAdvIndicator;
        public static void OnCheckAdvIndicator(object sender, CheckAdvIndicatorEventArgs e){ GameEventHandler<CheckAdvIndicatorEventArgs> handler = CheckAdvIndicator; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<CommonEventArgs> SwitchFarm;
        /// <summary>
        /// Both parameters default to null, so a bare OnSwitchFarm() call passes a null sender and
        /// null arguments, and handlers must tolerate a null e.
        /// </summary>
        public static void OnSwitchFarm(object sender = null, CommonEventArgs e = null){ GameEventHandler<CommonEventArgs> handler = SwitchFarm; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<CommonEventArgs> LazyLoadStart;
        /// <summary>
        /// Nothing here enforces any ordering between LazyLoadStart and LazyLoadEnd; each event is
        /// raised only when its own method is called.
        /// </summary>
        public static void OnLazyLoadStart(object sender, CommonEventArgs e){ GameEventHandler<CommonEventArgs> handler = LazyLoadStart; if (handler != null) handler(sender, e); }

        public static event GameEventHandler<CommonEventArgs> LazyLoadEnd;
        public static void OnLazyLoadEnd(object sender, CommonEventArgs e){ GameEventHandler<CommonEventArgs> handler = LazyLoadEnd; if (handler != null) handler(sender, e); }
    }
}
