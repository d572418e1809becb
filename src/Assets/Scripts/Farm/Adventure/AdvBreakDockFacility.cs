/*
 * Drives the broken adventure dock on the farm, from the locked teaser to the repaired dock. Init
 * reads the repair settings once. It then either waits for the unlock level through a level event
 * or resumes a repair that was already started. A tap opens the teaser, the repair offer or the
 * progress bar. A started repair is polled once a second against the stored start time, and when
 * time runs out, or the player pays to finish early, a server action is sent and Complete swaps
 * the broken dock for the working one.
 */
using System.Collections;
using UnityEngine;
using Melvator.Action;
using Melvator.Data;
using Melvator.Effect;
using Melvator.GameAction.Adv;
using Melvator.GameEvent;
using Melvator.Model;
using Melvator.Response;
using Melvator.Sound;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using Melvator.UI.FloatingUI;

namespace Melvator.Farm {
    public class AdvBreakDockFacility : MonoBehaviour {
        /// <summary>
        /// Optional hint object, shown when the dock is first focused and hidden once a repair is
        /// running.
        /// </summary>
        public GameObject HelpMelvator;

        /// <summary>
        /// Makes settings loading and the level-event subscription happen only on the first Init
        /// call; later calls only resume the wait loop.
        /// </summary>
        private bool isFirstInit = true;
        private int repairTime;
        private int repairPrice;
        private int unlockLevel;
        /// <summary>
        /// Blocks a second RepairCoroutine from a repeated confirm tap; it is reset only when the
        /// start action fails.
        /// </summary>
        private bool isRepairStarted = false;

        /// <summary>
        /// True while the shared FloatingUI progress bar is bound to this dock; its interrupt
        /// callback clears it so later ticks stop writing to a bar that something else now uses.
        /// </summary>
        private bool isProgressShown = false;
        private FloatingProgress progress;

        public void Init() {
            if (User.Instance.AdvDockRepiarIsComplete) {
                return;
            }

            if (isFirstInit) {
                this.isFirstInit = false;

                this.repairTime = SettingData.GetSettingValueAsInteger("RepairTime", 28800); // seconds
                this.repairPrice = SettingData.GetSettingValueAsInteger("RepairPrice", 1000); // gold

                this.unlockLevel = SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14);
                // Subscribed only while the player is below the unlock level, so the camera focus
                // happens on a level-up rather than at load.
                if (User.Instance.Info.Level < this.unlockLevel) {
                    GameEvent.GameEvent.Level += this.TryToFocus;
                }
            }

            // A start time above zero means a repair was begun earlier, so the countdown resumes
            // from the stored timestamp.
            if (!User.Instance.AdvDockRepiarIsComplete
                 && User.Instance.AdvDockRepairStartTime > 0L) {
                StartCoroutine(this.WaitRepairCoroutine());
            }
        }

        public void TryToFocus(object sender, LevelEventArgs e) {
            // The this == null check uses Unity's overloaded comparison, which is true for a
            // destroyed component, so a level event that arrives after this dock is gone does
            // nothing.
            if (this == null
                 || User.Instance.AdvDockRepiarIsComplete
                 || User.Instance.AdvDockRepairStartTime > 0L
                 || User.Instance.Info.Level < this.unlockLevel) {
                return;
            }

            StartCoroutine(this.TryToFocusCoroutine());
            // Unsubscribes only after a focus is started, so later level-ups do not move the
            // camera again, while the cases ignored above keep the subscription.
            GameEvent.GameEvent.Level -= this.TryToFocus;
        }

        private IEnumerator TryToFocusCoroutine() {
            // Waits until no UI window is open, checking twice a second, so the camera move is not
            // hidden behind an open window.
            while (UIManager.Instance.GetOpenUICount() > 0) {
                yield return new WaitForSeconds(0.5f);
            }

            if (this.HelpMelvator != null) {
                this.HelpMelvator.SetActive(true);
            }

            MainCamera.Instance.MoveTo(this.transform.position, 1.6f);
        }

        public void OnClick() {
            if (Farm.Instance.EditModeMgr.IsOnEditMode()
                 || User.Instance.IsVisiting
                 || User.Instance.AdvDockRepiarIsComplete) {
                return;
            }

            int unlockLevel = SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14);
            // Below the unlock level, a tap only shows the teaser.
            if (User.Instance.Info.Level < unlockLevel) {
                CommonHelper.ShowObjectTeaser("Adv", unlockLevel, "illust_airship");
                return;
            }

            // With a repair already running, a tap shows the countdown bar and centres the camera
            // instead of offering the repair again.
            if (User.Instance.AdvDockRepairStartTime > 0L) {
                SoundManager.Instance.PlaySound("se107_tap_construction_object.ogg", SoundType.E_EFFECT_TYPE);
                this.ShowProgress();
                MainCamera.Instance.MoveTo(this.transform.position);
                return;
            }

            RepairUI ui = UIManager.Instance.Open<RepairUI>();
            if (ui != null) {
                ui.Show(this.repairPrice, this.repairTime,
                        L.Get("Adv.RepairDock"), false);
                // The callback is chosen when the window opens: with enough of currency "10100000"
                // the confirm starts the repair directly, and otherwise it goes through buying the
                // shortfall first.
                if (User.Instance.CheckCurrency("10100000", this.repairPrice)) {
                    ui.Callback = new EventDelegate(this.Repair);
                } else {
                    ui.Callback = new EventDelegate(this.RepairByCash);
                }
            }
        }

        private void RepairByCash() {
            BuyResourceUI ui = UIManager.Instance.Open<BuyResourceUI>();
            if (ui != null) {
                // Asks only for the missing amount, so a price of 1000 with 600 held requests 400,
                // and it passes Repair to the purchase window as its follow-up.
                ui.Show("10100000", this.repairPrice - User.Instance.Info.GameMoney, "AdvBreak.RepairByCash");
                ui.SetInfo(this.Repair);
            }
        }

        private void Repair() {
            if (this.isRepairStarted) {
                return;
            }
            this.isRepairStarted = true;
            StartCoroutine(this.RepairCoroutine());
        }

        private IEnumerator RepairCoroutine() {
            // The start action records the repair on the server. On success the repair animation
            // is shown and the per-second countdown begins. On failure the guard is cleared so the
            // player can try again.
            yield return this.StartCoroutine(new ActionHelper<ResponseBase>(
                new AdvRepairStartAction(User.Instance.Context) { GameObject = this.gameObject },
                false, false).StartCoroutine(
                delegate (ResponseBase response) {
                    GameObject animObj = Farm.Instance.AdvManager.AdvRepairAnim;
                    if (animObj != null) {
                        animObj.SetActive(true);
                    }

                    StartCoroutine(this.WaitRepairCoroutine());
                    return true;
                },
                delegate (ResponseBase response) {
                    isRepairStarted = false;
                    return false;
                }, false));
        }

        // wait time
        private IEnumerator WaitRepairCoroutine() {
            if (this.HelpMelvator != null) {
                this.HelpMelvator.SetActive(false);
            }

            while (true) {
                // Stops when visiting another farm or when the repair has already been completed,
                // for example by paying to finish instantly.
                if (User.Instance.IsVisiting || User.Instance.AdvDockRepiarIsComplete) {
                    break;
                }

                long now = Timer.GetTimestamp();
                // Elapsed seconds since the stored start time. With repairTime 28800 and a start
                // 28000 s ago, remains is 800 and the bar shows about 0.97.
                int elapsed = (int)(now - User.Instance.AdvDockRepairStartTime);
                int remains = (this.repairTime - elapsed);
                if (remains <= 0) {
                    // Completion is requested once and the loop ends, so the complete action is
                    // not sent every second.
                    StartCoroutine(this.RepairCompleteCoroutine());
                    break;
                }

                this.ShowProgressTime(elapsed);
                yield return new WaitForSeconds(1f);
            }
        }

        private IEnumerator RepairCompleteCoroutine() {
            // Skips the server call when another path has already completed the repair.
            if (User.Instance.AdvDockRepiarIsComplete) {
                yield break;
            }

            yield return this.StartCoroutine(new ActionHelper<ResponseBase>(
                new AdvRepairCompleteAction(User.Instance.Context) { GameObject = this.gameObject },
                false, false).StartCoroutine(
                delegate(ResponseBase response) {
                    this.Complete();
                    return true;
                }));
        }

        private void RepairInstanceComplete() {

            long now = Timer.GetTimestamp();
            // The seconds left at tap time are priced by Calculator.TimeToCashValue, and the same
            // value is sent to the server.
            int time = repairTime - (int)(now - User.Instance.AdvDockRepairStartTime);
            int cashValue = Calculator.TimeToCashValue(time);
            // Without enough of currency "10200000" this opens the cash shop and resets the alert,
            // so the next attempt starts with the warning again.
            if (!User.Instance.CheckCurrency("10200000", cashValue)) {
                Melvator.UI.Large.CashShopUI.OpenCashShop(null);
                FarmUI.Instance.IsCashUsageAlerted = false;
                return;
            }

            // With double-click confirmation enabled, the first tap only shows a warning and sets
            // the flag, and a second tap while the flag is set goes through; a cost of zero skips
            // the warning.
            if (cashValue > 0 && GameSettings.IsDoubleClickToUseCash && !FarmUI.Instance.IsCashUsageAlerted) {
                FloatingMessage.Create(L.Get("BuyAlert"), FloatingUI.Instance.progress.btnComplete.gameObject);
                FarmUI.Instance.IsCashUsageAlerted = true;
                return;
            }

            StartCoroutine(RepairInstanceCompleteCoroutine(time));
        }

        private IEnumerator RepairInstanceCompleteCoroutine(int remains) {
            if (User.Instance.AdvDockRepiarIsComplete) {
                yield break;
            }

            yield return this.StartCoroutine(new ActionHelper<ResponseBase>(
                new AdvRepairCompleteInstAction(User.Instance.Context, remains) { GameObject = this.gameObject },
                false, false).StartCoroutine(
                delegate(ResponseBase response) {
                    // The alert flag is reset on both success and failure, so the next instant
                    // finish asks again.
                    FarmUI.Instance.IsCashUsageAlerted = false;
                    this.Complete();
                    return true;
                },
                delegate (ResponseBase response) {
                    FarmUI.Instance.IsCashUsageAlerted = false;
                    return false;
                }, false));                
        }

        private void Complete() {
            // Hides the shared progress bar first, even when visiting, since it may still show
            // this dock's countdown.
            FloatingUI.Instance.progress.Hide();

            if (User.Instance.IsVisiting) {
                return;
            }

            AdvManager advMgr = Farm.Instance.AdvManager;

            if (advMgr.AdvDock != null) {
                advMgr.AdvDock.SetActive(true);
                FarmUI.Instance.questList.UpdateAdv();
            }

            // The broken dock and the repair animation are hidden together, with a dust effect at
            // the broken dock's position, only when both exist.
            if (advMgr.AdvBreakDock != null && advMgr.AdvRepairAnim != null) {
                advMgr.AdvBreakDock.gameObject.SetActive(false);
                advMgr.AdvRepairAnim.SetActive(false);
                Effect.Effect.Create("FacilityDustLarge.prefab", advMgr.AdvBreakDock.gameObject.transform.position);
            }
        }

        private void ShowProgress() {
            this.progress = FloatingUI.Instance.progress;
            this.progress.Show(base.gameObject, L.Get("Repairing"));
            // Binds the instant-finish button to this dock; HideProgress runs when the bar is
            // taken away.
            this.progress.OnInstantComplete = new EventDelegate(RepairInstanceComplete);
            this.progress.SetInterruptCallback(HideProgress);
            this.isProgressShown = true;
            long now = Timer.GetTimestamp();
            // Fills the bar at once instead of waiting for the next one-second tick of
            // WaitRepairCoroutine.
            this.ShowProgressTime((int)(now - User.Instance.AdvDockRepairStartTime));            
        }

        private void HideProgress() {
            this.isProgressShown = false;
        }

        private void ShowProgressTime(int elapsed) {
            if (this.isProgressShown) {
                // Value is the finished fraction and Time the seconds left; 7200 of 28800 elapsed
                // gives 0.25 and 21600.
                this.progress.Value = ((float)elapsed / (float)repairTime);
                this.progress.Time = (repairTime - elapsed);
            }
        }
    }
}
