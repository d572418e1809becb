/*
 * Shows the result screen after a Melvator levels up: its icon, new level, energy, skill and time,
 * with fireworks, a pollen effect and a looping tween animation. Init looks up the level row for
 * the Melvator's current level and fills the view. Close tears down the effect and the animation
 * and reopens the Melvator info UI for the same object.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Melvator.Farm;
using Melvator.Data;
using Melvator.UI.Screen;
using Melvator.Util;
using Melvator.Model;
using Melvator.Types;

namespace Melvator.UI.Large
{
    public class MelvatorLevelUpUI : UIBase
    {
        public UISprite IconMelvator;
        public UILabel LabelLevelNow;
        public UILabel LabelEnergyNow;
        public UILabel LabelSkillNameNow;
        public UILabel LabelSkillLevelNow;

        public Transform IconSkill;
        public UILabel LabelTime;

        public List<TweenPosition> Tweens;
        public GameObject[] FireWork;

        PollenEffect pollenEffect;
        string objectId;

        /// <summary>
        /// The tween coroutine is started and stopped by this name. StopCoroutine with a string
        /// only stops coroutines that were started with a string.
        /// </summary>
        readonly string CoroutineFunction = "TweensCoroutine";


        public override void OnBackBtn()
        {
            Close();
        }

        /// <summary>
        /// Besides closing, it always reopens MelvatorInfoUI with the stored objectId, so the
        /// result screen returns to the info view.
        /// </summary>
        public void Close()
        {
            if(pollenEffect != null) pollenEffect.Close();

            StopCoroutine(CoroutineFunction);
            UIManager.Instance.Close(this, string.Empty);
            MelvatorInfoUI info = UIManager.Instance.Open<MelvatorInfoUI>();
            if(info != null)
            {
                info.Show(objectId);
            }
        }

        public void Init(string objectId)
        {
            // Reads the row for the Melvator's current level, which is the new level once the
            // level-up has been applied. No matching row closes the screen.
            if(!User.Instance.Qltons.ContainsKey(objectId))
            {
                Close();
                return;
            }

            this.objectId = objectId;
            MelvatorModel melvatorModel = User.Instance.Qltons[objectId];
            QltonsData melvatorData = null;

            foreach(var pair in ConstData.Instance.Qltons)
            {
                if(pair.Value.DataId != melvatorModel.DataId)
                    continue;

                if(pair.Value.Level == melvatorModel.Level)
                    melvatorData = pair.Value;
            }

            if(melvatorData == null)
            {
                Close();
                return;
            }

            UIHelper.SetFacilityIcon(IconMelvator, melvatorModel.DataId, 1.4f);

            LabelLevelNow.text = melvatorData.Level.ToString();
            LabelEnergyNow.text = melvatorData.Energy.ToString();
            string skillName = L.Get(string.Format("Melvator.Skill.{0}", melvatorData.Type.ToString()));
            LabelSkillNameNow.text = skillName;
            LabelSkillLevelNow.text = L.Format("Unit.Progress", melvatorData.Level);

            if(LabelTime != null) LabelTime.text = Timer.ToString(melvatorData.Time);

            InitMelvatorTransform(IconSkill, melvatorData);

            if (FireWork != null)
            {
				// Restarts each firework's EffectFirework component; null entries and objects
				// without one are skipped.
				for (int i = 0; i < FireWork.Length; ++i)
				{
					if (FireWork[i] == null)
					{
						continue;
					}

					EffectFirework effectFirework = FireWork[i].GetComponent<EffectFirework>();
					if(effectFirework !=null)
						effectFirework.Start();
				}
            }
            StartCoroutine(CoroutineFunction);

            pollenEffect = PollenEffect.Create(this.gameObject);
        }

        void InitMelvatorTransform(Transform transform, QltonsData melvatorData)
        {
            if(transform == null)
                return;

            for(int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                child.SetActive(child.name == melvatorData.Type.ToString());
            }
        }

        /// <summary>
        /// Loops until stopped: each tween is rewound and played, 0.083 s apart, then there is a
        /// 1.5 s pause. For example, three tweens give a cycle of about 1.75 s. An empty list ends
        /// at once.
        /// </summary>
        IEnumerator TweensCoroutine()
        {
            if(Tweens == null || Tweens.Count <= 0)
                yield break;

            while(true)
            {
                for(int i = 0, max = Tweens.Count; i < max; i++)
                {
                    Tweens[i].ResetToBeginning();
                    Tweens[i].PlayForward();
                    yield return new WaitForSeconds(0.083f);
                }

                yield return new WaitForSeconds(1.5f);
            }
        }

        public void OnOk()
        {
            Close();
        }
    }
}
