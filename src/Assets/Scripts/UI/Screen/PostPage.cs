/*
 * Pages through the current user's gift-coin letters and accepts the one shown. Init takes a
 * sender lookup and User.Instance.GiftCoinList. SetPage draws the letter at curIndex or falls back
 * to the empty state, and the arrow handlers move curIndex with wrap-around. ReceiveCoroutine
 * sends an accept request for the shown sender. It then updates the parent's coin display,
 * re-reads the list and redraws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Friend;
using Melvator.GameAction.GiftBox;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Util;
using Melvator.Sound;

namespace Melvator.UI.Screen
{
	public class PostPage : MonoBehaviour
	{
		public PostUI ParentUI;
		public GameObject EmptySlot;
		public GameObject LetterSlot;
		public GameObject BackSlot;
		public GameObject ArrowSlot;
		public UIButton BtnReceive;

		public UILabel LabelGiftCoin;
		public UILabel LabelLetterAmount;
		public UILabel LabelSenderName;
		public UILabel LabelLevel;
		public UILabel LabelCoinAmount;
		public UILabel LabelLetterText;

		public UISprite SpriteProfile;

		private List<GiftCoinInfo> giftCoinList;
		private int curIndex;
		private Dictionary<string, UserPartInfo> userDictionary;

		public void Init(Dictionary<string, UserPartInfo> userDic)
		{
			// With no letters or no lookup, giftCoinList stays unset, so ReceiveCoroutine exits at
			// once.
			if (User.Instance.GiftCoinList == null || userDic == null || User.Instance.GiftCoinList.Count <= 0)
			{
				SetEmpty();
				return;
			}

			userDictionary = userDic;
			giftCoinList = User.Instance.GiftCoinList;
			SetPage();
		}

		private void SetPage()
		{
			if (giftCoinList.Count <= 0 || curIndex < 0)
			{
				SetEmpty();
				return;
			}

			// An index past the end, for example after the list has shrunk, wraps to the first
			// letter.
			if (giftCoinList.Count <= curIndex)
			{
				curIndex = 0;
			}

			GiftCoinInfo giftCoin = giftCoinList[curIndex];

			UserPartInfo user = null;

			// A letter whose sender is missing from the lookup shows the empty state instead of
			// partial data.
			if (!userDictionary.TryGetValue(giftCoin.UserId, out user))
			{
				SetEmpty();
				return;
			}

			EmptySlot.SetActive(false);
			LetterSlot.SetActive(true);
			BtnReceive.isEnabled = true;

			// Restores full opacity after SetEmpty has dimmed the button.
			UISprite enabled = BtnReceive.GetComponent<UISprite>();
			if (enabled != null)
			{
				Color col = enabled.color;
				col.a = 1.0f;
				enabled.color = col;
			}

			// The paging arrows only appear when there are two or more letters.
			BackSlot.SetActive(giftCoinList.Count > 1);
			ArrowSlot.SetActive(giftCoinList.Count > 1);
			LabelLevel.text = user.Level.ToString();
			LabelSenderName.text = L.Format("Label.GiftCoinLetter.Name", user.Name);
			LabelLetterText.text = L.Get(string.Format("Label.GiftCoinLetter.Message.{0}", giftCoin.LetterIdx));
			LabelLetterAmount.text = L.Format("Label.GiftCoinLetter.LetterAmount", giftCoinList.Count);
			LabelCoinAmount.text = giftCoin.CoinAmount.ToString();

			Profile.SetProfile(this, SpriteProfile.gameObject, user.ProfileUrl);
		}

		private void SetEmpty()
		{
			EmptySlot.SetActive(true);
			LetterSlot.SetActive(false);

			// The dimmed colour goes into disabledColor, so it takes effect once isEnabled is
			// false.
			UISprite disabled = BtnReceive.GetComponent<UISprite>();
			if (disabled != null)
			{
				Color col = disabled.color;
				col.a = 0.3f;
				BtnReceive.disabledColor = col;
			}
			BtnReceive.isEnabled = false;
		}

		public void OnClickPrev()
		{
			// SetPage handles the wrap: with 3 letters, index 2 becomes 3 and then 0.
			curIndex++;
			SetPage();
		}

		public void OnClickNext()
		{
			// Index 0 wraps to the last letter, which is 2 with 3 letters.
			curIndex--;
			if (curIndex < 0)
			{
				curIndex = giftCoinList.Count - 1;
			}
			SetPage();
		}

		public void OnClickReceive()
		{
			StartCoroutine(ReceiveCoroutine());
		}

		private IEnumerator ReceiveCoroutine()
		{
			if (giftCoinList == null)
			{
				yield break;
			}

			if (giftCoinList.Count <= 0 || curIndex < 0 || giftCoinList.Count <= curIndex)
			{
				yield break;
			}

			UIManager.Instance.ShowIndicator();
			ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new GiftCoinLetterAcceptAction (User.Instance.Context, giftCoinList[curIndex].UserId) { GameObject = gameObject }, false, false);

			// After the request the list is read again from User.Instance, and SetPage wraps or
			// shows the empty state if the list has shrunk.
			yield return helper.StartCoroutine(
				(response) =>
				{
					ParentUI.UpdateGiftCoin();
					giftCoinList = User.Instance.GiftCoinList;
					SetPage();
					return true;
				}
			);
			// The indicator is hidden only after the request coroutine has finished.
			UIManager.Instance.HideIndicator();
		}
	}
}
