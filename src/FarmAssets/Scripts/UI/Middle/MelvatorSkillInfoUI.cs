/*
 * Shows the name and descriptions of a Qltons skill at the level the user owns. Init reads the
 * owned object's level, using 1 when objectId is not owned. It finds the skill row for that level
 * and closes the UI when there is none; otherwise it shows the matching icon and fills the texts
 * from localization keys built from the skill type.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI.Medium
{
    public class MelvatorSkillInfoUI : UIBase
    {
        public Transform IconSkill;

        [System.Obsolete("Deprecated. DO NOT Remove this.")]
        public UILabel LabelSkillLevel;
        public UILabel LabelSkillName;
        public UILabel LabelSkillDesc;
        public UILabel LabelSkillDesc2;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void Init(string objectId, string dataId)
        {
            int level = 1;
            if (User.Instance.Qltons != null && User.Instance.Qltons.ContainsKey(objectId))
            {
                level = (int)User.Instance.Qltons[objectId].Level;
            }
            // Both DataId and level must match, so a missing row for that level closes the UI.
            QltonsData skill = ConstData.Instance.Qltons.Find(x => x.DataId == dataId && x.Level == level);
            if (skill == null)
            {
                this.OnClose();
                return;
            }

            // SkillType に応じたスキルアイコンを表示
            var iconCount = this.IconSkill.childCount;
            for (int i = 0; i < iconCount; i++)
            {
                var icon = this.IconSkill.GetChild(i).gameObject;
                // Only the IconSkill child whose name equals the string form of skill.Type stays
                // active, so the icon children must be named that way.
                icon.SetActive(icon.name == skill.Type.ToString());
            }

            // The name label joins the localized skill name with the level text from the
            // Unit.Progress key.
            this.LabelSkillName.text = string.Format("{0} {1}", L.Get(string.Format("Melvator.Skill.{0}", skill.Type.ToString())), L.Format("Unit.Progress", level));
            this.LabelSkillDesc.text = L.Get(string.Format("Melvator.Skill.{0}.Desc", skill.Type.ToString()));
            this.LabelSkillDesc2.text = L.Get(string.Format("Melvator.Skill.{0}.Desc2", skill.Type.ToString()));
        }
    }
}
