/*
 * Redeems a typed coupon code. Input is cut down to letters and digits while typing, and
 * submission sends one CouponRedeemAction at a time. A successful reply merges its gift entries
 * into the user's gift box, then confirms and closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Coupon;
using Melvator.GameAction.Social;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using Melvator.Runtime;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
namespace Melvator
{
	namespace UI
	{
		namespace Large
		{
			public class OptionCouponUI : UIBase
			{
				public UIInput InputChat = null;
				public UILabel LabelError = null;
				/// <summary>
				/// Blocks a second submission until the current request coroutine has finished.
				/// </summary>
				private bool isSubmitting = false;
				public void OnClose()
				{
					UIManager.Instance.Close(this);
				}
				public void OnChangeText()
				{
					// Newlines are removed first, then anything that is not alphanumeric, and any
					// earlier error message is hidden because the text changed.
					InputChat.value = InputChat.value.Replace("\n", string.Empty);
					InputChat.value = StringHelper.RemoveNonAlphaNumeric(InputChat.value);
					LabelError.gameObject.SetActive(false);
				}
				public void OnSubmit()
				{
					if( true == string.IsNullOrEmpty(InputChat.value) ) return;
					if (isSubmitting)
						return;
					isSubmitting = true;
					StartCoroutine(OnSubmitCoroutine());
				}
				private IEnumerator OnSubmitCoroutine()
				{
					UIManager.Instance.ShowIndicator();
					User user = User.Instance;
					ActionHelper<ResponseGiftBoxList> helper = new ActionHelper<ResponseGiftBoxList>(new CouponRedeemAction(user.Context, InputChat.value)
					{
						GameObject = gameObject
					});
					yield return helper.StartCoroutine(delegate (ResponseGiftBoxList response)
					{
						if (null != response.UpdateGiftBox)
						{
							if (null == user.GiftBoxList)
								user.GiftBoxList = new Dictionary<long, GiftInfo>();
							// Entries are merged by key: a gift already held is overwritten and
							// new ones are added, and a missing list is created first.
							foreach (KeyValuePair<long, GiftInfo> update in response.UpdateGiftBox)
							{
								user.GiftBoxList[update.Key] = update.Value;
							}
						}
						AlertUI dlg = UIManager.Instance.Open<AlertUI>();
						if (null != dlg)
						{
							dlg.Show(L.Get("Coupon.Input.Success"));
						}
						OnClose();
						return true;
					}, delegate (ResponseGiftBoxList response)
					{
						LabelError.gameObject.SetActive(true);
						// The error text key is built from the result name, so CouponInvalid looks
						// up "ResultType.CouponInvalid".
						LabelError.text = L.Get(string.Format("ResultType.{0}", response.Result));
						// The five coupon-specific results return true after showing the message
						// inline; any other result returns false.
						if (response.Result == ResultType.CouponInvalid || response.Result == ResultType.CouponDisabled || response.Result == ResultType.CouponAlreadyUsedByOther || response.Result == ResultType.CouponAlreadyUsedByYou || response.Result == ResultType.CouponDisabledPeriod)
						{
							return true;
						}
						return false;
					});
					UIManager.Instance.HideIndicator();
					// Indicator and flag are reset after the request on success or failure, so the
					// player can retry.
					isSubmitting = false;
				}
			}
		}
	}
}
