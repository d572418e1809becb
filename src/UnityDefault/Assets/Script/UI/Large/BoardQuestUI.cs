/*
 * Runs the quest-board panel: a fixed row of slot transforms, where each slot's array index
 * written as a string is the key into User.Instance.BoardQuest, plus a detail area for the one
 * selected quest. Show hooks the static BoardQuestVisible event and the aimit landing delegate,
 * restores the saved selection and starts a coroutine that refreshes every slot once a second;
 * Close removes both hooks, so the two calls must be paired. Select stores the key in selectedId
 * and in User.Instance.BoardQuestSelectedId, then draws either the waiting state (DeletedAt above
 * zero, with a cash price) or the active quest with its rewards and required items. Discard,
 * Complete and Buy all act on selectedId and send a server action through ActionHelper; Complete
 * may first pass through a cash popup or two last-use dialogs before CompleteAsync runs.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

using UnityEngine;

using Melvator.Analytics.Logger;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.BoardQuest;
using Melvator.GameEvent;
using Melvator.Model;
using Melvator.Response;
using Melvator.Screens.Sizzle;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.Large
{
    /// <summary>
    /// Panel for the quest board; the public fields are scene references set on the component, and
    /// a few of them are null-checked before use.
    /// </summary>
    public class BoardQuestUI : ReusableUI
    {
        public UILabel LabelTitle;
        public UILabel LabelQuestName;
        public UILabel LabelRewardEP;
        public UILabel LabelRewardGameMoney;
        public UILabel LabelRewardExp;
        public UILabel LabelRewardMelvatorPoint;
        public UISprite IconRewardMelvatorPoint;

        /// <summary>
        /// Slot transforms. The index of each one, as a string, is its quest key, and
        /// SelectLatestSlot also compares the slot GameObject's name with selectedId.
        /// </summary>
        public Transform[] Quests;
        /// <summary>
        /// One sprite per required order item, filled in order; Select hides any sprite whose index
        /// is at or past model.Orders.Count.
        /// </summary>
        public UISprite[] Items;

        public UIButton BtnDelete;
        public UIButton BtnComplete;

        public UISprite deleteBtnSprite;
        public UISprite deleteIconSprite;
        public UISprite completeBtnSprite;
        public UISprite completeIconSprite;

        public GameObject BuyObj;
        public GameObject ButtonsObj;

        public UILabel LabelCash;
        public UILabel LabelInstantComplete;
        public UILabel LabelWait;

        public UILabel LabelSelectQuest;

        public GameObject Ani;

        public UISprite LineDot;
        public GameObject BtnEvent;

        /// <summary>
        /// Alternate label positions. Select uses the Left pair when a point reward is shown and
        /// the Right pair otherwise, and skips a pair when either of its values is Vector3.zero.
        /// </summary>
        public Vector3 PosGameMoneyLeft;
        public Vector3 PosGameMoneyRight;
        public Vector3 PosExpLeft;
        public Vector3 PosExpRight;

        /// <summary>
        /// Key of the selected quest. When it is empty, Discard, Complete, Buy and ShowBuyCashValue
        /// return without doing anything.
        /// </summary>
        private string selectedId = string.Empty;

        /// <summary>
        /// Tint for the complete icon while the button is disabled.
        /// </summary>
        private readonly Color LightGray = new Color(0.8f, 0.8f, 0.8f);
        /// <summary>
        /// Filled by CheckWillRemain in Complete and passed again to the confirmation dialog in
        /// OnLastUseCompleteCallback.
        /// </summary>
        private string vegetableIdNoRemain = null;
        /// <summary>
        /// Two-step flag. Complete sets it to false before the first last-use dialog, and
        /// OnLastUseCompleteCallback sets it to true when it shows the confirmation, so the next
        /// callback goes on to completion.
        /// </summary>
        private bool isShownLastVegetableMsg = false;
        /// <summary>
        /// Computed in Show. It controls BtnEvent and whether Select shows the EP reward label.
        /// </summary>
        private bool isEventOpen = false ;

        /// <summary>
        /// Write-only; it greys the icon and disables the button together so the two stay in step.
        /// CompleteAsync sets BtnComplete.isEnabled directly and does not change the tint.
        /// </summary>
        private bool CompleteBtnEnabled
        {
            set
            {
                Color iconColor = value ? Color.white : LightGray;
                completeIconSprite.color = iconColor;
                BtnComplete.isEnabled = value;
            }
        }

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            // The event is static, so without this unsubscribe it would keep calling
            // OnBoardQuestVisible on this panel after it closes.
            GameEvent.GameEvent.BoardQuestVisible -= OnBoardQuestVisible;

            if (null != Farm.Farm.Instance.aimit)
            {
                // Drops the landing delegate set in Show, so a later landing no longer calls
                // Select on a closed panel.
                Farm.Farm.Instance.aimit.onLand = null;
            }

            UIManager.Instance.Close(this);
        }

        public void Show()
        {
            // Paired with the unsubscribe in Close; opening the panel twice without closing it
            // would add the handler twice.
            GameEvent.GameEvent.BoardQuestVisible += OnBoardQuestVisible;

            LabelTitle.text = L.Get("Title.Orders");
            LabelSelectQuest.text = L.Get("Order.SelectQuest");
            // The event is open only while EventCoworkInfo exists and is in the Main state.
            isEventOpen = (User.Instance.EventCoworkInfo != null  && User.Instance.EventCoworkInfo.State == Struct.EventState.Main) ;
            if ( BtnEvent != null )
                BtnEvent.SetActive( isEventOpen ) ;

            if (null != Farm.Farm.Instance.aimit)
            {
                // When aimit lands, OnAimitLand calls Select again, which re-enables the complete
                // button that Select turns off while aimit is moving.
                Farm.Farm.Instance.aimit.onLand = new EventDelegate(OnAimitLand);
            }

            selectedId = User.Instance.BoardQuestSelectedId;
            // With no saved selection, the detail area is blanked and its reward labels hidden.
            // They are hidden after ClearDetail because ClearDetail switches them back on.
            if (string.IsNullOrEmpty(selectedId))
            {
                //初期表示クエスト選択
                ClearDetail();

                //表示領域クリア
                if (LabelRewardEP != null) LabelRewardEP.gameObject.SetActive(false);
                LabelRewardGameMoney.gameObject.SetActive(false);
                LabelRewardExp.gameObject.SetActive(false);
                LabelRewardMelvatorPoint.gameObject.SetActive(false);
                LineDot.gameObject.SetActive(false);
            }
            else
            {
                // A saved selection is restored by finding its slot and letting the slot select
                // itself.
                SelectLatestSlot();
            }

            // This loop has no exit condition; it stops only when Unity stops this behaviour's
            // coroutines, for example when the object is deactivated or destroyed.
            StartCoroutine(UpdateList());
        }

        /// <summary>
        /// リストを順に調べる
        /// </summary>
        private void SelectLatestSlot()
        {
            // Walks the slots in index order and shows each one that has a quest, until it reaches
            // the slot whose GameObject name equals selectedId and calls SelectQuest on it. Slots
            // after the match are left for UpdateList to set.
            Dictionary<string, BoardQuestModel> dictionary = User.Instance.BoardQuest;
            for(int i=0; i<Quests.Length; i++)
            {
                string key = i.ToString();

                if (Quests == null || i >= Quests.Length)
                {
                    continue;
                }

                BoardQuestSlot slot = Quests[i].GetComponent<BoardQuestSlot>();
                if (slot == null)
                {
                    continue;
                }

                bool isQuest = dictionary.ContainsKey(key);
                slot.gameObject.SetActive(isQuest);

                // The match is by object name and not by index, so the saved selection is restored
                // only when a slot's name equals its index string.
                if (slot.gameObject.name.Equals(selectedId))
                {
                    slot.SelectQuest();
                    break;
                }
            }
        }

        /// <summary>
        /// 表示一覧の更新
        /// </summary>
        private IEnumerator UpdateList()
        {
            while (true)
            {
                // One timestamp is taken per pass, so every slot in that pass is drawn against the
                // same time.
                long now = Timer.GetTimestamp();
                for (int i = 0; i < Quests.Length; i++)
                {
                    BoardQuestCheck(i, now);
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// 依頼状態をチェックする
        /// </summary>
        /// <param name="index">リストのインデックス</param>
        /// <param name="now">現在時刻</param>
        private void BoardQuestCheck(int index, long now)
        {
            // Syncs one slot with its model. It hides the slot when there is no quest at that
            // index, replays the pop-in scale tween when the slot goes from hidden to shown, and
            // passes the model and the time to SetData.
            Dictionary<string, BoardQuestModel> dictionary = User.Instance.BoardQuest;
            string key = index.ToString();

            if (Quests == null || index >= Quests.Length || Quests[index] == null)
            {
                return;
            }

            BoardQuestSlot slot = Quests[index].GetComponent<BoardQuestSlot>();
            if (slot == null)
            {
                return;
            }

            bool isQuest = dictionary.ContainsKey(key);
            // Read before SetActive below; after that call activeSelf would already be true and a
            // newly appearing quest would never count as new.
            bool isNew = !slot.gameObject.activeSelf && isQuest;
            slot.gameObject.SetActive(isQuest);

            if (!isQuest)
            {
                return;
            }

            if (isNew)
            {
                TweenScale tween = slot.GetComponent<TweenScale>();

                if (tween != null)
                {
                    // Rewinding first makes the tween play again from its start instead of staying
                    // at its finished state.
                    tween.ResetToBeginning();
                    tween.PlayForward();
                }
            }

            slot.SetData(this, key, dictionary[key], now);
        }

        private void OnBoardQuestVisible(object sender, BoardQuestVisibleArgs e)
        {
            // Only the selected index matters. An event for index 2 refreshes slot 2 and redraws
            // the details only while selectedId is "2".
            if (selectedId == e.Index.ToString())
            {
                BoardQuestCheck(e.Index, Timer.GetTimestamp());
                Select(selectedId);
            }
        }

        private void ClearDetail()
        {
            // Puts the detail area into a blank state: labels active with empty or zero text, item
            // sprites hidden and both button groups hidden. Callers that want the labels hidden
            // have to hide them after calling this.
            LabelQuestName.gameObject.SetActive(true);
            LabelRewardGameMoney.gameObject.SetActive(true);
            LabelRewardExp.gameObject.SetActive(true);
            if (LabelRewardMelvatorPoint != null) LabelRewardMelvatorPoint.gameObject.SetActive(true);
            if (LabelRewardEP != null) LabelRewardEP.gameObject.SetActive(true);
            LineDot.gameObject.SetActive(true);

            LabelWait.text = string.Empty;

            LabelQuestName.text = string.Empty;
            LabelRewardGameMoney.text = "0";
            LabelRewardExp.text = "0";
            if (LabelRewardMelvatorPoint != null)
                LabelRewardMelvatorPoint.text = "0";
            if (LabelRewardEP != null) LabelRewardEP.text = "0";

            foreach (UISprite sprite in Items)
            {
                sprite.gameObject.SetActive(false);
            }

            ButtonsObj.SetActive(false);
            BuyObj.SetActive(false);
        }

        /// <summary>
        /// 依頼を選択
        /// </summary>
        /// <param name="key">依頼キー</param>
        public void Select(string key)
        {
            // An unknown key is ignored, and the previous selection stays as it was.
            if (!User.Instance.BoardQuest.ContainsKey(key))
            {
                return;
            }

            //選択を保存
            selectedId = key;
            // Saved on the user so that Show can restore this selection the next time the panel
            // opens.
            User.Instance.BoardQuestSelectedId = key;

            if (null != LabelSelectQuest)
            {
                LabelSelectQuest.gameObject.SetActive(false);
            }
            ClearDetail();

            for (int i = 0; i < Quests.Length; i++)
            {
                if (Quests == null || i >= Quests.Length)
                {
                    continue;
                }

                BoardQuestSlot slot = Quests[i].GetComponent<BoardQuestSlot>();
                if (slot == null)
                {
                    continue;
                }

                // Only the slot whose index string equals the key gets ChangeClock(true); every
                // other slot gets false.
                slot.ChangeClock(key.Equals(i.ToString()));
            }

            BoardQuestModel model = User.Instance.BoardQuest[key];
            // A positive DeletedAt marks a discarded quest that is waiting to regenerate.
            if (model.DeletedAt > 0)
            {
                //交換中

                //クエスト名クリア
                LabelQuestName.text = string.Empty;

                //この依頼は何か受け取るまでお待ちください
                LabelWait.text = L.Get("Order.Wait");

                // BuyObj is made active before ShowBuyCashValue runs, because that method returns
                // early while BuyObj is inactive. Further down, the double-click warning flag is
                // also reset so that the first Buy press shows the alert again.
                BuyObj.SetActive(true);
                ButtonsObj.SetActive(false);

                long now = Timer.GetTimestamp();
                // Example: with DeletedAt 1000, now 1030 and RegenTime 60, elapsed is 30 and
                // remains is 30. Once the regen time has passed, remains goes negative.
                int elapsed = (int)(now - model.DeletedAt);
                int remains = model.RegenTime - elapsed;

                ShowBuyCashValue(this.selectedId, remains);

                //表示領域クリア
                LabelRewardGameMoney.gameObject.SetActive(false);
                LabelRewardExp.gameObject.SetActive(false);
                if (LabelRewardMelvatorPoint != null) LabelRewardMelvatorPoint.gameObject.SetActive(false);
                if (LabelRewardEP != null) LabelRewardEP.gameObject.SetActive(false);

                //購入ボタンの表示
                FarmUI.Instance.IsCashUsageAlerted = false;
            }
            else
            {
                //クエストの表示

                StringBuilder sb = new StringBuilder();
                // The quest name is built from two localized halves, a front part looked up with
                // NameKey1 and an end part looked up with NameKey2.
                sb.Append(L.Get(string.Format("board_qst_name_front.{0}", model.NameKey1)));
                sb.Append(L.Get(string.Format("board_qst_name_end.{0}", model.NameKey2)));

                LabelQuestName.text = sb.ToString();
                LabelWait.text = string.Empty;

                //表示領域クリア
                LabelRewardGameMoney.gameObject.SetActive(true);
                LabelRewardExp.gameObject.SetActive(true);

                LabelRewardGameMoney.text = model.RewardGameMoney.ToString();
                LabelRewardExp.text = model.RewardExp.ToString();
                if (LabelRewardEP != null)
                {
                    // The EP label is shown only while the event is open.
                    LabelRewardEP.gameObject.SetActive( isEventOpen ) ;
                    LabelRewardEP.text = model.RewardGameMoney.ToString();
                }

                string rewardMelvatorPointKey = string.Empty;
                int rewardMelvatorPointValue = 0;
                // Only the first key of RewardMelvatorPoint is used. When the dictionary is null
                // or empty, the key stays empty and the value stays 0, so the point label is
                // hidden.
                if (null != model.RewardMelvatorPoint
                && model.RewardMelvatorPoint.Keys.Count > 0)
                {
                    rewardMelvatorPointKey = model.RewardMelvatorPoint.Keys.FirstOrDefault();
                    rewardMelvatorPointValue = model.RewardMelvatorPoint[rewardMelvatorPointKey];
                }

                if (LabelRewardMelvatorPoint != null)
                {
                    IconRewardMelvatorPoint.spriteName = rewardMelvatorPointKey;
                    LabelRewardMelvatorPoint.text = rewardMelvatorPointValue.ToString();
                    LabelRewardMelvatorPoint.gameObject.SetActive((rewardMelvatorPointValue > 0));
                }

                //報酬項目の位置補正
                if (PosExpLeft != Vector3.zero && PosExpRight != Vector3.zero)
                {
                    // When a point reward is shown, the Exp and GameMoney labels move to their
                    // Left positions to make room for it.
                    LabelRewardExp.transform.localPosition = (rewardMelvatorPointValue > 0 ? PosExpLeft : PosExpRight);
                }
                if (PosGameMoneyLeft != Vector3.zero && PosGameMoneyRight != Vector3.zero)
                {
                    LabelRewardGameMoney.transform.localPosition = (rewardMelvatorPointValue > 0 ? PosGameMoneyLeft : PosGameMoneyRight);
                }

                if (null != Farm.Farm.Instance.aimit)
                {
                    // Completing is blocked while aimit is moving; OnAimitLand calls Select again
                    // when it lands.
                    CompleteBtnEnabled = !Farm.Farm.Instance.aimit.isMoving;
                }
                else
                {
                    CompleteBtnEnabled = true;
                }

                BuyObj.SetActive(false);
                ButtonsObj.SetActive(true);

                for (int i = 0, len = Items.Length; i < len; i++)
                {
                    UISprite sprite = Items[i];
                    // A sprite is shown only when there is an order at the same index; with 2
                    // orders, sprites 0 and 1 show and the rest stay hidden.
                    sprite.gameObject.SetActive(model.Orders.Count > i);

                    if (model.Orders.Count > i)
                    {
                        BoardQuestOrderModel order = model.Orders[i];
                        int itemCount = User.Instance.GetItemCount(order.DataId);
                        BoardQuestProduct product = sprite.GetComponent<BoardQuestProduct>();
                        if (null != product.IconComplete)
                        {
                            // Example: owning 3 of a required 5 hides the complete icon and gives
                            // the label "3/5", with the owned count in a separate colour tag.
                            // Owning 5 or more puts the whole label in one colour.
                            product.IconComplete.SetActive(itemCount >= order.Count);
                        }

                        if (itemCount >= order.Count)
                        {
                            product.labelCount.text = string.Format("[59382B]{0}/{1}", itemCount, order.Count);
                        }
                        else
                        {
                            product.labelCount.text = string.Format("[FF0000]{0}[59382B]/{1}", itemCount, order.Count);
                        }

                        UIHelper.SetItemIcon(sprite, order.DataId);

                        TweenScale[] tweens = sprite.GetComponentsInChildren<TweenScale>();
                        foreach (TweenScale tween in tweens)
                        {
                            // Only tweens in group 2 are replayed; tweens in other groups on the
                            // item are left untouched.
                            if (tween.tweenGroup == 2)
                            {
                                tween.ResetToBeginning();
                                tween.PlayForward();
                            }
                        }
                    }
                }
            }
        }

        public void ShowBuyCashValue(string key, int remains)
        {
            // Calls for a key other than the selected one, or while the buy area is hidden, do
            // nothing.
            if (string.IsNullOrEmpty(selectedId)
            || selectedId != key
            || BuyObj.activeSelf == false)
            {
                return;
            }

            // A price of zero or less shows the instant-complete label in place of a cash amount.
            int buyCashValue = Util.Calculator.TimeToCashValue(remains);
            LabelCash.gameObject.SetActive((buyCashValue > 0));
            LabelInstantComplete.gameObject.SetActive((buyCashValue <= 0));
            if (buyCashValue > 0)
            {
                LabelCash.text = buyCashValue.ToString();
            }
        }

        /// <summary>
        /// 依頼情報削除のリクエストを送る
        /// </summary>
        public void Discard()
        {
            // Sends the discard request. On success it plays the fly-away animation, blanks the
            // details, refreshes the slot and selects it again, so the slot's waiting state is
            // drawn.
            if (string.IsNullOrEmpty(selectedId)
            || !User.Instance.BoardQuest.ContainsKey(selectedId))
            {
                return;
            }

            // The indicator is hidden in both the success and the failure callback.
            UIManager.Instance.ShowIndicator();

            Dictionary<string, List<string>> factoryIdList = GetFactoryIdList();

            var action = new BoardQuestDiscardAction(User.Instance.Context, selectedId, factoryIdList);
            action.GameObject = gameObject;
            var helper = new Action.ActionHelper<ResponseBase>(action, false, false);
            helper.StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();

                // gameObject is checked because the response can arrive after this panel's object
                // has been destroyed.
                if (null != gameObject && Quests != null)
                {
                    int index;
                    // Only a numeric key inside the slot range leads to the slot refresh.
                    if (int.TryParse(selectedId, out index) && Quests != null && index < Quests.Length)
                    {
                        BoardQuestSlot slot = Quests[index].GetComponent<BoardQuestSlot>();

                        if (null != slot)
                        {
                            PlayDiscardAni(slot);

                            ClearDetail();
                            BoardQuestCheck(int.Parse(selectedId), Timer.GetTimestamp());
                            slot.SelectQuest();
                        }
                    }

                    Analytics.Logger.Action.Common("board_quest_discard", string.Empty);
                }
                FarmUI.Instance.questList.EventCheckItem();
                return true;
            },
            response =>
            {
                UIManager.Instance.HideIndicator();
                return false;
            });
        }

        /// <summary>
        /// この依頼で必要となる工房のObjectId一覧を取得する
        /// </summary>
        /// <returns>DataId, ObjectIdのリスト</returns>
        private static Dictionary<string, List<string>> GetFactoryIdList()
        {
            // Groups the ObjectIds of Factory facilities by their DataId. For example, two
            // factories with DataId "A" and ObjectIds "1" and "2" give {"A": ["1", "2"]}. Null
            // facility entries are skipped.
            Dictionary<string, List<string>> factoryIdList = new Dictionary<string, List<string>>();
            foreach (var source in Farm.Farm.Instance.Terrain.Facilities)
            {
                if (null == source.Value)
                {
                    //do nothing
                }
                else if (source.Value.Data.Type == Types.FacilityType.Factory)
                {
                    List<string> value = null;
                    if (!factoryIdList.TryGetValue(source.Value.DataId, out value))
                    {
                        value = new List<string>();
                        value.Add(source.Value.ObjectId);
                        factoryIdList.Add(source.Value.DataId, value);
                    }
                    else
                    {
                        if (null == value)
                        {
                            //do nothing
                        }
                        else
                        {
                            value.Add(source.Value.ObjectId);
                        }
                    }
                }
            }

            return factoryIdList;
        }

        /// <summary>
        /// 依頼の達成報酬を受け取る
        /// </summary>
        public void Complete()
        {
            // Runs only when the selection exists and parses to a slot index inside Quests.
            if (string.IsNullOrEmpty(selectedId) || !User.Instance.BoardQuest.ContainsKey(selectedId))
            {
                return;
            }

            int index;
            if (!int.TryParse(selectedId, out index) || Quests == null || index >= Quests.Length)
            {
                return;
            }

            BoardQuestSlot slot = Quests[index].GetComponent<BoardQuestSlot>();
            if (null == slot)
            {
                return;
            }

            //足りない素材がある場合はクイックコンプリートのポップアップを表示する
            if (!slot.IsComplete)
            {
                // When the slot reports the quest as incomplete, this opens the cash popup, whose
                // callback is CashCompleteCallback, and returns without taking the normal path.
                BoardQuestCashUI ui = UIManager.Instance.Open<BoardQuestCashUI>();
                if (ui != null)
                {
                    ui.Show(User.Instance.BoardQuest[selectedId]);
                    ui.Callback = new EventDelegate(CashCompleteCallback);
                }
                return;
            }

            BoardQuestModel model = User.Instance.BoardQuest[selectedId];
            // Turns the orders into CountData so CheckWillRemain can test whether completing would
            // use up the last of an item.
            List<CountData> datas = new List<CountData>();
            foreach (BoardQuestOrderModel modelData in model.Orders)
            {
                CountData data = new CountData();
                data.DataId = modelData.DataId;
                data.Count = modelData.Count;
                datas.Add(data);
            }
            vegetableIdNoRemain = string.Empty;
            // When some item would run out, the last-use dialog is shown and completion waits for
            // OnLastUseCompleteCallback, which must run twice before CompleteAsync starts.
            if (!User.Instance.CheckWillRemain(datas, true, out vegetableIdNoRemain))
            {
                isShownLastVegetableMsg = false;
                CommonHelper.ShowLastUse(vegetableIdNoRemain, new EventDelegate(OnLastUseCompleteCallback));
                return;
            }

            CompleteCallback();
        }

        public void CompleteCallback()
        {
            Sound.SoundManager.Instance.PlaySound("se042_button_positive.ogg",
                Sound.SoundType.E_EFFECT_TYPE);
            StartCoroutine(CompleteAsync(false));
        }

        public void OnLastUseCompleteCallback()
        {
            // The first call only shows the confirmation dialog, which calls back into this
            // method; the second call plays the sound and completes.
            if (!isShownLastVegetableMsg)
            {
                isShownLastVegetableMsg = true;
                CommonHelper.ShowLastUseConfirmed(vegetableIdNoRemain, new EventDelegate(OnLastUseCompleteCallback));
                return;
            }

            Sound.SoundManager.Instance.PlaySound("se042_button_positive.ogg",
                Sound.SoundType.E_EFFECT_TYPE);
            StartCoroutine(CompleteAsync(false));
        }

        public void CashCompleteCallback()
        {
            // Same as CompleteCallback but with a different sound, and it pays cash for any
            // missing items.
            Sound.SoundManager.Instance.PlaySound("se041_button_big.ogg",
                Sound.SoundType.E_EFFECT_TYPE);
            StartCoroutine(CompleteAsync(true));
        }

        private IEnumerator CompleteAsync(bool useCash)
        {
            if (null != BtnComplete)
            {
                // Disabled at once so the same quest is not sent twice while the request runs.
                BtnComplete.isEnabled = false;
            }

            Dictionary<string, BoardQuestModel> boardQuest = User.Instance.BoardQuest;
            if (null == boardQuest
            || !boardQuest.ContainsKey(selectedId)
            || null == boardQuest[selectedId])
            {
                yield break;
            }

            List<BoardQuestOrderModel> orders = boardQuest[selectedId].Orders;
            if (null == orders)
            {
                yield break;
            }

            if (useCash)
            {
                int cashPrice = 0;

                // Cash is charged only for the shortfall of each item. Example: needing 5, owning
                // 2, with an InstantCash of 3, adds 9. Items already owned in full add nothing.
                foreach (BoardQuestOrderModel order in orders)
                {
                    int count = User.Instance.GetItemCount(order.DataId);

                    if (count >= order.Count)
                    {
                        continue;
                    }

                    int countDiff = order.Count - count;
                    ItemData itemData = ConstData.Instance.Item[order.DataId];
                    cashPrice += itemData.InstantCash * countDiff;
                }

                // When the user cannot afford the price, the cash shop opens and this panel closes
                // without sending anything.
                if (!User.Instance.CheckCurrency("10200000", cashPrice))
                {
                    CashShopUI.OpenCashShop(null, "board_quest_complete");
                    Close();
                    yield break;
                }
            }

            UIManager.Instance.ShowIndicator();

            List<Struct.DataInfo> spendMaterials = new List<Struct.DataInfo>();
            // Records how many of each item will actually be spent, capped at the amount owned.
            // Needing 5 while owning 2 records 2; this list feeds the drop effect after success.
            for (int i = 0; i < orders.Count; ++i)
            {
                
                    BoardQuestOrderModel order = orders[i];
                    int ownCount = User.Instance.GetItemCount(order.DataId);
                    int count = Mathf.Min(order.Count, ownCount);
                    spendMaterials.Add(new Struct.DataInfo() {DataId = order.DataId, Count = count});
                
            }

            var action = new BoardQuestCompleteAction(User.Instance.Context, selectedId, useCash, GetFactoryIdList());
            action.GameObject = gameObject;

            var helper = new Action.ActionHelper<ResponseBoardQuest>(action, false, !Tutorial.Tutorial.Instance.IsEnable());
            // When the response carries coworking progress, this stores it and plays the EP
            // effect, using the auxiliary reward's GameMoney or 0 when there is no auxiliary data.
            helper.ServerCallback = (ResponseBoardQuest response) =>
            {
                // 現在のクエスト進行状況を更新する
                if (response != null && response.CurrentCowork != null)
                {
                    User.Instance.CurrentCowork = response.CurrentCowork;
                    int eventCoworkSendReward = (User.Instance.BoardQuestAuxiliary != null)
                        ? User.Instance.BoardQuestAuxiliary.Reward.GameMoney : 0;
                    // EP演出を追加
                    DropItem.EarnEventCoworkEP(gameObject, eventCoworkSendReward);
                }
                return;
            };
            helper.StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();

                // The delivery animation and the material drop effect run only when aimit exists.
                if (null != Farm.Farm.Instance.aimit)
                {
                    Farm.Farm.Instance.aimit.Delivery();
                    DropItem.SpendMaterials(spendMaterials, Farm.Farm.Instance.aimit.gameObject);
                }

                FarmUI.Instance.questList.EventCheckItem();

                return true;
            },
            response =>
            {
                UIManager.Instance.HideIndicator();
                return false;
            });

            // Close runs as soon as the request is started, so the panel closes without waiting
            // for the callbacks above.
            Close();
        }

        /// <summary>
        /// 依頼の達成状況を無視して即交換する
        /// </summary>
        public void Buy()
        {
            if (string.IsNullOrEmpty(selectedId)
            || !User.Instance.BoardQuest.ContainsKey(selectedId))
            {
                return;
            }

            BoardQuestModel model = User.Instance.BoardQuest[selectedId];
            // A quest that is not waiting cannot be bought; the details are just blanked.
            if (model.DeletedAt == 0)
            {
                //削除されていない
                ClearDetail();
                return;
            }

            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - model.DeletedAt);
            int remains = model.RegenTime - elapsed;

            int buyCashValue = Util.Calculator.TimeToCashValue(remains);
            // Double-click gate: when the price is above zero and the setting is on, the first
            // press only shows the alert and sets the flag, and the next press goes on. A price of
            // zero or less skips the gate.
            if (buyCashValue > 0
            && GameSettings.IsDoubleClickToUseCash
            && !FarmUI.Instance.IsCashUsageAlerted)
            {
                //ダブルクリックを有効にする
                FloatingMessage.Create(L.Get("BuyAlert"), BuyObj);
                FarmUI.Instance.IsCashUsageAlerted = true;
                return;
            }

            // When the user cannot afford it, the shop opens and the warning flag is reset so the
            // next attempt starts with the alert again.
            if (!User.Instance.CheckCurrency("10200000", buyCashValue))
            {
                UIManager.Instance.HideIndicator();
                CashShopUI.OpenCashShop(null, "board_quest_buy");
                FarmUI.Instance.IsCashUsageAlerted = false;
                return;
            }

            StartCoroutine(BuyAsync());
        }

        private IEnumerator BuyAsync()
        {
            ClearDetail();

            BoardQuestModel boardQuest = User.Instance.BoardQuest[selectedId];
            if (boardQuest.DeletedAt == 0)
            {
                yield break;
            }

            long now = Timer.GetTimestamp();
            // Remaining time is worked out again at send time, so the action gets the value for
            // the moment of the press.
            int elapsed = (int)(now - boardQuest.DeletedAt);
            int remains = boardQuest.RegenTime - elapsed;

            var action = new BoardQuestBuyAction(User.Instance.Context, selectedId, remains);
            action.GameObject = gameObject;
            var helper = new Action.ActionHelper<ResponseBase>(action, false, false);
            helper.StartCoroutine();

            // The selected key is used directly as the slot index for the effect and the refresh
            // that follow.
            int index = int.Parse(selectedId);
            DustEffect(index);

            BoardQuestCheck(index, Timer.GetTimestamp());
            if (Quests != null && index < Quests.Length)
            {
                BoardQuestSlot slot = Quests[index].GetComponent<BoardQuestSlot>();

                if (null != slot)
                {
                    slot.SelectQuest();
                }
            }

            FarmUI.Instance.questList.EventCheckItem();
            // Resets the double-click warning after a purchase.
            FarmUI.Instance.IsCashUsageAlerted = false;
        }

        /// <summary>
        /// DUSTエフェクトの表示
        /// </summary>
        /// <param name="index">クエストスロットのインデックス</param>
        private void DustEffect(int index)
        {
            // Loads the dust prefab, parents it under the slot and destroys it after a fixed
            // delay. If loading or instantiating fails, it returns silently.
            GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UIEffect/Dust.prefab");
            if (null == prefab)
            {
                return;
            }

            GameObject dustObject = GameObject.Instantiate(prefab) as GameObject;
            if (null == dustObject)
            {
                return;
            }

            dustObject.transform.parent = Quests[index];
            dustObject.transform.localPosition = new Vector3(0, -69, 0);

            GameObject.Destroy(dustObject, 2.3f);
        }

        private void PlayDiscardAni(BoardQuestSlot slot)
        {
            // Clones Ani as a sibling of the slot and tweens it from the slot's position to a
            // point offset from it; the clone is destroyed after one second.
            GameObject obj = NGUITools.AddChild(slot.transform.parent.gameObject, Ani);
            TweenPosition tween = obj.GetComponent<TweenPosition>();
            Vector3 vec = slot.transform.localPosition;

            obj.SetActive(true);
            obj.transform.position = vec;
            tween.from = vec;
            tween.to = new Vector3(vec.x + 50, vec.y - 70, vec.z);
            GameObject.Destroy(obj, 1.0f);
        }

        private void OnAimitLand()
        {
            // Redraws the current selection, which re-enables the complete button now that aimit
            // is no longer moving.
            Select(this.selectedId);
        }


        public void OnShowEvent()
        {
            // Does nothing unless the tutorial allows this panel to act; otherwise the panel
            // closes before the event board is opened.
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
                return;
            this.Close();
            Farm.Farm.Instance.EventBoard.OnClick() ;
        }
    }
}
