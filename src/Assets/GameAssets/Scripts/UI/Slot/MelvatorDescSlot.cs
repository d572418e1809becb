/*
 * Fills a description card for one facility from constant data: name, description, icon, level-1
 * energy, skill text and skill icon, plus a green-point label shown only from a settings-defined
 * player level (default 7). OnShowSkill opens the skill info screen for the id stored by the last
 * successful SetSlot.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.UI.Medium;

namespace Melvator.UI.Slot
{
	public class MelvatorDescSlot : MonoBehaviour
	{
		public UILabel LabelName;
		public UISprite Icon;
		public UILabel LabelDesc;
		public UILabel LabelEnergy;
		public UILabel LabelSkill;
		public Transform IconSkill;
		public UILabel LabelDP1;
		
		private string dataId;
		
		/// <summary>
		/// Returns before touching any widget when the facility or its level-1 entry is missing, so
		/// the card and the stored id keep their previous values.
		/// </summary>
		public void SetSlot(string dataId)
		{
			FacilityData facilityData;
			var c = ConstData.Instance.Facility.TryGetValue(dataId, out facilityData);
			if(c == false) return;
			
			var data = ConstData.Instance.Qltons.Find(x=>x.DataId == dataId && x.Level == 1);
			if(data == null) return;
			
			this.dataId = dataId;
			LabelName.text = L.Facility(dataId);
			LabelDesc.text = L.Get(string.Format("Melvator.Desc.{0}", dataId), true);
			UIHelper.SetFacilityIcon(Icon, dataId, 0.6f);
			LabelEnergy.text = data.Energy.ToString();
			LabelSkill.text = L.Get(string.Format("Melvator.Skill.{0}", data.Type.ToString()), true);
			
			var count = IconSkill.childCount;
			for(var i = 0; i < count; i++)
			{
				var o = IconSkill.GetChild(i).gameObject;
				o.SetActive(o.name == data.Type.ToString());
			}
			
			var acceptLevel = Melvator.Data.SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7);
			LabelDP1.gameObject.SetActive(Melvator.Farm.User.Instance.Info.Level >= acceptLevel);
			LabelDP1.text = Mathf.Abs(facilityData.GreenPoint).ToString();
		}
		
		// Events
		
		public void OnShowSkill()
		{
			var ui = UIManager.Instance.Open<MelvatorSkillInfoUI>();
			if(ui != null)
				ui.Init(string.Empty, this.dataId);
		}
	}
}
