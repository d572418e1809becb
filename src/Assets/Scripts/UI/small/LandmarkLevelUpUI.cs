/*
 * Shows a landmark's stats before and after a level-up, with fireworks, a looping tween wave and a
 * pollen effect, and returns to the landmark info screen on close. Init resolves the facility
 * model and its FacilityData, then picks the LandmarkData rows for that DataId at the old level
 * and at the model's current level. If any lookup fails, it closes right away. Each displayed
 * value is a per-level value plus a facility-wide bonus. OnClose tears down the pollen effect and
 * the named coroutine before reopening the info screen.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Melvator.Data;
using Melvator.Model;
using Melvator.Farm;
using Melvator.Util;

namespace Melvator.UI.small
{
    public class LandmarkLevelUpUI : UIBase
    {
        public UISprite IconDeco;
        public UILabel LabelLeftLevel;
        public UILabel LabelLeftReduce;
        public UILabel LabelLeftDP1;
        public UILabel LabelRightLevel;
        public UILabel LabelRightReduce;
        public UILabel LabelRightDP1;
        public UILabel LabelRightReduceAdvance;
        public UILabel LabelRightDP1Advance;
        public List<TweenPosition> Tweens;
        public GameObject[] FireWork;

        LandmarkData curData, nextData;
        FacilityModel model;
        FacilityData data;
        PollenEffect pollenEffect;

        /// <summary>
        /// The coroutine is started and stopped by this string, so it has to match the method name
        /// TweensCoroutine for StopCoroutine to find it.
        /// </summary>
        readonly string CoroutineFunction = "TweensCoroutine";
        private string objectId;

        public void Init(string objId, int oldLevel)
        {
            objectId = objId;
            if (!User.Instance.Facility.TryGetValue(objId, out model) ||
                !ConstData.Instance.Facility.TryGetValue(model.DataId, out data))
            {
                OnClose();
                return;
            }

            var lds = ConstData.Instance.Landmark.FindAll(t=>t.DataId == model.DataId);
            curData = lds.Find(t=>t.Level == oldLevel);
            nextData = lds.Find(t => t.Level == model.Level);
            if(curData == null || nextData == null)
            {
                OnClose();
                return;
            }

            LabelLeftLevel.text = String.Format("{0}", curData.Level);
            LabelRightLevel.text = String.Format("{0}", nextData.Level);

            // The bonus is the first IntParams entry, or 0 when the list is null or empty. For
            // example, a level reduce of 5 plus a bonus of 10 shows "15%".
            int sigmaReduce = data.IntParams != null && data.IntParams.Count >= 1 ? data.IntParams[0] : 0;
            LabelLeftReduce.text = String.Format("{0}%", curData.Reduce + sigmaReduce);
            LabelRightReduce.text = String.Format("{0}%", nextData.Reduce + sigmaReduce);
            LabelRightReduceAdvance.text = String.Format("{0}%", nextData.Reduce + sigmaReduce);

            int bonusDp = data.GreenPoint;
            int curDp = curData.GreenPoint;
            int nxtDp = nextData.GreenPoint;
            LabelLeftDP1.text = String.Format("+{0}", curDp + bonusDp);
            LabelRightDP1.text = String.Format("+{0}", nxtDp + bonusDp);
            LabelRightDP1Advance.text = String.Format("+{0}", nxtDp + bonusDp);

            // Each right-hand stat has two labels and only one is shown: the Advance variant when
            // the per-level value strictly rises, and the plain one otherwise. The comparison
            // leaves out the bonus, which is the same on both sides.
            LabelRightReduceAdvance.gameObject.SetActive(curData.Reduce < nextData.Reduce);
            LabelRightReduce.gameObject.SetActive(curData.Reduce >= nextData.Reduce);
            LabelRightDP1Advance.gameObject.SetActive(curDp < nxtDp);
            LabelRightDP1.gameObject.SetActive(curDp >= nxtDp);

            UIHelper.SetDecoIcon(IconDeco, nextData.DataId, nextData.PrefabIdx, 2.5f);

            if(FireWork != null)
            {
                for(int i = 0;i < FireWork.Length;++ i)
                {
                    // Null entries and objects without an EffectFirework component are skipped.
                    if(FireWork[i] == null) continue;
                    var ef = FireWork[i].GetComponent<EffectFirework>();
                    if(ef != null)
                    {
                        ef.Start();
                    }
                }
            }

            StartCoroutine(CoroutineFunction);
            pollenEffect = PollenEffect.Create(gameObject);
        }

        IEnumerator TweensCoroutine()
        {
            if (Tweens == null || Tweens.Count <= 0)
                yield break;

            // Runs until stopped: each tween restarts 0.083 s after the previous one, and the
            // whole wave pauses 1.5 s before repeating.
            while (true)
            {
                for (int i = 0; i < Tweens.Count; ++i)
                {
                    Tweens[i].ResetToBeginning();
                    Tweens[i].PlayForward();
                    yield return new WaitForSeconds(0.083f);
                }
                yield return new WaitForSeconds(1.5f);
            }
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            if (pollenEffect != null)
            {
                pollenEffect.Close();
            }
            StopCoroutine(CoroutineFunction);
            UIManager.Instance.Close(this);

            var infoUi = UIManager.Instance.Open<Large.LandmarkInfoUI>();
            if (infoUi != null)
            {
                infoUi.InitExp(this.objectId);
            }
        }
    }
}
