/*
 * Presents one gacha theme in the gacha screen and runs its purchases. Init collects the theme's
 * prize items from ConstData, sorts them by numeric Id, and records each item's star count and
 * whether the player owns it. It then fills the period label, the title, the buttons and the child
 * GachaContentDecoSlot entries. Buy buttons open a confirm dialog whose callback starts
 * ProcessGacha or ProcessGachaMany. On success a GachaAnimation component is added; when it
 * finishes, ShowGachaResult or ShowGachaResultMany destroys it, closes GachaUI and opens the
 * result screen. GachaManager.IsDoingGacha is true from the successful response until that result
 * screen opens.
 */
namespace Melvator.UI.Slot
{
    using Melvator.Action;
    using Melvator.Animation;
    using Melvator.Analytics;
    using Melvator.Data;
    using Melvator.Farm;
    using Melvator.GameAction.Gacha;
    using Melvator.GameEvent;
    using Melvator.Model;
    using Melvator.Response;
    using Melvator.Struct;
    using Melvator.Types;
    using Melvator.UI;
    using Melvator.UI.Large;
    using Melvator.UI.small;
    using Melvator.UnityUtils;
    using Melvator.Util;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class GachaContentSlot : MonoBehaviour
    {
        public UILabel LabelPeriod;
        public UILabel LabelThemeTitle;
        public GameObject MiniImage;
        public GameObject DeadLine;
        public List<GachaContentDecoSlot> Slot;
        public UIGrid GridBtn;
        public GameObject BtnByCash;
        public GameObject BtnByTicket;
        public GameObject BtnByCashMany;
        public GameObject BtnByFree;
        public GameObject BtnGetCompleteReward;
        public UILabel LabelPriceCash;
        public UILabel LabelPriceTicket;
        public UILabel LabelCompleteRewardDesc;
        public UILabel LabelCompleteReward;
        public UISprite IconCompleteReward;
        /// <summary>
        /// Local positions for the complete-reward button: the center one when the theme is closed,
        /// the right one otherwise.
        /// </summary>
        public Vector3 BtnGetCompleteRewardPosRight;
        public Vector3 BtnGetCompleteRewardPosCenter;
        public GameObject LabelClosed;
        public UISprite DecoIcon;
        public GameObject MelvatorInteract;
        public UILabel LabelTimeReduce;
        public GameObject Effect;
        public GameObject LabelDesc;
        public GameObject OwnIcon;
        public UIGrid GridStar;
        public List<GameObject> Star;
        public GameObject BgNameCount;
        public GameObject ContainerNameCount;
        public UILabel LabelDecoName;
        public UILabel LabelDecoCount;
        public UILabel LabelDP;
        public GameObject DPPlus;
        public GameObject DPMinus;
        public GameObject EventIcon;
        /// <summary>
        /// Animation component added for each successful purchase and destroyed in the result
        /// handlers; it is null while no draw animation is running.
        /// </summary>
        private GachaAnimation gachaAnimation;
        private GachaUI gachaUI;
        private GachaData data;
        /// <summary>
        /// A closed theme hides every purchase button, so only the complete-reward button or the
        /// closed label can show.
        /// </summary>
        private bool isClosed;
        /// <summary>
        /// This theme's prize items, sorted by numeric Id; positions here match the child Slot
        /// entries and the indexes passed to OnClickSlot.
        /// </summary>
        private List<GachaItemData> gachaItemData;
        /// <summary>
        /// Keyed by DataId: 1, 2 or 3 stars for Normal, Rare or Srare, and 0 for any other rarity.
        /// </summary>
        private Dictionary<string, int> rarityCount;
        /// <summary>
        /// Keyed by DataId: true when any facility in User.Instance.Facility has that DataId.
        /// </summary>
        private Dictionary<string, bool> isOwn;
        /// <summary>
        /// Position of this theme, passed back to GachaUI.OnShowPreview.
        /// </summary>
        private int index;

        /// <summary>
        /// Opens the confirm dialog with the single-draw cash price. The purchase runs only if the
        /// dialog invokes ProcessGachaCash; the many-draw and ticket handlers below follow the same
        /// pattern with their own price and callback.
        /// </summary>
        public void BuyWithCash()
        {
            GachaCheckBuyUI screen = UIManager.Instance.Open<GachaCheckBuyUI>();
            if (screen != null)
            {
                screen.Show(GachaBuyType.Cash, this.data.Cash, new EventDelegate(new EventDelegate.Callback(this.ProcessGachaCash)));
            }
        }

        public void BuyWithCashMany()
        {
            GachaCheckBuyManyUI gachaCheckBuyManyUI = UIManager.Instance.Open<GachaCheckBuyManyUI>();
            if (gachaCheckBuyManyUI != null)
            {
                gachaCheckBuyManyUI.Show(this.data.CashMany, new EventDelegate(new EventDelegate.Callback(this.ProcessGachaCashMany)));
            }
        }

        public void BuyWithTicket()
        {
            GachaCheckBuyUI screen = UIManager.Instance.Open<GachaCheckBuyUI>();
            if (screen != null)
            {
                screen.Show(GachaBuyType.Ticket, this.data.TicketPrice, new EventDelegate(new EventDelegate.Callback(this.ProcessGachaTicket)));
            }
        }

        /// <summary>
        /// Requests the theme's completion reward while the loading indicator is shown. On success
        /// it refreshes the buttons from current user state and shows a confirmation. On failure,
        /// NotEnoughItem and AlreadyCompleted each get their own alert and return true; any other
        /// result returns false to ActionHelper.
        /// </summary>
        private IEnumerator GetCompleteRewardCoroutine()
        {
            UIManager.Instance.ShowIndicator();
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new GachaGetCompleteRewardAction(User.Instance.Context, this.data.Id) { GameObject = base.gameObject }, false, false);
            yield return helper.StartCoroutine(delegate (ResponseBase response) {
                UIManager.Instance.HideIndicator();
                this.RefreshBtnList();
                AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                if (alertUI != null)
                {
                    alertUI.Show(L.Get("Gacha.GetCompleteReward.Ok", true));
                }
                return true;
            }, delegate (ResponseBase response) {
                UIManager.Instance.HideIndicator();
                if (response.Result == Melvator.Types.ResultType.NotEnoughItem)
                {
                    AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                    if (alertUI != null)
                    {
                        alertUI.Show(L.Get("Gacha.GetCompleteReward.Impossible", true));
                    }
                    return true;
                }
                if (response.Result == Melvator.Types.ResultType.AlreadyCompleted)
                {
                    AlertUI alertUI2 = UIManager.Instance.Open<AlertUI>();
                    if (alertUI2 != null)
                    {
                        alertUI2.Show(L.Get("Gacha.GetCompleteReward.AlreadyDone", true));
                    }
                    return true;
                }
                return false;
            }, false);
        }

        public void GetCompleteReward()
        {
            base.StartCoroutine(this.GetCompleteRewardCoroutine());
        }

        /// <summary>
        /// Resets the preview panel (description shown; icon, effect, stars and name box hidden) so
        /// nothing from an earlier selection remains, then rebuilds the item data for data.Id.
        /// </summary>
        public void Init(GachaUI gachaUI, GachaData data, bool isClosed, int index)
        {
            base.gameObject.SetActive(true);
            this.gachaUI = gachaUI;
            this.data = data;
            this.isClosed = isClosed;
            this.index = index;
            this.LabelDesc.gameObject.SetActive(true);
            this.Effect.SetActive(false);
            this.DecoIcon.gameObject.SetActive(false);
            this.LabelTimeReduce.gameObject.SetActive(false);
            this.MelvatorInteract.SetActive(false);
            this.OwnIcon.SetActive(false);
            for (int i = 0; i < this.Star.Count; i++)
            {
                this.Star[i].SetActive(false);
            }
            this.BgNameCount.SetActive(false);
            // The sort parses each Id as an int, so a non-numeric Id throws FormatException.
            // Numeric order puts "9" before "10", which plain string order would reverse.
            this.gachaItemData = ConstData.Instance.GachaItem.FindAll(x => data.Id.Equals(x.GachaId));
            this.gachaItemData.Sort(delegate (GachaItemData x, GachaItemData y) {
                int num = int.Parse(x.Id);
                int num2 = int.Parse(y.Id);
                if (num > num2)
                {
                    return 1;
                }
                if (num < num2)
                {
                    return -1;
                }
                return 0;
            });
            this.rarityCount = new Dictionary<string, int>();
            this.isOwn = new Dictionary<string, bool>();
            for (int j = 0; j < this.gachaItemData.Count; j++)
            {
                int num3 = 0;
                switch (this.gachaItemData[j].Rarity)
                {
                    case Melvator.Types.RarityType.Normal:
                        num3 = 1;
                        break;

                    case Melvator.Types.RarityType.Rare:
                        num3 = 2;
                        break;

                    case Melvator.Types.RarityType.Srare:
                        num3 = 3;
                        break;
                }
                // Dictionary.Add throws ArgumentException if two items of this theme share a
                // DataId, so each DataId may appear only once per theme.
                this.rarityCount.Add(this.gachaItemData[j].DataId, num3);
                this.isOwn.Add(this.gachaItemData[j].DataId, false);
            }
            // Ownership is found by checking every user facility against every item, so the cost
            // grows with facility count times item count.
            foreach (KeyValuePair<string, FacilityModel> pair in User.Instance.Facility)
            {
                for (int k = 0; k < this.gachaItemData.Count; k++)
                {
                    string dataId = this.gachaItemData[k].DataId;
                    if (dataId.Equals(pair.Value.DataId))
                    {
                        this.isOwn[dataId] = true;
                    }
                }
            }
            // Permanent themes hide the period label and skip the date work, and the DeadLine
            // marker is only updated for limited themes.
            this.LabelPeriod.gameObject.SetActive(!data.IsPermanent);
            if (!data.IsPermanent)
            {
                // Open and close dates are parsed and converted to local time before formatting;
                // DateTime.Parse throws on text it cannot read.
                DateTime time = DateTime.Parse(data.OpenDate).ToLocalTime();
                string str = L.Format("YYMMDD", new object[] { time.Year, time.Month, time.Day });
                DateTime time2 = DateTime.Parse(data.CloseDate).ToLocalTime();
                string str2 = L.Format("YYMMDD", new object[] { time2.Year, time2.Month, time2.Day });
                this.LabelPeriod.text = string.Format("{0} ~ {1} {2}", str, str2, L.Get("Sell.Limited", true));
                // DeadLine shows when today's short date string equals that of the close date,
                // meaning the theme closes today in local time.
                string str3 = DateTime.Today.ToShortDateString();
                if (this.DeadLine != null)
                {
                    this.DeadLine.SetActive(str3.Equals(time2.ToShortDateString()));
                }
            }
            this.LabelThemeTitle.text = L.Get(string.Format("GachaId.{0}", data.Id), true);
            Profile.SetImageByMapping(this, this.MiniImage, data.MiniImgFilename, null);
            this.RefreshBtnList();
            // Child slots beyond the item count are hidden: with 6 slots and 4 items, slots 4 and
            // 5 hide and slots 0 to 3 get SetInfo with their own index.
            for (int i = 0; i < this.Slot.Count; i++)
            {
                this.Slot[i].gameObject.SetActive(i < this.gachaItemData.Count);
                if (i < this.gachaItemData.Count)
                {
                    string dataId = this.gachaItemData[i].DataId;
                    this.Slot[i].SetInfo(this, i, this.gachaItemData[i], this.isOwn[dataId], this.rarityCount[dataId]);
                }
            }
        }

        /// <summary>
        /// Adds up this theme's per-item buy counts from GachaDecoBuyCount; a missing dictionary or
        /// theme entry counts as zero purchases.
        /// </summary>
        private void RefreshBtnList()
        {
            int num = 0;
            if (User.Instance.GachaDecoBuyCount != null)
            {
                if (User.Instance.GachaDecoBuyCount.ContainsKey(this.data.Id))
                {
                    foreach (KeyValuePair<string, int> pair in User.Instance.GachaDecoBuyCount[this.data.Id])
                    {
                        num += pair.Value;
                    }
                }
            }
            // A free draw remains while FirstFree exceeds the purchases. For example, with
            // FirstFree 1 and 0 bought, only the free button shows. After one purchase, the ticket
            // button shows if GachaTicket is above 0 and the cash button shows otherwise. The
            // multi-draw button shows whenever no free draw is left.
            bool flag = (this.data.FirstFree - num) > 0;
            this.BtnByFree.SetActive(!this.isClosed && flag);
            this.BtnByCash.SetActive(!this.isClosed && !flag && (User.Instance.Info.GachaTicket <= 0));
            this.BtnByTicket.SetActive(!this.isClosed && !flag && (User.Instance.Info.GachaTicket > 0));
            if (this.BtnByCashMany != null)
            {
                this.BtnByCashMany.SetActive(!this.isClosed && !flag);
            }
            // The complete-reward button does not depend on isClosed. It shows once no free draw
            // is left and the theme is not yet in GachaCompleteReward, and it is centered when the
            // theme is closed.
            this.BtnGetCompleteReward.SetActive(!flag && ((User.Instance.GachaCompleteReward == null) || !User.Instance.GachaCompleteReward.Contains(this.data.Id)));
            if (this.BtnGetCompleteReward.activeSelf)
            {
                this.BtnGetCompleteReward.transform.localPosition = this.isClosed ? this.BtnGetCompleteRewardPosCenter : this.BtnGetCompleteRewardPosRight;
            }
            this.LabelPriceCash.text = this.data.Cash.ToString();
            this.LabelPriceTicket.text = this.data.TicketPrice.ToString();
            // Amounts and sprite names are paired by position. The loop keeps overwriting, so the
            // last positive MelvatorPoint wins: MelvatorPoint 5 with MelvatorPoint3 2 shows 2 with
            // the third sprite. If none is positive, the label and icon keep their earlier values.
            List<string> list = new List<string> { "10700000", "10700010", "10700020", "10700030" };
            List<int> list2 = new List<int> { this.data.MelvatorPoint, this.data.MelvatorPoint2, this.data.MelvatorPoint3, this.data.MelvatorPoint4 };
            for (int i = 0; i < list2.Count; i++)
            {
                if (list2[i] > 0)
                {
                    this.LabelCompleteReward.text = list2[i].ToString();
                    this.IconCompleteReward.spriteName = list[i];
                }
            }
            // LabelClosed shows only for a closed theme without a reward button, so the two never
            // overlap.
            this.LabelClosed.SetActive(this.isClosed && !this.BtnGetCompleteReward.activeSelf);
        }

        public void OnClickSlot(int index)
        {
            base.StartCoroutine(this.OnClickSlotCoroutine(index));
        }

        /// <summary>
        /// Fills the preview panel for the clicked item. Chair, Bed and Waterpool decorations show
        /// the interact marker. SRare facilities with at least one IntParams value show the
        /// time-reduce text built from IntParams[0], together with the effect.
        /// </summary>
        private IEnumerator OnClickSlotCoroutine(int index)
        {
            GachaItemData itemData = this.gachaItemData[index];
            this.DecoIcon.gameObject.SetActive(true);
            this.LabelDesc.SetActive(false);
            UIHelper.SetDecoIcon(this.DecoIcon, itemData.DataId, 1.66666663f, false, false);
            bool isInteract = false;
            FacilityData facilityData = null;
            if (ConstData.Instance.Facility.TryGetValue(itemData.DataId, out facilityData))
            {
                isInteract = ((facilityData.DecoType == Melvator.Types.DecoType.Chair) || (facilityData.DecoType == Melvator.Types.DecoType.Bed)) || (facilityData.DecoType == Melvator.Types.DecoType.Waterpool);
            }
            this.MelvatorInteract.SetActive(isInteract);
            if (((facilityData != null) && (facilityData.Rank == Melvator.Data.Deco_Rank.SRare)) && ((facilityData.IntParams != null) && (facilityData.IntParams.Count > 0)))
            {
                this.LabelTimeReduce.gameObject.SetActive(true);
                this.LabelTimeReduce.text = L.Format("Gacha.Deco.TimeReduce", new object[] { facilityData.IntParams[0] });
                this.Effect.SetActive(true);
            }
            else
            {
                this.LabelTimeReduce.gameObject.SetActive(false);
                this.Effect.SetActive(false);
            }
            // Reads the ownership and star count that Init stored under this DataId.
            this.OwnIcon.SetActive(this.isOwn[itemData.DataId]);
            for (int i = 0; i < this.Star.Count; i++)
            {
                this.Star[i].SetActive(i < this.rarityCount[itemData.DataId]);
            }
            this.GridStar.Reposition();
            // The name and count box is filled one frame later, after the star grid has been
            // repositioned.
            yield return null;
            this.BgNameCount.SetActive(true);
            this.LabelDecoName.text = L.Facility(itemData.DataId);
            this.LabelDecoCount.text = string.Format("x {0}", L.Format("GiftBoxCount", new object[] { itemData.Count }));
            if (facilityData != null)
            {
                // The sign of GreenPoint picks the plus or minus icon, and the label shows its
                // magnitude: -3 shows 3 with DPMinus. A zero value hides the label.
                bool hasDP = facilityData.GreenPoint != 0;
                this.LabelDP.gameObject.SetActive(hasDP);
                if (hasDP)
                {
                    this.LabelDP.text = Mathf.Abs(facilityData.GreenPoint).ToString();
                    this.DPPlus.SetActive(facilityData.GreenPoint > 0);
                    this.DPMinus.SetActive(facilityData.GreenPoint < 0);
                }
            }
            bool isEvent = Melvator.Util.Event.IsEventDeco(User.Instance.HarvestInfo, itemData.DataId);
            this.EventIcon.SetActive(isEvent);
            // Event decorations shift the name and count container 30 units along x; all others
            // put it back at the origin.
            Vector3 positionNameCount = isEvent ? new Vector3(30f, 0f, 0f) : Vector3.zero;
            this.ContainerNameCount.transform.localPosition = positionNameCount;
        }

        public void OnShowPreview()
        {
            this.gachaUI.OnShowPreview(this.index);
        }

        /// <summary>
        /// The confirm-dialog callbacks and the free button start the matching purchase coroutine
        /// on this component; the many-draw path uses ProcessGachaMany.
        /// </summary>
        public void ProcessGachaCash()
        {
            base.StartCoroutine(this.ProcessGacha(GachaBuyType.Cash));
        }

        public void ProcessGachaCashMany()
        {
            base.StartCoroutine(this.ProcessGachaMany(GachaBuyType.CashMany));
        }

        public void ProcessGachaFree()
        {
            base.StartCoroutine(this.ProcessGacha(GachaBuyType.Free));
        }

        public void ProcessGachaTicket()
        {
            base.StartCoroutine(this.ProcessGacha(GachaBuyType.Ticket));
        }

        /// <summary>
        /// Sends a single draw with the given pay type. On success it marks GachaManager as busy,
        /// adds a GachaAnimation that calls ShowGachaResult when done, logs analytics, and raises
        /// spend, deco-earn and earn events. An SRare prize also triggers the app-review prompt,
        /// and both success paths return true. An InvalidPeriod failure shows a dialog and returns
        /// true; any other failure returns false.
        /// </summary>
        private IEnumerator ProcessGacha(GachaBuyType type)
        {
            UIManager.Instance.ShowIndicator();
            ActionHelper<ResponseGachaBuy> helper = new ActionHelper<ResponseGachaBuy>(new GachaBuyAction(User.Instance.Context, type, this.data.Id) { GameObject = base.gameObject }, false, false);
            yield return helper.StartCoroutine(delegate (ResponseGachaBuy response) {
                UIManager.Instance.HideIndicator();
                if (Melvator.Farm.Farm.Instance.GachaManager != null)
                {
                    Melvator.Farm.Farm.Instance.GachaManager.IsDoingGacha = true;
                }
                this.gachaAnimation = base.gameObject.AddComponent<GachaAnimation>();
                this.gachaAnimation.Init(new GachaAnimation.DelegateFunc(this.ShowGachaResult), helper.Response.FacilityId, type, helper.Response.Count);
                this.gachaAnimation.StartAnimation();
                Melvator.Analytics.Logger.Deco.GachaBuy(helper.Response.FacilityId, this.data.Cash);
                Melvator.Analytics.Logger.CashUsage.Common("gacha", this.data.Id, this.data.Cash);
                User.Instance.EventSpendCurrency(base.gameObject, "10200000", this.data.Cash);
                Melvator.GameEvent.GameEvent.OnDecoEarn(base.gameObject, new CommonEventArgs(helper.Response.FacilityId));
                User.Instance.EventEarnCurrency(base.gameObject, "10600000", 1, true);
                FacilityData data = null;
                if (ConstData.Instance.Facility.TryGetValue(helper.Response.FacilityId, out data) && (data.Rank == Melvator.Data.Deco_Rank.SRare))
                {
                    Melvator.Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();
                    return true;
                }
                return true;
            }, delegate (ResponseGachaBuy response) {
                UIManager.Instance.HideIndicator();
                if (response.Result == Melvator.Types.ResultType.InvalidPeriod)
                {
                    string text = L.Get("ResultType.InvalidPeriod", true);
                    Melvator.UI.small.CommonUI.Show(text, L.Get("ResultType.InvalidPeriod.Gacha.Text", true));
                    return true;
                }
                return false;
            }, false);
        }

        /// <summary>
        /// Same flow for a multi-draw. Each returned facility id raises its own deco-earn event,
        /// and the review prompt fires at most once if any prize is SRare. The earn event counts
        /// one per returned id, so 10 ids give 10. A failure only hides the indicator and returns
        /// false.
        /// </summary>
        private IEnumerator ProcessGachaMany(GachaBuyType type)
        {
            UIManager.Instance.ShowIndicator();
            ActionHelper<ResponseGachaBuyMany> helper = new ActionHelper<ResponseGachaBuyMany>(new GachaBuyManyAction(User.Instance.Context, type, this.data.Id) { GameObject = base.gameObject }, false, false);
            yield return helper.StartCoroutine(delegate (ResponseGachaBuyMany response) {
                UIManager.Instance.HideIndicator();
                if (Melvator.Farm.Farm.Instance.GachaManager != null)
                {
                    Melvator.Farm.Farm.Instance.GachaManager.IsDoingGacha = true;
                }
                this.gachaAnimation = base.gameObject.AddComponent<GachaAnimation>();
                this.gachaAnimation.Init(new GachaAnimation.DelegateFuncMany(this.ShowGachaResultMany), response.FacilityIds, type, response.Counts);
                this.gachaAnimation.StartAnimation();
                Melvator.Analytics.Logger.Deco.GachaBuyMany(response.FacilityIds, this.data.CashMany);
                Melvator.Analytics.Logger.CashUsage.Common("gacha_many", this.data.Id, this.data.CashMany);
                User.Instance.EventSpendCurrency(base.gameObject, "10200000", this.data.CashMany);
                bool flag = false;
                for (int i = 0; i < response.FacilityIds.Count; i++)
                {
                    Melvator.GameEvent.GameEvent.OnDecoEarn(base.gameObject, new CommonEventArgs(response.FacilityIds[i]));
                    FacilityData data = null;
                    // Once flag is set, the short-circuit skips the facility lookup for the
                    // remaining ids.
                    if ((!flag && ConstData.Instance.Facility.TryGetValue(response.FacilityIds[i], out data)) && (data.Rank == Melvator.Data.Deco_Rank.SRare))
                    {
                        flag = true;
                    }
                }
                if (flag)
                {
                    Melvator.Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();
                }
                User.Instance.EventEarnCurrency(base.gameObject, "10600000", response.FacilityIds.Count, true);
                return true;
            }, delegate (ResponseGachaBuyMany response) {
                UIManager.Instance.HideIndicator();
                return false;
            }, false);
        }

        /// <summary>
        /// Animation-finished callback: destroys the animation component, closes GachaUI, opens the
        /// single-result screen, and clears IsDoingGacha so that another draw can run.
        /// </summary>
        private void ShowGachaResult(string facilityId, GachaBuyType type, int earnedCount)
        {
            UnityEngine.Object.Destroy(this.gachaAnimation);
            this.gachaAnimation = null;
            this.gachaUI.OnClose();
            GachaResultUI screen = UIManager.Instance.Open<GachaResultUI>();
            if (screen != null)
            {
                screen.Init(facilityId, type, this.data.Id, earnedCount);
            }
            if (Melvator.Farm.Farm.Instance.GachaManager != null)
            {
                Melvator.Farm.Farm.Instance.GachaManager.IsDoingGacha = false;
            }
        }

        /// <summary>
        /// Multi-draw counterpart of ShowGachaResult, passing the id and count lists to
        /// GachaResultManyUI.
        /// </summary>
        private void ShowGachaResultMany(List<string> decoIds, GachaBuyType type, List<int> earnedCounts)
        {
            UnityEngine.Object.Destroy(this.gachaAnimation);
            this.gachaAnimation = null;
            this.gachaUI.OnClose();
            GachaResultManyUI screen = UIManager.Instance.Open<GachaResultManyUI>();
            if (screen != null)
            {
                screen.Init(decoIds, type, this.data.Id, earnedCounts);
            }
            if (Melvator.Farm.Farm.Instance.GachaManager != null)
            {
                Melvator.Farm.Farm.Instance.GachaManager.IsDoingGacha = false;
            }
        }

        /// <summary>
        /// Forwards a skip request to the running animation and does nothing while no draw is
        /// animating.
        /// </summary>
        public void SetGachaAnimSkipTrigger()
        {
            if (this.gachaAnimation != null)
            {
                this.gachaAnimation.SetAnimSkipTrigger();
            }
        }
    }
}
