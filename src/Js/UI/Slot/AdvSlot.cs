/*
 * Draws one order slot of an adventure quest and forwards taps to AdvMainUI. SetInfo stores the
 * owning UI, index and containable flag, then takes the order at that index. It works out whether
 * a help request was made and whether a helper's profile should show, plays or sets the completion
 * cover, and shows the item icon, help mark and profile. CheckItemCount shows the OK check from
 * the current item stock, and OnClickItem passes the index and help state back to the UI.
 */
using System;
using UnityEngine;
using Melvator;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI.Large;
using Melvator.Util;

namespace Melvator.UI.Slot
{
	public class AdvSlot : MonoBehaviour
	{
		public UISprite Icon;
		public GameObject Help;
		public GameObject ProfileObject;
		public GameObject Cover;
		public GameObject Check;
		
		int index;
		bool isContainable;  // 判定依頼があるか.
		bool isHelped;  // ヘルプ依頼を出したかどうか.
		bool isHelpCompleted;
		
		AdvMainUI ui;
		AdvQuestPartInfo info;
		
		public void SetInfo(AdvMainUI ui, bool isContainable, AdvInfo quest, int index)
		{
			// Same as the full overload with isCompletedNow false, so a completed cover is set
			// opaque at once without tweens.
			this.SetInfo(ui, isContainable, quest, index, false);
		}
		
		public void SetInfo(AdvMainUI ui, bool isContainable, AdvInfo quest, int index, bool isCompletedNow)
		{
			this.ui = ui;
			this.index = index;
			this.isContainable = isContainable;
			
			// 依頼がない
			if (!isContainable) {
				// A slot with no order hides its icon, help mark, profile and check, and shows its
				// cover fully opaque.
				this.Icon.gameObject.SetActive(false);
				this.Help.SetActive(false);
				this.ProfileObject.SetActive(false);
				this.Check.SetActive(false);
				UISprite sprite = this.Cover.GetComponent<UISprite>();
				sprite.alpha = 1.0f;
				return;
			}
			
			info = quest.Orders[index];
			
			// ヘルプが終了しているかどうか.
			UserHelpRequestInfo helpObject = quest.GetHelpedSlot(index);
			isHelped = helpObject != null;
			isHelpCompleted = CheckIfHelpCompleted(isHelped, info, helpObject);
			
			// オーダーが完了していて、指定されているとき.
			if (this.Cover != null && info.IsCompleted) {
				UISprite sprite = this.Cover.GetComponent<UISprite>();
				// Only a slot completed during this refresh replays the cover's tweens from the
				// start. Otherwise the cover is just set opaque.
				if (isCompletedNow) {
					TweenAlpha tweenAlpha = this.Cover.GetComponent<TweenAlpha>();
					if (tweenAlpha != null) {
						tweenAlpha.ResetToBeginning();
						tweenAlpha.PlayForward();
					}
					
					TweenPosition tweenPosition = this.Cover.GetComponent<TweenPosition>();
					if (tweenPosition != null) {
						tweenPosition.ResetToBeginning();
						tweenPosition.PlayForward();
					}
					
					TweenRotation tweenRotatation = this.Cover.GetComponent<TweenRotation>();
					if (tweenRotatation != null) {
						tweenRotatation.ResetToBeginning();
						tweenRotatation.PlayForward();
					}
				} else {
					sprite.alpha = 1.0f;	
				}
			}
			
			// アイテムが完了し手いるかどうか.
			this.Icon.gameObject.SetActive(!info.IsCompleted);
			if (!info.IsCompleted) {
				UIHelper.SetItemIcon(this.Icon, info.DataId, 0.73f);
			}
			// ヘルプが完了していなければ、ヘルプマークをだす。
			this.Help.SetActive(isHelped && !info.IsCompleted);
			
			// プロフィールを設定.
			this.ProfileObject.SetActive(isHelpCompleted);
			// Prefers the helper id on the help request. It falls back to the order's
			// HelpedUserInfo only when that id is empty.
			if (isHelped && info.IsCompleted) {
				if (!string.IsNullOrEmpty(helpObject.UserId)) {
					Profile.SetProfile(
						this, this.ProfileObject, helpObject.UserProfileUrl,
						helpObject.UserId, helpObject.IsProvideUserInfo);
				} else if (info.HelpedUserInfo != null) {
					Profile.SetProfile(
						this, this.ProfileObject, info.HelpedUserInfo.ProfileUrl,
						info.HelpedUserInfo.UserId, info.HelpedUserInfo.IsProvideUserInfo);
				}
			}
		}
		
		bool CheckIfHelpCompleted(bool isHelped, AdvQuestPartInfo info, UserHelpRequestInfo helpObject)
		{
			// Gives true only for a helped, completed order with a known helper. On the player's
			// own farm (not visiting), a helper that is the player themself gives false, so no
			// self-profile is shown.
			if (!isHelped || !info.IsCompleted) {
				return false;
			}
			
			if (string.IsNullOrEmpty(helpObject.UserId) && info.HelpedUserInfo == null) {
				return false;
			}
			
			// 自分が表示されている場合. ヘルプが自分のみ表示になる。
			if (!User.Instance.IsVisiting) {
				if (!string.IsNullOrEmpty(helpObject.UserId) && 
					helpObject.UserId.Equals(User.Instance.UserId)) {
					return false;
				}
				
				if (info.HelpedUserInfo != null &&
					!string.IsNullOrEmpty(info.HelpedUserInfo.UserId) && 
					info.HelpedUserInfo.UserId.Equals(User.Instance.UserId)) {
					return false;
				}
			}
			return true;
		}
		
		public void CheckItemCount()
		{
			// 判定依頼があり, 対象が完了しておらず, 個数が足りている場合は, OKボタンをだす
			bool isChecked = info != null && isContainable && !info.IsCompleted &&
					!(User.Instance.GetItemCount(info.DataId) < info.Count);
			if (User.Instance.IsVisiting) {
				// While visiting, the check also needs a help request on this slot.
				isChecked &= isHelped;
			}
			this.Check.SetActive(isChecked);
		}
		
		public void OnClickItem()
		{
			// Slots with no order ignore taps.
			if (isContainable) {
				ui.OnSelect(index, isHelpCompleted);
			}
		}
		
		public void SetHelp()
		{
			this.Help.SetActive(true);
		}
		
		public void OnClickProfile()
		{
		}
	}
}
