using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Response;
using Melvator.UI;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.Tutorial
{
    /// <summary>
    /// The tutorial. Its state is the user's TutorialStep (step -> 1 once done); a step that is done is sent with
    /// TutorialAction, which also runs the step's rule (an instant production, an item to sell ...).
    ///
    /// A new player (step 15 not done) goes through the main tutorial on the own farm: each step (FeedingChickens ...
    /// BuildingOven) is told by its story ("Tutorial.{step}") and is done when the player has done it on the farm; the
    /// last one (InputName) asks for the farm's name. Once the main tutorial is done, a feature is introduced by a story
    /// the first time the player opens it (the Check... methods; HappySeconds on the first visit to a friend whose decos
    /// the player may touch), and the step is done when the story closes.
    ///
    /// "Enabled" (IsEnable): no step runs (CurrentStep is End), or the caller is what the running step is about (the
    /// chickens to feed, the shop and the building to place, ...). The farm itself and a null caller are never what a
    /// step is about: while a step runs the farm's own work waits (polling, login rewards, popups, indicators, moving
    /// buildings) and actions apply their rule at once without waiting for the server.
    /// </summary>
    public class Tutorial : MonoBehaviour
    {
        private static readonly TutorialStep[] MainSteps =
        {
            TutorialStep.FeedingChickens,
            TutorialStep.BuildingFeedMill,
            TutorialStep.ProduceChickenFeed,
            TutorialStep.AddingFields,
            TutorialStep.BuildingOven,
            TutorialStep.InputName,
        };

        private static Tutorial instance;

        /// <summary>
        /// The ObscuredPrefs key of the last step whose story this device has shown (so that a restart doesn't tell it
        /// again). Another user on the device starts with it deleted.
        /// </summary>
        public readonly string tutorialPrefsKey = "TutorialShownStep";

        private bool isPaused;
        private bool isStoryOpen;
        private bool isNameAsked;
        private int touchCountAtStart;

        public static Tutorial Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("Tutorial");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<Tutorial>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The step running; End when none is.
        /// </summary>
        public TutorialStep CurrentStep { get; private set; } = TutorialStep.End;

        /// <summary>
        /// A step is running.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.CurrentStep != TutorialStep.End;
            }
        }

        /// <summary>
        /// The player has touched a friend's decoration in the HappySeconds step (or can touch none there): the way home
        /// is open again.
        /// </summary>
        public bool IsFinishedHappySeconds { get; private set; }

        /// <summary>
        /// Starts the tutorial for the farm just drawn: the first main step not done yet, if any.
        /// </summary>
        public void Init()
        {
            this.isPaused = false;
            this.isStoryOpen = false;
            this.isNameAsked = false;
            this.IsFinishedHappySeconds = false;
            this.CurrentStep = TutorialStep.End;

            if (!IsDone(TutorialStep.InputName))
            {
                foreach (TutorialStep step in MainSteps)
                {
                    if (!IsDone(step))
                    {
                        this.CurrentStep = step;
                        break;
                    }
                }
            }

            this.Continue();
        }

        /// <summary>
        /// True when the caller may act now: no step runs, or the caller is what the running step is about.
        /// </summary>
        public bool IsEnable(object caller = null)
        {
            if (this.CurrentStep == TutorialStep.End)
            {
                return true;
            }
            if (caller == null)
            {
                return false;
            }

            switch (this.CurrentStep)
            {
                case TutorialStep.FeedingChickens:
                    return IsFacility(caller, Define.ChickenId) || caller is Cage;
                case TutorialStep.BuildingFeedMill:
                    return IsShop(caller) || IsFacility(caller, Define.FeedFactoryId);
                case TutorialStep.ProduceChickenFeed:
                    return IsFacility(caller, Define.FeedFactoryId);
                case TutorialStep.AddingFields:
                    return IsShop(caller) || caller is Field;
                case TutorialStep.BuildingOven:
                    return IsShop(caller) || IsFacility(caller, Define.OvenId);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Holds the running step (the game reconnects): its guidance stops until Resume.
        /// </summary>
        public void Pause()
        {
            this.isPaused = true;
            this.isStoryOpen = false;
            this.isNameAsked = false;
        }

        /// <summary>
        /// Goes on with the running step now that the player's own farm is loaded.
        /// </summary>
        public void Resume()
        {
            this.isPaused = false;
            this.Continue();
        }

        /// <summary>
        /// Ends the tutorial for good: every step counts as done for the player and none runs; a story open closes.
        /// </summary>
        public void ClearAll()
        {
            Dictionary<int, int> steps = User.Instance.TutorialStep;
            foreach (TutorialStep step in System.Enum.GetValues(typeof(TutorialStep)))
            {
                if (step != TutorialStep.End)
                {
                    steps[(int)step] = 1;
                }
            }

            this.CurrentStep = TutorialStep.End;
            this.IsFinishedHappySeconds = false;
            this.isPaused = false;
            this.isStoryOpen = false;
            this.isNameAsked = false;
            ObscuredPrefs.DeleteKey(this.tutorialPrefsKey);

            // the running step's story goes with it
            StoryUI storyUI = UIManager.Instance.Get<StoryUI>();
            if (storyUI != null)
            {
                storyUI.Close();
            }
        }

        public void CheckBuildingMoveTutorial()
        {
            this.Introduce(TutorialStep.BuildingMove);
        }

        public void CheckDestroyObstacleTutorial()
        {
            this.Introduce(TutorialStep.DestroyObstacle);
        }

        public void CheckFollowTutorial()
        {
            this.Introduce(TutorialStep.Follow);
        }

        public void CheckFruitTreeTutorial()
        {
            this.Introduce(TutorialStep.FruitTree);
        }

        /// <summary>
        /// Introduces the gacha when one is open (gachaId, the first open gacha).
        /// </summary>
        public void CheckGachaTutorial(string gachaId)
        {
            if (string.IsNullOrEmpty(gachaId))
            {
                return;
            }
            this.Introduce(TutorialStep.Gacha);
        }

        /// <summary>
        /// The quest that introduces the Melvators: its step gives the player a first Melvator.
        /// </summary>
        public void CheckMelvatorTutorial()
        {
            this.Introduce(TutorialStep.MelvatorFeed);
        }

        public void CheckNpcQuestTutorial()
        {
            if (User.Instance.IsVisiting)
            {
                return;
            }
            this.Introduce(TutorialStep.NpcQuest);
        }

        /// <summary>
        /// Introduces the roadside shop's advertisement (its step gives an item to advertise). True when the tutorial
        /// takes the pamphlet over this time.
        /// </summary>
        public bool CheckRoadsideShopAdsTutorial()
        {
            return this.Introduce(TutorialStep.RoadsideShopAds);
        }

        /// <summary>
        /// Introduces the roadside shop: RoadsideShopPrepare gives an item to put on sale, RoadsideShop another once told.
        /// </summary>
        public void CheckRoadsideShopTutorial()
        {
            if (!this.CanIntroduce(TutorialStep.RoadsideShop))
            {
                return;
            }

            if (!IsDone(TutorialStep.RoadsideShopPrepare))
            {
                this.Send(TutorialStep.RoadsideShopPrepare);
            }
            this.Introduce(TutorialStep.RoadsideShop);
        }

        private void Update()
        {
            Farm.Farm farm = Farm.Farm.Instance;
            if (this.isPaused || farm == null || !farm.IsFarmLoaded || farm.IsMovingToOtherFarm)
            {
                return;
            }

            if (this.CurrentStep == TutorialStep.End)
            {
                this.TryToStartHappySeconds();
                return;
            }

            if (this.CurrentStep == TutorialStep.HappySeconds)
            {
                if (!this.IsFinishedHappySeconds && (this.GetTouchCount() > this.touchCountAtStart || !CanTouchDecos()))
                {
                    this.IsFinishedHappySeconds = true;
                }
                return;
            }

            if (!IsMainStep(this.CurrentStep) || this.isStoryOpen || User.Instance.IsVisiting)
            {
                return;
            }

            if (this.CurrentStep == TutorialStep.InputName)
            {
                // the name window closes once the name is taken
                if (this.isNameAsked && !UIManager.Instance.IsOpened<TutorialInputNameUI>())
                {
                    this.isNameAsked = false;
                    this.FinishMainStep();
                }
                return;
            }

            if (IsGoalReached(this.CurrentStep))
            {
                this.FinishMainStep();
            }
        }

        /// <summary>
        /// Presents the running step again: its story if this device hasn't shown it, the name window of InputName, the
        /// story of a feature's introduction. A HappySeconds step ends once home (done if the player has touched).
        /// </summary>
        private void Continue()
        {
            if (this.isPaused || this.isStoryOpen || this.CurrentStep == TutorialStep.End)
            {
                return;
            }

            if (this.CurrentStep == TutorialStep.HappySeconds)
            {
                if (!User.Instance.IsVisiting)
                {
                    if (this.IsFinishedHappySeconds)
                    {
                        this.Send(TutorialStep.HappySeconds);
                    }
                    this.IsFinishedHappySeconds = false;
                    this.CurrentStep = TutorialStep.End;
                }
                return;
            }

            if (!IsMainStep(this.CurrentStep))
            {
                TutorialStep step = this.CurrentStep;
                this.ShowStory(step, () => this.FinishIntroduction(step));
                return;
            }

            if (ObscuredPrefs.GetInt(this.tutorialPrefsKey) != (int)this.CurrentStep)
            {
                ObscuredPrefs.SetInt(this.tutorialPrefsKey, (int)this.CurrentStep);
                ObscuredPrefs.Save();
                this.ShowStory(this.CurrentStep, this.AskNameIfDue);
            }
            else
            {
                this.AskNameIfDue();
            }
        }

        private void AskNameIfDue()
        {
            if (this.CurrentStep != TutorialStep.InputName || this.isPaused || this.isNameAsked)
            {
                return;
            }

            this.isNameAsked = UIManager.Instance.IsOpened<TutorialInputNameUI>() || UIManager.Instance.Open<TutorialInputNameUI>() != null;
            if (!this.isNameAsked)
            {
                // no name window: the farm keeps its name
                this.FinishMainStep();
            }
        }

        /// <summary>
        /// Sends the main step that the player has done and goes on with the next one (or ends the main tutorial).
        /// </summary>
        private void FinishMainStep()
        {
            TutorialStep done = this.CurrentStep;
            this.Send(done);

            this.CurrentStep = TutorialStep.End;
            for (int i = System.Array.IndexOf(MainSteps, done) + 1; i < MainSteps.Length; i++)
            {
                if (!IsDone(MainSteps[i]))
                {
                    this.CurrentStep = MainSteps[i];
                    break;
                }
            }

            this.Continue();
        }

        /// <summary>
        /// Starts the introduction of a feature, once the main tutorial is done and while no other step runs.
        /// </summary>
        private bool Introduce(TutorialStep step)
        {
            if (!this.CanIntroduce(step))
            {
                return false;
            }

            this.CurrentStep = step;
            this.Continue();
            return true;
        }

        private bool CanIntroduce(TutorialStep step)
        {
            return !this.isPaused && this.CurrentStep == TutorialStep.End && IsDone(TutorialStep.InputName) && !IsDone(step);
        }

        private void FinishIntroduction(TutorialStep step)
        {
            if (this.CurrentStep != step)
            {
                return;
            }

            this.CurrentStep = TutorialStep.End;
            this.Send(step);
        }

        /// <summary>
        /// On a friend's farm whose decorations the player may touch, happy seconds are introduced once (from their
        /// unlock level on).
        /// </summary>
        private void TryToStartHappySeconds()
        {
            User user = User.Instance;
            if (!user.IsVisiting || user.IsVisitingNpc || !IsDone(TutorialStep.InputName) || IsDone(TutorialStep.HappySeconds)
                || user.Info.Level < HappySecondsHelper.UnlockLevel || !CanTouchDecos())
            {
                return;
            }

            this.IsFinishedHappySeconds = false;
            this.touchCountAtStart = this.GetTouchCount();
            this.CurrentStep = TutorialStep.HappySeconds;
            this.ShowStory(TutorialStep.HappySeconds, null);
        }

        /// <summary>
        /// The player follows the visited friend and has touches left there.
        /// </summary>
        private static bool CanTouchDecos()
        {
            User user = User.Instance;
            return user.IsVisiting && user.Follows != null && user.Follows.Contains(user.VisitingUserId)
                && HappySecondsObject.Instance != null && HappySecondsObject.Instance.TouchRemains > 0;
        }

        /// <summary>
        /// The touches of friends' decorations the player has made today.
        /// </summary>
        private int GetTouchCount()
        {
            int count = 0;
            if (User.Instance.HappySecondsTouchCountOnToday != null)
            {
                foreach (int touches in User.Instance.HappySecondsTouchCountOnToday.Values)
                {
                    count += touches;
                }
            }
            return count;
        }

        /// <summary>
        /// Shows the step's story ("Tutorial.{step}"); onClosed runs when it closes (at once when no story can show).
        /// </summary>
        private void ShowStory(TutorialStep step, System.Action onClosed)
        {
            StoryUI storyUI = UIManager.Instance.Open<StoryUI>();
            if (storyUI == null)
            {
                if (onClosed != null)
                {
                    onClosed();
                }
                return;
            }

            this.isStoryOpen = true;
            storyUI.Show(string.Format("Tutorial.{0}", (int)step), null, new EventDelegate(() =>
            {
                this.isStoryOpen = false;
                if (onClosed != null)
                {
                    onClosed();
                }
            }));
        }

        /// <summary>
        /// Marks the step done: TutorialAction runs its rule at once and goes to the server.
        /// </summary>
        private void Send(TutorialStep step)
        {
            TutorialAction action = new TutorialAction(User.Instance.Context, (int)step, false, GameSettings.Locale) { GameObject = this.gameObject };
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action, false, true);
            helper.StartCoroutine(null, null, false);
        }

        private static bool IsDone(TutorialStep step)
        {
            Dictionary<int, int> steps = User.Instance.TutorialStep;
            int value;
            return steps != null && steps.TryGetValue((int)step, out value) && value != 0;
        }

        private static bool IsMainStep(TutorialStep step)
        {
            return System.Array.IndexOf(MainSteps, step) >= 0;
        }

        private static bool IsShop(object caller)
        {
            return caller is FarmUI || caller is FarmBottomUI;
        }

        private static bool IsFacility(object caller, string dataId)
        {
            Facility facility = caller as Facility;
            return facility != null && facility.DataId == dataId;
        }

        /// <summary>
        /// The player has done what the main step asks on the own farm.
        /// </summary>
        private static bool IsGoalReached(TutorialStep step)
        {
            switch (step)
            {
                case TutorialStep.FeedingChickens:
                {
                    // nothing to feed is nothing to teach
                    List<FacilityModel> chickens = FindFacilities(Define.ChickenId);
                    return chickens.Count == 0 || chickens.Exists(x => x.Producing != null && x.Producing.Count > 0);
                }
                case TutorialStep.BuildingFeedMill:
                    return FindFacilities(Define.FeedFactoryId).Count > 0;
                case TutorialStep.ProduceChickenFeed:
                    return FindFacilities(Define.FeedFactoryId).Exists(IsFactoryProducing);
                case TutorialStep.AddingFields:
                    return FindFacilities(Define.FieldId).FindAll(x => x.Producing != null && x.Producing.Count > 0).Count >= 3;
                case TutorialStep.BuildingOven:
                    return FindFacilities(Define.OvenId).Exists(IsFactoryProducing);
                default:
                    return false;
            }
        }

        private static bool IsFactoryProducing(FacilityModel model)
        {
            return model.ProducingFactoryAt != null && model.ProducingFactoryAt.Count > 0;
        }

        /// <summary>
        /// The player's facilities of the data id that stand on the farm.
        /// </summary>
        private static List<FacilityModel> FindFacilities(string dataId)
        {
            List<FacilityModel> found = new List<FacilityModel>();
            foreach (FacilityModel model in User.Instance.Facility.Values)
            {
                if (model != null && model.DataId == dataId && model.DeletedAt <= 0 && !model.IsStored)
                {
                    found.Add(model);
                }
            }
            return found;
        }
    }
}
