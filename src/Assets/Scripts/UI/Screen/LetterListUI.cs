/*
 * Steps through a pile of LetterUI cards one click at a time, and opens a helper list.
 * OnClickLetter fades the top card through LetterUI.Click. Its callback hides that card, advances
 * curLetterIdx and restacks the cards below. isLetterClicked blocks further clicks until a restack
 * tween reports back through CallbackFlag. OnClose also hides the mail object of the UIPost passed
 * in through SetUIPost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvator;
using Melvator.Action;
using Melvator.Event;
using Melvator.Farm;
using Melvator.GameAction.Friend;
using Melvator.Response;
using Melvator.Struct;
using Melvator.UI.Medium;
using Melvator.Validate;

namespace Melvator.UI.Screen
{
	public class LetterListUI : UIBase
	{
		public GameObject LetterPrefab;
		public UILabel LabelGiftCoin;

		private int							curLetterIdx = 0;
		private List<UserPartInfo>			helpers;
		private List<GameObject>			letterObjects = new List<GameObject>();
		/// <summary>
		/// Starts true, so clicks are ignored until Start has run.
		/// </summary>
		private bool						isLetterClicked = true;

		private UIPost						uiPost;

		public override void OnBackBtn()
		{
			OnClose();
		}

		public void OnClose()
		{
			if (uiPost != null)
			{
				uiPost.Mail.SetActive(false);
			}

			UIManager.Instance.Close(this);
		}

		void Start()
		{
			ShowLetters();
			isLetterClicked = false;
		}

		public void SetUIPost(UIPost uiPost)
		{
			this.uiPost = uiPost;
		}

		void ShowLetters()
		{
			LabelGiftCoin.text = "0";
			LetterPrefab.SetActive(false);
		}

		public void OnClickLetter()
		{
			// The last card is never clicked away: with 3 cards, clicks only work at indices 0 and
			// 1.
			if ((curLetterIdx + 1) >= letterObjects.Count)
			{
				return;
			}

			if (isLetterClicked == true)
			{
				return;
			}
			isLetterClicked = true;
			// EventDelegate finds the method by this name, so renaming OnClickLetterCallback
			// silently breaks the fade callback.
			EventDelegate callback = new EventDelegate(this, "OnClickLetterCallback");
			LetterUI curLetter = letterObjects[curLetterIdx].GetComponent<LetterUI>();
			curLetter.Click(callback);
		}

		public void OnClickLetterCallback()
		{
			letterObjects[curLetterIdx].SetActive(false);
			curLetterIdx++;
			LetterUI nextLetter = letterObjects[curLetterIdx].GetComponent<LetterUI>();
			nextLetter.Opened.gameObject.SetActive(true);
			nextLetter.Closed.SetActive(false);
			// Each remaining card moves up one place: DropIndex lowers its Index and SetTweener
			// retargets it. Every restack tween calls CallbackFlag, so the first one to finish
			// re-enables clicks.
			for (int i = curLetterIdx; i < letterObjects.Count; i++)
			{
				LetterUI letter = letterObjects[i].GetComponent<LetterUI>();
				letter.DropIndex();
				letter.SetTweener(new EventDelegate(this, "CallbackFlag"));
			}
		}

		public void CallbackFlag()
		{
			isLetterClicked = false;
		}

		public void OnClickHelper()
		{
			StartCoroutine(OnClickHelperAsync());
		}

		private IEnumerator OnClickHelperAsync()
		{
			// Helper info is built only on the first click; later clicks reuse the cached list.
			if (helpers == null)
			{
				List<string> helperUids = new List<string>();

				helpers = new List<UserPartInfo>();
				if (helperUids.Count > 0)
				{
					ActionHelper<ResponseUserPartInfoList> loader = new ActionHelper<ResponseUserPartInfoList>(new FriendInfoListAction(User.Instance.Context, helperUids) { GameObject = gameObject }, false, false);
					yield return loader.StartCoroutine(
					(response) =>
					{
						helpers = response.InfoList;
						return true;
					}
					);
				}
			}

			HelperListUI ui = UIManager.Instance.Open<HelperListUI>();
			if (ui != null)
			{
				ui.Init(helpers);
			}
			yield break;
		}

		public void OnConfirm()
		{

		}
	}
}
