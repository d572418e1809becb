/*
 * Submits the player's chosen name during the tutorial, together with a snapshot of the tutorial
 * facilities on the farm. Start prefills the current name as default text and sets the length
 * limit. OnChange cleans the input and updates the counter. Ok gathers facility positions and
 * production times and sends them with the name. ResponseOk handles both success and failure: it
 * stores the name, shows a duplicate-name error inline, or offers a restart when the user does not
 * exist.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Farm;
using Melvator.Data;
using Melvator.Response;
using Melvator.Types;
using Melvator.Action;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.GameAction.User;
using Melvator.UI.small;

namespace Melvator.UI.Medium
{
	public class TutorialInputNameUI : UIBase
	{
		public UIInput input;
		public UILabel labelLength;
		public UILabel labelError;
		
		string newname;
		
		public void Ok()
		{
			input.value = input.value.Trim();
			// A trimmed entry that is empty falls back to the default text, which Start sets to
			// the current name, so submitting without typing keeps that name.
			newname = string.IsNullOrEmpty(input.value) ? input.defaultText : input.value;
			
			if(string.IsNullOrEmpty(newname))
			{
				labelError.gameObject.SetActive(true);
				input.value = string.Empty;
				return;
			}

			Facility feedMill = null;
			Facility oven = null;
			var field = new List<Facility>();
			var chickenObjectIds = new List<string>();
			
			// Facilities are sorted by data id. If there are several feed mills or ovens, the last
			// one enumerated is the one used.
			foreach (var pair in Farm.Farm.Instance.Terrain.Facilities)
			{
				if (pair.Value.DataId == Define.FeedFactoryId)
					feedMill = pair.Value;
				else if (pair.Value.DataId == Define.ChickenId)
					chickenObjectIds.Add(pair.Key);
				else if (pair.Value.DataId == Define.OvenId)
					oven = pair.Value;
				else if (pair.Value.DataId == Define.FieldId)
					field.Add(pair.Value);
			}
			
			// Fields are ordered newest first. The three newest supply the row, column and id, and
			// the newest supplies the corn production time, so at least three fields must exist.
			field = field.OrderByDescending(x => x.Model.CreateAt).ToList();
			
			var fieldRow = new List<int>{ field[0].Row, field[1].Row, field[2].Row};
			var fieldCol = new List<int>{ field[0].Col, field[1].Col, field[2].Col };

			var fieldObjectId = new List<string>{ field[0].ObjectId, field[1].ObjectId, field[2].ObjectId };

			UserNameSubmitAction.TutorialSyncInfo info = new UserNameSubmitAction.TutorialSyncInfo
			{
				feedMillObjectId = feedMill.ObjectId,
				feedMillRow = feedMill.Model.Row,
				feedMillCol = feedMill.Model.Col,
				
				chickenFeedProducingAt = feedMill.Model.ProducingFactoryAt[0],
				chickenObjectIds = chickenObjectIds,
				
				fieldsObjectId = fieldObjectId,
				fieldsRow = fieldRow,
				fieldsCol = fieldCol,
				cornProducingAt = field[0].Model.ProducingAt,
				
				ovenObjectId = oven.ObjectId,
				ovenRow = oven.Row,
				ovenCol = oven.Col,
				breadProducingAt = oven.Model.ProducingFactoryAt[0]
			};
			
			UIManager.Instance.ShowIndicator();
			
			var action = new UserNameSubmitAction(User.Instance.Context, newname, info);
			action.GameObject = gameObject;
			
			ActionHelper<ResponseBase> actionHelper = new ActionHelper<ResponseBase>(action, false, false);
			actionHelper.StartCoroutine(ResponseOk, ResponseOk, false);
		}
		
		public override void OnBackBtn()
		{
		}
		
		public bool ResponseOk(ResponseBase response)
		{
			UIManager.Instance.HideIndicator();
			
			if (response.IsError())
			{
				if (response.Result == ResultType.DuplicateName)
				{
					labelError.gameObject.SetActive(true);
					labelError.text = L.Get("ResultType.DuplicateName.Text");
					return true;
				}
				else if (response.Result == ResultType.NotExistsUser)
				{
					string titleKey = string.Format("ResultType.{0}", response.Result.ToString());
					string title = L.Get(titleKey);
					// The body ends with the negated numeric result code, so a result value of -3
					// would show "(Error : 3)".
					string text = string.Format("{0}\n(Error : {1})", L.Get(string.Format("{0}.Text", titleKey)), (-(int)response.Result));
					
					// Pending actions are cleared before the dialog opens. Restart then unloads
					// assets and logs out.
					Action.ActionHelper.Clear();
					CommonUI.Show(title, text, null, new EventDelegate(this.Restart)).SetText(string.Empty, L.Get("Btn.Restart"));
					return true;
				}
				
				// Any other error returns false and leaves the panel open with the indicator
				// hidden.
				return false;
			}
			
			User.Instance.Info.Name = (ObscuredString)newname;
			Screen.FarmUI.Instance.userState.RefreshName();
			
			UIManager.Instance.Close(this);
			
			return true;
		}
		
		void Restart()
		{
			Farm.Farm.Instance.IsFirstFarmLoaded = false;
			AssetLoader.Instance.UnloadAllSync(true);
			User.Instance.Logout();
		}
		
		public void OnChange()
		{
			input.value = input.value.Replace("\n", string.Empty);
			input.value = StringHelper.RemoveEmoji(input.value);
			labelLength.text = string.Format("{0}/{1}", input.value.Length, input.characterLimit);
			labelError.gameObject.SetActive(false);
		}
		
		void Start()
		{
			input.defaultText = User.Instance.Info.Name;
			labelError.gameObject.SetActive(false);
			
			SettingData data;
			var characterLimit = 10;
			// The limit defaults to 10 unless the PlayerNameMax setting exists. A non-numeric
			// value there makes int.Parse throw.
			if (ConstData.Instance.Setting.TryGetValue("PlayerNameMax", out data))
				characterLimit = int.Parse(data.Value);
			
			input.characterLimit = characterLimit;
			// The counter reads "4/10" for a four-character default name.
			labelLength.text = string.Format("{0}/{1}", input.defaultText.Length, characterLimit);
		}
	}
}
