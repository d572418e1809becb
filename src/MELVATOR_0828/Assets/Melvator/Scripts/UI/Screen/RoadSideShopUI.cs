/*
 * Drives the roadside shop screen. Show picks a helper: one for the player's own shop, or one for
 * a visited or fake user's shop. The helper loads slot data and calls back into ShowDataCommon and
 * ShowDataCoroutine to build the slot grid and the friend navigation. Slot taps go through
 * OnSelectSlot to the helper, which uses UpdateSlot, ShopSellAnimation and SetSlotLoading to
 * refresh single slots. The isSlotTouched list is a per-slot busy flag shared with the helper:
 * while any flag is set, closing, returning home and moving to a neighbouring friend are refused.
 * Close destroys the slot objects and drops the helper, so Show must run again before the screen
 * is reused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

using Melvator.UI.Slot;

using Melvator.Farm;

using Melvator.UnityUtils;
using Melvator.Action;
using Melvator.Util;
using Melvator.Struct;
using Melvator.Data;
using Melvator.UI.Medium; // BuyGameMoneyUI
using Melvator.Response; // ResponseUserShopList
using Melvator.Types; // ResultType
using Melvator.Sound;
using Melvator.GameAction.UserShop;
using Melvator.Tutorial;
using Melvator.Model;

namespace Melvator.UI.Screen
{
    public class RoadSideShopUI : ReusableUI
    {
        public UILabel LabelTitle;
        public UIGrid Grid;
        public GameObject Slot;
        public GameObject SlotAddByFollow;
        public GameObject SlotAdd;
        public UISprite spriteLeftFriend;
        public UIButton btnLeftFriend;
        public UILabel labelLeftFriend;
        public UILabel labelLeftFriendLevel;
        public UISprite spriteRightFriend;
        public UIButton btnRightFriend;
        public UILabel labelRightFriend;
        public UILabel labelRightFriendLevel;
        public GameObject buyCountObject;
        public UILabel buyCount;
        public FarmShopBalloon toolTip;

        public UIButton btnReturnHome;

        public List<RoadSideShopSlot> userShopSlot;
        public Dictionary<string, UserPartInfo> buyingUserInfo;
        /// <summary>
        /// One flag per slot, set while a purchase or an animation on that slot is running.
        /// HasProgressingSlot reads it to block closing and navigation.
        /// </summary>
        private List<bool> isSlotTouched;

        /// <summary>
        /// User ids of the neighbours in the follow list, filled by UpdateFriends and read by the
        /// left and right friend buttons.
        /// </summary>
        private string prevUid;
        private string nextUid;
        /// <summary>
        /// Set through SetFakeData and handed to the friend helper only when Show runs for a fake
        /// user.
        /// </summary>
        private UserShopModel fakeData;

        private RoadsideShopUIHelper helper;

        public void Show()
        {
            // A visiting or fake user gets the friend helper; otherwise the helper for the
            // player's own shop is used.
            if (User.Instance.IsVisiting || User.Instance.IsFakeUser)
                helper = new RoadSideShopUIFriend(this, this.fakeData);
            else
                helper = new RoadSideShopUIMine(this);

            // Navigation and the grid start hidden. ShowDataCommon and UpdateFriends turn them
            // back on once data has arrived.
            btnLeftFriend.gameObject.SetActive(false);
            btnRightFriend.gameObject.SetActive(false);
            btnReturnHome.gameObject.SetActive(false);

            Grid.gameObject.SetActive(false);
            if (userShopSlot == null)
                userShopSlot = new List<RoadSideShopSlot>();

            helper.SetTitle();
            helper.Load();
        }

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close(bool isForced = false)
        {
            // Unless forced, the tutorial can veto closing, and any busy slot keeps the screen
            // open.
            if (!isForced && !Tutorial.Tutorial.Instance.IsEnable(this))
                return;

            if (HasProgressingSlot())
                return;

            if (Grid != null && Grid.transform != null)
            {
                // Destroy is deferred to the end of the frame, so childCount does not shrink while
                // this loop walks the children.
                for (int i = 0; i < Grid.transform.childCount; i++)
                {
                    Destroy(Grid.transform.GetChild(i).gameObject);
                }
            }

            if (userShopSlot != null)
                userShopSlot.Clear();

            if (buyingUserInfo != null)
                buyingUserInfo.Clear();

            buyingUserInfo = null;

            if (helper != null)
                helper.Clear();

            helper = null;

            if (buyCountObject != null)
                buyCountObject.gameObject.SetActive(false);


            UIManager.Instance.Close(this, string.Empty);
        }

        /// <summary>
        /// Reads userShopData by keys 0 to Count-1, so the keys must be contiguous from zero.
        /// Existing slot objects are reused in order, and only missing ones are instantiated from
        /// the Slot prefab. Slots left over from a larger earlier data set keep their old contents.
        /// </summary>
        public void ShowDataCommon(Dictionary<int, UserShopModel> userShopData)
        {
            btnLeftFriend.gameObject.SetActive(true);
            btnRightFriend.gameObject.SetActive(true);
            if (isSlotTouched == null)
                isSlotTouched = new List<bool>();
            // Every slot starts idle, and the flag list must be as long as the data because
            // OnSelectSlot indexes it directly.
            isSlotTouched.Clear();
            for (int i = 0; i < userShopData.Count; i++)
            {
                isSlotTouched.Add(false);
            }

            Grid.gameObject.SetActive(true);
            if (userShopSlot == null)
                userShopSlot = new List<RoadSideShopSlot>();

            for (int i = 0; i < userShopData.Count; i++)
            {
                RoadSideShopSlot slot = null;
                if (userShopSlot.Count > i)
                {
                    slot = userShopSlot[i];
                }
                else
                {
                    GameObject slotObject = NGUITools.AddChild(Grid.gameObject, Slot);
                    slotObject.SetActive(true);
                    slot = slotObject.GetComponent<RoadSideShopSlot>();

                    slot.Init(this, i);
                    userShopSlot.Add(slot);
                }

                slot.UpdateSlot(userShopData[i]);
            }
        }

        /// <summary>
        /// Layout is spread over later frames. The grid repositions after one frame, the enclosing
        /// scroll view is reset after a second frame, and then the friend buttons are filled.
        /// </summary>
        public IEnumerator ShowDataCoroutine()
        {
            yield return null;

            Grid.Reposition();

            yield return null;

            UIScrollView scrollView = Grid.GetComponentInParent<UIScrollView>();
            if (null != scrollView)
            {
                scrollView.ResetPosition();
            }

            UpdateFriends();
        }


        private void UpdateFriends()
        {
            // There are no neighbours to show when the player follows nobody, or when the only
            // follow is the user being visited.
            if (User.Instance.Follows.Count == 0 ||
                (User.Instance.Follows.Count == 1 &&
                 User.Instance.Follows[0] == User.Instance.VisitingUserId))
            {
                btnLeftFriend.gameObject.SetActive(false);
                btnRightFriend.gameObject.SetActive(false);
                return;
            }


            Dictionary<string, UserPartInfo> allUserInfo = User.Instance.UserInfo;
            var follows = new List<string>(User.Instance.Follows);
            // The NPC entry is removed from this copy so it never appears as a neighbour.
            follows.Remove("FarmNpcCoco");
            if (follows.Count == 0)
            {
                btnLeftFriend.gameObject.SetActive(false);
                btnRightFriend.gameObject.SetActive(false);
                return;
            }
            int index = follows.IndexOf(User.Instance.VisitingUserId);

            int prevIndex = 0;
            int nextIndex = 0;

            // Example with follows [A, B, C]. Visiting B (index 1) gives prev A and next C.
            // Visiting C gives next index 3, which wraps to A. Visiting someone not in the list
            // gives prev A (index 0) and next C (the last entry).
            if (index == -1)
            {
                prevIndex = 0;
                nextIndex = follows.Count - 1;
            }
            else
            {
                prevIndex = index - 1;
                nextIndex = index + 1;
            }

            if (prevIndex < 0)
                prevIndex = follows.Count - 1;
            if (nextIndex >= follows.Count)
                nextIndex = 0;

            prevUid = follows[prevIndex];
            // A user missing from UserInfo shows a localized unknown name and level 0, and the
            // profile image is left unchanged.
            UserPartInfo prev = allUserInfo.ContainsKey(prevUid) ? allUserInfo[prevUid] : null;
            labelLeftFriend.text = prev != null ? prev.Name : L.Get("Unknown");
            labelLeftFriendLevel.text = prev != null ? prev.Level.ToString() : "0";

            if (prev != null)
            {
                Profile.SetProfile(this, spriteLeftFriend.gameObject, prev.ProfileUrl, prev.UserId, prev.IsProvideUserInfo);
            }

            nextUid = follows[nextIndex];
            UserPartInfo next = allUserInfo.ContainsKey(nextUid) ? allUserInfo[nextUid] : null;
            labelRightFriend.text = next != null ? allUserInfo[nextUid].Name : L.Get("Unknown");
            labelRightFriendLevel.text = next != null ? next.Level.ToString() : "0";

            if (next != null)
            {
                Profile.SetProfile(this, spriteRightFriend.gameObject, next.ProfileUrl, next.UserId, next.IsProvideUserInfo);
            }
        }

        /// <summary>
        /// A busy slot ignores further taps. Otherwise the slot is marked busy before the helper
        /// runs, and the helper clears the flag on each path where it stops.
        /// </summary>
        public void OnSelectSlot(int slotIdx)
        {
            if (isSlotTouched[slotIdx])
                return;

            SetSlotTouched(slotIdx, true);
            helper.OnSelectSlot(slotIdx);
        }

        public void SetSlotTouched(int slotIdx, bool flag)
        {
            isSlotTouched[slotIdx] = flag;
        }

        public void AddSlotTouched()
        {
            isSlotTouched.Add(false);
        }

        /// <summary>
        /// Returns false before ShowDataCommon has built the list, so Close works on a screen that
        /// never loaded.
        /// </summary>
        public bool HasProgressingSlot()
        {
            if (isSlotTouched == null)
                return false;
            for (int i = 0; i < isSlotTouched.Count; i++)
            {
                if (isSlotTouched[i])
                    return true;
            }

            return false;
        }

        public void ShopSellAnimation(int slotIdx, UserShopModel data)
        {
            CoroutineManager.Instance.StartCoroutine(ShopSellAnimationAsync(slotIdx, data));
        }

        /// <summary>
        /// An out-of-range slot or null data ends the coroutine without touching the busy flag.
        /// Otherwise the slot stays busy through the whole sequence: helper data update, a spend
        /// effect and a 0.4 second pause for a non-empty item, then a redraw and tween before
        /// release.
        /// </summary>
        private IEnumerator ShopSellAnimationAsync(int slotIdx, UserShopModel data)
        {
            if (User.Instance.UserShop.Count <= slotIdx ||
                userShopSlot.Count <= slotIdx ||
                data == null)
            {
                yield break;
            }
            SetSlotTouched(slotIdx, true);

            helper.UpdateData(slotIdx, data);

            RoadSideShopSlot slot = userShopSlot[slotIdx];
            if (!data.IsEmpty)
            {
                DropItem.SpendItem(data.ItemID, slot.gameObject, (int)data.Quantity);
                yield return new WaitForSeconds(0.4f);
            }
            slot.UpdateSlot(data);
            slot.Tweens();

            SetSlotTouched(slotIdx, false);
        }

        /// <summary>
        /// Updates the helper's model before redrawing, so stored data and the shown slot agree.
        /// Out-of-range indexes are ignored.
        /// </summary>
        public void UpdateSlot(int slotIdx, UserShopModel updateData)
        {
            if (userShopSlot.Count <= slotIdx)
                return;
            helper.UpdateData(slotIdx, updateData);

            RoadSideShopSlot slot = userShopSlot[slotIdx];

            slot.UpdateSlot(updateData);
        }

        public void SetSlotLoading(int slotIdx, bool flag)
        {
            if (userShopSlot.Count <= slotIdx)
                return;
            RoadSideShopSlot slot = userShopSlot[slotIdx];

            if (slot.LoadingSpin != null) slot.LoadingSpin.SetActive(flag);
        }

        /// <summary>
        /// Merges new buyer info. An id already present keeps its first value, and a null argument
        /// changes nothing.
        /// </summary>
        public void UpdateBuyingUserInfo(Dictionary<string, UserPartInfo> addBuyingUserInfo)
        {
            if (addBuyingUserInfo == null)
                return;

            if (buyingUserInfo == null)
                buyingUserInfo = new Dictionary<string, UserPartInfo>();

            foreach (var info in addBuyingUserInfo)
            {
                if (!buyingUserInfo.ContainsKey(info.Key))
                {
                    buyingUserInfo.Add(info.Key, info.Value);
                }
            }
        }

        public void ShowFloatingMessage(string msg, int slotIndex)
        {
            FloatingMessage.Create(msg, userShopSlot[slotIndex].gameObject);
        }

        public void OnClickReturn()
        {
            if (HasProgressingSlot())
                return;

            Close();


            if (FarmUI.Instance != null)
                FarmUI.Instance.OnClickHome();
        }

        /// <summary>
        /// Visits the previous neighbour chosen by UpdateFriends, then closes this screen. The
        /// tutorial or a busy slot can block it.
        /// </summary>
        public void OnClickLeftFriend()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
                return;

            if (HasProgressingSlot())
                return;

            FriendVisitHelper.Visit(prevUid);
            Close();
        }

        /// <summary>
        /// Same as the left button, but for the next neighbour.
        /// </summary>
        public void OnClickRightFriend()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
                return;
            
            if (HasProgressingSlot())
                return;

            FriendVisitHelper.Visit(nextUid);
            Close();
        }

        /// <summary>
        /// Pressing shows the info tooltip over the buy counter, shifted by a fixed horizontal
        /// offset. Releasing hides it again.
        /// </summary>
        public void OnPressBuyCountObject()
        {
            if (toolTip == null)
                return;

            toolTip.SetTarget(buyCountObject, L.Get("RoadsideShop.Info"), string.Empty);
            toolTip.SetOffsetX(0.45f);
        }

        public void OnReleaseBuyCountObject()
        {
            if (toolTip == null)
                return;

            toolTip.SetTarget(null, null, string.Empty, true);
        }

        /// <summary>
        /// Only takes effect if called before Show, because that is when the friend helper receives
        /// fakeData.
        /// </summary>
        public void SetFakeData(UserShopModel data)
        {
            this.fakeData = data;
        }
    }
}
