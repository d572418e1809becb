/*
 * Shows one leaderboard entry in an event ranking list. SetSlot stores the entry's user info,
 * shows a crown icon for the top ranks or a plain rank label for the rest, and loads the profile,
 * name, comment and score. The player's own entry gets a background effect and outlined text
 * colours. Tapping opens a player preview from the stored user info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Melvator.UI.small;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Util;

namespace Melvator.UI.Slot
{
	public class AdvRankSlot : ScrollListItem
	{
		public GameObject BgEffect;
		public List<UISprite> IconRanks;
		public List<UILabel> LabelRanks;
		public UILabel LabelRankNormal;
		public GameObject ProfileObject;
		public UILabel LabelName;
		public UILabel LabelComment;
		public UILabel LabelScore;
		public UILabel LabelPoint;
		
		UserPartInfo userPartInfo;
		
		public void SetSlot(AdvRankInfo info)
		{
			userPartInfo = info.UserInfo;
			
			// 王冠ランクの場合, 王冠アイコン以外を消す
			for (int i=0; i<IconRanks.Count; i++) {
				// IconRanks is matched to rank by position: element 0 is rank 1. Only the icon at
				// the rank's position is shown and labelled, so rank 2 shows only IconRanks[1].
				IconRanks[i].gameObject.SetActive(i+1 == info.Rank);
				if (i+1 == info.Rank) {
					LabelRanks[i].text = L.Format("Event.Rank", info.Rank);
				}
			}
			// Ranks above 3 use the plain label. A rank of 0 or below shows neither an icon nor
			// the plain label.
			LabelRankNormal.gameObject.SetActive(info.Rank > 3);
			if (info.Rank > 3) {
				LabelRankNormal.text = L.Format("Event.Rank", info.Rank);
			}
			
			Profile.SetProfile(
				this, ProfileObject, userPartInfo.ProfileUrl,
				userPartInfo.UserId, userPartInfo.IsProvideUserInfo);
			
			LabelName.text = userPartInfo.Name;
			LabelComment.text = userPartInfo.Comment;
			LabelScore.text = StringHelper.Numbering(info.Score).Trim();
			
			// 自分のスロットは, 縁取りを変え, 背景にエフェクトが入る
			if (User.Instance.UserId.Equals(userPartInfo.UserId)) {
				BgEffect.SetActive(true);
				SetLabelEffect(LabelScore);
				SetLabelEffect(LabelPoint);
				
			} else {
				BgEffect.SetActive(false);
				SetLabelNormal(LabelScore);
				SetLabelNormal(LabelPoint);
			}
		}
		
		/// <summary>
		/// 自分のあるスロットの文字色を変える
		/// </summary>
		/// <param name="label">変更対象のlabel</param>
		void SetLabelEffect(UILabel label)
		{
			label.effectStyle = UILabel.Effect.Outline;
			label.effectColor = Color.white;	
			// RGB components are 49/255, 186/255 and 88/255, with a white outline.
			label.color = new Color(49f/255, 186f/255, 1f/255 * 88f);
		}
		
		/// <summary>
		/// 普通スロットの文字色に変える
		/// </summary>
		/// <param name="label">変更対象のlabel</param>
		void SetLabelNormal(UILabel label)
		{
			label.effectStyle = UILabel.Effect.None;
			// Removes the outline and sets RGB 131/255, 64/255, 79/255.
			label.color = new Color(1f/255 * 131, 1f/255 * 64, 1f/255 * 79);
		}
		
		/// <summary>
		/// プレイヤープレビューを表示します。
		/// </summary>
		public void OnShowPlayerInfo()
		{
			// Entries without a user id open no preview.
			if (string.IsNullOrEmpty(userPartInfo.UserId)) {
				return;
			}
			
			PlayerInfoUI.Show(userPartInfo);
		}
	}
}
