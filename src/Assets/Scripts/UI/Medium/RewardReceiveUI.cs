/*
 * Lists a set of rewards in slots and grants them one by one when the panel closes. Either public
 * Show fills the reward list, then the private Show sets the localized title and text and fills
 * the slot at each reward's index in Bg, ItemIcon and LabelCount, so those lists need at least as
 * many entries as there are rewards. SetCallback, SetShowEvent and SetEarnedLevel shape the
 * closing. Closing runs a coroutine that fires the earn events 0.1 seconds apart, closes any
 * pollen effect, runs the callback and closes the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Types;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Struct;
using Melvator.Data;
using Melvator.GameEvent;

namespace Melvator.UI.Medium
{
	public class RewardReceiveUI : UIBase
	{
		public UILabel LabelTitle;
		public UILabel LabelText;

		public UIGrid Grid;
		public List<UISprite> Bg;
		public List<UISprite> ItemIcon;
		public List<UILabel> LabelCount;

		public UILabel LabelBtn;
		
		List<DataInfo> rewards;
		EventDelegate callback;
		bool isClosed;
		bool isShowEvent = true;
		int earnedLevel;
		
		
		PollenEffect pollenEffect;
		
		/// <summary>
		/// All slots start hidden, and only the ones Show fills are switched on.
		/// </summary>
		public void Awake()
		{
			this.earnedLevel = 0;
			this.rewards = new List<DataInfo>();
			
			for (int i = 0; i < Bg.Count; i++)
			{
				this.Bg[i].gameObject.SetActive(false);
			}
		}
		
		public void SetCallback(EventDelegate callback)
		{
			this.callback = callback;
		}

		public void SetShowEvent(bool flag)
		{
			isShowEvent = flag;
		}

		public void SetEarnedLevel(int earnedLevel)
		{
			this.earnedLevel = earnedLevel;
		}
		
		/// <summary>
		/// Builds the list from an achievement level: game money, experience, cash and a
		/// decoration, each added only when it is non-zero or non-empty, in that order. The entries
		/// are appended to the list that already exists.
		/// </summary>
		public void Show(AchievementLevelData data)
		{
			if (data.GameMoney > 0)
				rewards.Add(new DataInfo() { ObjectType = ObjectType.Currency, DataId = "10100000", Count = data.GameMoney } );

			if (data.Exp > 0)
				rewards.Add(new DataInfo() { ObjectType = ObjectType.Exp, DataId = "clover", Count = data.Exp } );
			
			if (data.Cash > 0)
				rewards.Add(new DataInfo() { ObjectType = ObjectType.Cash, DataId = "10200000", Count = data.Cash } );
			
			if (!string.IsNullOrEmpty(data.Deco))
				rewards.Add(new DataInfo() { ObjectType = ObjectType.Facility, DataId = data.Deco, Count = 1 } );
			
			Show("Reward.Title.Reward", "RewardReceive");
		}
		
		public void Show(List<DataInfo> rewards, string titleKey, string textKey)
		{
			// The caller's list reference replaces the one Awake created, so later changes to it
			// show up in the close coroutine.
			this.rewards = rewards;
			
			Show(titleKey, textKey);
		}
		
		void Show(string title, string text)
		{
			this.LabelTitle.text = L.Get(title);
			this.LabelText.text = L.Get(text);

			for (int i = 0; i < rewards.Count; i++)
			{
				this.Bg[i].gameObject.SetActive(true);
				SetReward(rewards[i], this.ItemIcon[i], this.LabelCount[i]);
			}
			
			this.Grid.Reposition();
		}
		
		void SetReward(DataInfo data, UISprite sprite, UILabel label)
		{
			switch (data.ObjectType)
			{
				case ObjectType.Facility:
					UIHelper.SetDecoIcon(sprite, data.DataId, 0.8333333f, false, false);
					// Decoration rewards raise their earn event as soon as they are displayed, not
					// on close, because the close coroutine has no Facility case.
					GameEvent.GameEvent.OnDecoEarn(gameObject, new CommonEventArgs(data.DataId));
					break;
					
				case ObjectType.Item:
					UIHelper.SetItemIcon(sprite, data.DataId);
					break;
					
				case ObjectType.Cash:
					UIHelper.SetItemIcon(sprite, "10200000");
					break;
					
				case ObjectType.Currency:
					UIHelper.SetItemIcon(sprite, data.DataId);
					break;
					
				case ObjectType.Exp:
					UIHelper.SetItemIcon(sprite, "clover");
					break;
					
				case ObjectType.Various:
					UIHelper.SetItemIcon(sprite, data.DataId);
					break;
			}
			
			// The count is hidden only for a single decoration (Count 1 or less). A decoration
			// with Count 2 shows "2".
			bool isHide = (data.ObjectType == ObjectType.Facility && 1 >= data.Count);
			label.gameObject.SetActive(!isHide);
			
			if (!isHide)
			{
				label.text = data.Count.ToString();
			}
		}
		
		public void ShowPollenEffect()
		{
			this.pollenEffect = PollenEffect.Create(gameObject);
		}
		
		public override void OnBackBtn()
		{
			OnClose();
		}
		
		public void OnClose()
		{
			if(this.isClosed == true )
				return;
			
			isClosed = true;
			StartCoroutine(OnCloseCoroutine());
		}
		
		IEnumerator OnCloseCoroutine()
		{
			// With isShowEvent false, the rewards are displayed but no earn events fire here.
			if (isShowEvent)
			{
				for (int i = 0; i < rewards.Count; i++)
				{
					DataInfo data = rewards[i];
					
					switch (data.ObjectType)
					{
					case ObjectType.Item:
						// An Item whose id is "clover" is granted as experience, which matches the
						// id that Show uses for Exp rewards.
						if (data.DataId.Equals("clover"))
							{
								User.Instance.EventEarnExp(gameObject, data.Count, earnedLevel);
							}
						else
							{
								User.Instance.EventEarnItem(gameObject, data.DataId, data.Count);
							}
						break;
						case ObjectType.Cash:
							User.Instance.EventEarnCurrency(gameObject, "10200000", data.Count);
							break;
							
						case ObjectType.Currency:
							User.Instance.EventEarnCurrency(gameObject, data.DataId, data.Count);
							break;
							
						case ObjectType.Exp:
							User.Instance.EventEarnExp(gameObject, data.Count, earnedLevel);
							break;
					}
					
					yield return new WaitForSeconds(0.1f);
				}
			}
		yield return null;//1 프레임 지연시키지 않으면 튜토리얼에서 문제생김(Resources 화면에서 키값으로 된 문자열이 노출되다가 Action을 던지는 책갈피가 늦게생성됨)
			if (this.pollenEffect != null)
				this.pollenEffect.Close();
			
			if (callback != null)
				callback.Execute();
			
			UIManager.Instance.Close(this);
		}
	}
}
