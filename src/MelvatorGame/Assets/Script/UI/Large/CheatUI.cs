/*
 * Debug panel whose buttons mostly start DoCheat, which shows the loading indicator and sends a
 * CheatAction of the chosen type through an ActionHelper coroutine. Both outcomes hide the
 * indicator, and on success ProcessCheatCommand mirrors the change on the client by crediting a
 * currency or items, refreshing the quest list, logging out, showing an alert, or doing nothing.
 * Full level and account deactivation follow the same indicator, action and callback steps, each
 * with its own action and follow-up. Start fills the user id and build/host labels, then keeps a
 * clock label ticking. Logout, the profiler and tile-sync toggles, the review popup and opening
 * other UIs act locally without a cheat request.
 */
using UnityEngine;
using System;
using System.Collections;
using Melvator.GameAction.Debug;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.Social;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.Response;
using Melvator.Network;
using Melvator.Helper;

namespace Melvator.UI.Large
{
    public class CheatUI : UIBase
    {
        public UILabel UidLabel;
        public UILabel VersionInfoLabel;
        public UILabel timeLabel;
        /// <summary>
        /// Optional label; StartTileSyncTest checks it for null before writing.
        /// </summary>
        public UILabel TerrainSyncCheatLabel;

        /// <summary>
        /// Returning IEnumerator makes Unity run Start as a coroutine: the labels are filled once,
        /// then the loop never exits by itself and stops only when Unity stops the coroutine with
        /// its object.
        /// </summary>
        IEnumerator Start()
        {
            UidLabel.text = User.Instance.UserId;
            string displayUrl = Define.GameServerURL;
            VersionInfoLabel.text = string.Format("{0} {1} \nhost:{2}", Version.DeployTarget, Version.StringVersion(), displayUrl);

            // Without a clock label the coroutine ends here, after the user and version labels are
            // already set.
            if (null == timeLabel)
                yield break;

            while (true) 
            {
                // Local time in year/month/day hour:minute:second order, redrawn once per second
                // by the wait below.
                timeLabel.text = Timer.LocalNow().ToString("yyyy/MM/dd HH:mm:ss");
                yield return new WaitForSeconds( 1f ); 
            }
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void OnResetUser()
        {
            // Nothing is sent at this point; the deactivation request starts only when the confirm
            // dialog calls Deactivate.
            CommonUI.Show("DeactivateAccount", "Confirm", new EventDelegate(Deactivate));
        }

        private void Deactivate()
        {
            StartCoroutine(Deactivating());
        }

        public void OnLogout()
        {
            SocialPlugin.ClearSocialUidAll();
            User.Instance.Logout();
        }

        public void OnReconnect()
        {
            Farm.Farm.Instance.Reconnect();
        }

        public void OnFullLevel()
        {
            StartCoroutine(OnFullLevelCoroutine());
        }

        public void OnLevelUp()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.LEVELUP));
        }

        public void OnLevel10Up()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.LEVELUP_10));
        }

        /// <summary>
        /// The local storage entry is emptied in this same call rather than in ProcessCheatCommand,
        /// whose case for RESET_QLTONHOUSE does nothing.
        /// </summary>
        public void OnResetMelvatorHouse()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.RESET_QLTONHOUSE));
            Farm.User.Instance.Warehouse[Define.MelvatorHouseId].Storage.Clear();
        }

        public void OnResetWareHouse()
        {
            // As with the house reset, the local warehouse storage is cleared here because the
            // matching ProcessCheatCommand case has no follow-up.
            StartCoroutine(DoCheat(CheatAction.CheatType.RESET_WAREHOUSE));
            Farm.User.Instance.Warehouse[Define.StorageId].Storage.Clear();
        }

        public void OnResetBoardQuest()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.RESET_BOARDQUEST));
        }

        public void OnCash1000()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.Cash_1000));
        }

        public void OnGameMoney10000()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.GameMoney_10000));
        }

        public void OnMelvatorPoint100()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.MelvatorPoint_100));
        }
        public void OnMelvatorPoint2_100()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.MelvatorPoint2_100));
        }
        public void OnMelvatorPoint3_100()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.MelvatorPoint3_100));
        }
        public void OnMelvatorPoint4_100()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.MelvatorPoint4_100));
        }

        public void OnSlotTicket10()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.SlotTicket_10));
        }

        public void OnGachaTicket10()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.GachaTicket_10));
        }

        public void OnGiftCoin1000()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.GiftCoin_1000));
        }

        public void OnOffProFiler()
        {
            ProfilerView.Instance.IsUsing = !ProfilerView.Instance.IsUsing;
        }

        public void On10Minutes()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.ReduceTime_10Min));
        }

        public void On60Minutes()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.ReduceTime_60Min));
        }

        public void On24Hours()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.ReduceTime_24Hour));
        }

        public void OnPowerExp()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.PowerExp));
        }

        public void OnDecoIcon()
        {
            UIManager.Instance.Open<TestIconUI>();
        }

        public void OnLanguage()
        {
            UIManager.Instance.Open<OptionLanguageUI>();
            OnClose();
        }

        public void ClearMainQuest()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.ClearMainQuest));
        }

        public void ClearMain2Quest()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.ClearMain2Quest));
        }

        public void ClearSocialQuest()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.ClearSocialQuest));
        }

        public void PassOneDay()
        {
            // Zeroes the PlayerPrefs login flags keyed by user id and the current LastRefreshedDay
            // before the server is asked to advance the day; for user "u1" on day 5 the keys are
            // "u1.LoginMonthly.5" and "u1.LoginWeekly.5".
            PlayerPrefs.SetInt(string.Format("{0}.LoginMonthly.{1}", User.Instance.UserId, Farm.User.Instance.LastRefreshedDay), 0);
            PlayerPrefs.SetInt(string.Format("{0}.LoginWeekly.{1}", User.Instance.UserId, Farm.User.Instance.LastRefreshedDay), 0);
            StartCoroutine(DoCheat(CheatAction.CheatType.PassOneDay));
        }

        public void OnRefreshDaily()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.RefreshDaily));
        }

        public void OnEventNewYear()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.EventNewYear));
        }

        public void OnAdvFull()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.AdvFull));
        }

        public void Basket1Full()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.Basket1Full));
        }

        public void Basket2Full()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.Basket2Full));
        }

        public void Basket3Full()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.Basket3Full));
        }

        public void AllItem10()
        {
            StartCoroutine(DoCheat(CheatAction.CheatType.AllItem10));
        }
        public void OnAppReview()
        {
            MobileNativeRateUs popup = new MobileNativeRateUs(L.Get("Title.Review", true), L.Get("Text.Review", true));
            popup.SetAppleId(SystemOption.AppStoreURL);
            popup.SetAndroidAppUrl(SystemOption.AndroidMarketURL);

            // The handler is attached before Start so the dialog's outcome reaches
            // AppReviewCallback.
            popup.OnComplete += AppReviewCallback;
            popup.Start();
        }

        void AppReviewCallback(MNDialogResult result)
        {
            // Shows the dialog result's enum name as plain alert text.
            UIManager.Instance.Open<AlertUI>().Show(result.ToString());
        }


        /// <summary>
        /// Uses the same indicator and action steps as DoCheat but with the DeactivateWithoutBlock
        /// cheat type. On success the local account is deactivated through Farm.User, and on
        /// failure only the indicator is hidden.
        /// </summary>
        IEnumerator Deactivating()
        {
            UIManager.Instance.ShowIndicator();

            ActionHelper<Melvator.Response.ResponseBase> helper = new ActionHelper<Melvator.Response.ResponseBase>(
                new CheatAction(Farm.User.Instance.Context, CheatAction.CheatType.DeactivateWithoutBlock) { GameObject = this.gameObject }
            );

            yield return helper.StartCoroutine(
                (res) =>
                {
                    UIManager.Instance.HideIndicator();
                    Farm.User.Instance.DeactivateAccount();
                    return true;
                },
                (res) =>
                {
                    UIManager.Instance.HideIndicator();
                    return false;
                }
            );
        }

        /// <summary>
        /// On success the tutorial state is cleared, then the farm reconnects. On failure a "Try
        /// Again!" alert opens, and unlike DoCheat this failure callback returns true to
        /// ActionHelper.
        /// </summary>
        IEnumerator OnFullLevelCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            ActionHelper<Melvator.Response.ResponseBase> helper = new ActionHelper<Melvator.Response.ResponseBase>(
                new SetFullLevelAction(Farm.User.Instance.Context) { GameObject = this.gameObject }
            );

            yield return helper.StartCoroutine(
                (res) =>
                {
                    Tutorial.Tutorial.Instance.ClearAll();                    
                    UIManager.Instance.HideIndicator();
                    Farm.Farm.Instance.Reconnect();
                    return true;
                },
                (res) =>
                {
                    UIManager.Instance.HideIndicator();
                    AlertUI alert = UIManager.Instance.Open<AlertUI>();
                    if (alert != null)
                    {
                        alert.Show("Try Again!");
                    }
                    return true;
                }
            );
        }

        public void StartTileSyncTest()
        {
            // The flag flips first, so the label offers the next step: when testing is now off it
            // shows the start text, and when it is on it shows the stop text.
            StaticObjects.Instance.TerrainSyncTest = !StaticObjects.Instance.TerrainSyncTest;
            if (TerrainSyncCheatLabel != null)
            {
                if (!StaticObjects.Instance.TerrainSyncTest)
                {
                    TerrainSyncCheatLabel.text = L.Get("Cheat.StartTileCheck", true);
                }
                else
                {
                    TerrainSyncCheatLabel.text = L.Get("Cheat.StopTileCheck", true);
                }
            }
        }

        /// <summary>
        /// Shared path for most buttons. The action carries this panel's GameObject, both callbacks
        /// hide the indicator shown here, and only the success callback runs the client follow-up
        /// for the same cheat type.
        /// </summary>
        public IEnumerator DoCheat(CheatAction.CheatType cheatType)
        {
            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
                 new CheatAction(Farm.User.Instance.Context, cheatType) { GameObject = this.gameObject }
            );

            yield return helper.StartCoroutine(
                (res) =>
                {
                    UIManager.Instance.HideIndicator();
                    ProcessCheatCommand(cheatType);
                    return true;
                },
                (res) =>
                {
                    UIManager.Instance.HideIndicator();
                    return false;
                }
            );
        }

        /// <summary>
        /// Runs only from DoCheat's success callback. Types with an empty case, and types with no
        /// case such as AdvFull and the basket types, get no client follow-up. Currency cases
        /// credit a fixed amount under a fixed id; for example, GameMoney_10000 adds 10000 through
        /// EventEarnCurrency.
        /// </summary>
        private void ProcessCheatCommand(CheatAction.CheatType cheatType)
        {
            switch (cheatType)
            {
                case CheatAction.CheatType.LEVELUP:
                    break;
                case CheatAction.CheatType.LEVELUP_10:
                    break;
                case CheatAction.CheatType.RESET_QLTONHOUSE:
                    break;
                case CheatAction.CheatType.RESET_WAREHOUSE:
                    break;
                case CheatAction.CheatType.RESET_BOARDQUEST:
                    break;
                case CheatAction.CheatType.Cash_1000:
                    User.Instance.EventEarnCurrency(this.gameObject, "10200000", 1000, true);
                    break;
                case CheatAction.CheatType.GameMoney_10000:
                    User.Instance.EventEarnCurrency(this.gameObject, "10100000", 10000, true);
                    break;
                case CheatAction.CheatType.MelvatorPoint_100:
                    User.Instance.EventEarnCurrency(this.gameObject, "10700000", 100, true);
                    break;
                case CheatAction.CheatType.MelvatorPoint2_100:
                    User.Instance.EventEarnCurrency(this.gameObject, "10700010", 100, true);
                    break;
                case CheatAction.CheatType.MelvatorPoint3_100:
                    User.Instance.EventEarnCurrency(this.gameObject, "10700020", 100, true);
                    break;
                case CheatAction.CheatType.MelvatorPoint4_100:
                    User.Instance.EventEarnCurrency(this.gameObject, "10700030", 100, true);
                    break;
                case CheatAction.CheatType.SlotTicket_10:
                    User.Instance.EventEarnCurrency(this.gameObject, "10600000", 10, true);
                    break;
                case CheatAction.CheatType.GachaTicket_10:
                    User.Instance.EventEarnCurrency(this.gameObject, "10400000", 10, true);
                    break;
                case CheatAction.CheatType.GiftCoin_1000:
                    User.Instance.EventEarnCurrency(this.gameObject, "10500000", 1000, true);
                    break;
                case CheatAction.CheatType.ReduceTime_10Min:
                    break;
                case CheatAction.CheatType.ReduceTime_60Min:
                    break;
                case CheatAction.CheatType.ReduceTime_24Hour:
                    break;
                case CheatAction.CheatType.PassOneDay:
                    break;
                // The three quest-clearing types share one follow-up, which refreshes the farm
                // UI's quest list.
                case CheatAction.CheatType.ClearMainQuest:
                case CheatAction.CheatType.ClearMain2Quest:
                case CheatAction.CheatType.ClearSocialQuest:
                    FarmUI.Instance.questList.UpdateQuest();
                    break;
                case CheatAction.CheatType.RefreshDaily:
                    // RefreshDaily is the only type whose follow-up logs the user out.
                    User.Instance.Logout();
                    break;
                case CheatAction.CheatType.EventNewYear:
                    UIManager.Instance.Open<AlertUI>().Show("You've got\n'HAPPY NEW YEAR'");
                    break;
                case CheatAction.CheatType.AllItem10:
                    // Every item whose UnlockLevel is at or below the user's level gets 10. At
                    // level 12, items that unlock at 12 or lower are credited and an item that
                    // unlocks at 13 is skipped.
                    var list = ConstData.Instance.Item.FindAll(x => (int)User.Instance.Info.Level >= x.UnlockLevel);
                    foreach (var item in list)
                    {
                        User.Instance.EventEarnItem(this.gameObject, item.Id, 10);
                    }
                    break;
            }
        }
    }
}
