/*
 * Shows a Melvator's level-up preview: its current and next level stats, skill, and the exp and
 * material costs, each with a check mark when the player has enough. Init looks up both level rows
 * in ConstData and must run before OnLevelUp, which uses them. OnLevelUp checks exp and item
 * costs, works out any currency shortfall, and opens a confirmation. The confirmation runs
 * LevelUpCoroutine, which sends the level-up action and on success replaces the UIs with the
 * result screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.GameAction.ShopMelvator;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Model;
using Melvator.Response;
using Melvator.Action;
using Melvator.Util;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.small;

namespace Melvator.UI.Large
{
    public class MelvatorLevelUI : UIBase
    {
        public GameObject	ContainerNoFullLevel;
        public GameObject	LabelFullLevel;

        public UILabel LabelNameLevel;
        public UILabel LabelNameEnergy;
        public UILabel LabelNameSkill;
        public UILabel LabelNameTime;

        public UILabel LabelLevelNow;
        public UILabel LabelLevelNext;
        public UILabel LabelEnergyNow;
        public UILabel LabelEnergyNext;
        public UILabel LabelTimeNow;
        public UILabel LabelTimeNext;
        public UILabel LabelSkillNameNow;
        public UILabel LabelSkillLevelNow;
        public UILabel LabelSkillNameNext;
        public UILabel LabelSkillLevelNext;
        public Transform IconSkillLevel;
        public Transform IconSkillLevelNext;

        public UIGrid	GridLevelUpCost;

        public GameObject	IconCheckExp;
        public List<UISprite>	IconLevelUpCost;
        public List<UILabel>	LabelLevelUpCost;
        public List<GameObject> IconCheckCost;
#region Variables
        QltonsData now;
        QltonsData next;
        int count;
        MelvatorModel melvator;
        string objectId;
        MelvatorInfoUI parentUI;
#endregion

        /// <summary>
        /// Scans every Qltons row for this Melvator's DataId to find the row for its level (now)
        /// and for its level + 1 (next). A missing current row closes the UI. A missing next row
        /// counts as max level: the full-level label is shown and nothing else is filled.
        /// </summary>
        public void Init(MelvatorModel melvator, string objectId, MelvatorInfoUI parentUI)
        {
            if(melvator == null)
            {
                Close();
                return;
            }

            this.melvator = melvator;
            this.objectId = objectId;
            this.parentUI = parentUI;

            foreach(var pair in ConstData.Instance.Qltons)
            {
                if(pair.Value == null || pair.Value.DataId != melvator.DataId)
                    continue;

                if(pair.Value.Level == melvator.Level)
                    now = pair.Value;
                else if(pair.Value.Level == melvator.Level + 1)
                    next = pair.Value;
            }

            if(now == null)
            {
                Close();
                return;
            }

            LabelFullLevel.SetActive(next == null);
            ContainerNoFullLevel.SetActive(next != null);

            if(next == null)
                return;

            LabelNameLevel.text = string.Format("[{0}]", L.Get("Label.Level"));
            LabelNameEnergy.text = string.Format("[{0}]", L.Get("Melvator.Energy"));
            LabelNameSkill.text = string.Format("[{0}]", L.Get("Melvator.Skill"));

            if(LabelNameTime != null) LabelNameTime.text = string.Format("[{0}]", L.Get("Time.Left"));

            LabelLevelNow.text = melvator.Level.ToString();
            LabelLevelNext.text = (melvator.Level + 1).ToString();
            LabelEnergyNow.text = now.Energy.ToString();
            LabelEnergyNext.text = next.Energy.ToString();
            if(LabelTimeNow != null) LabelTimeNow.text = Timer.ToString(now.Time);
            if(LabelTimeNext != null) LabelTimeNext.text = Timer.ToString(next.Time);

            string skillName = L.Get(string.Format("Melvator.Skill.{0}", now.Type.ToString()));
            LabelSkillNameNow.text = skillName;
            LabelSkillNameNext.text = skillName;
            LabelSkillLevelNow.text = L.Format("Unit.Progress", now.Level);
            LabelSkillLevelNext.text = L.Format("Unit.Progress", now.Level + 1);
            count = IconSkillLevel.childCount;
            // Enables only the skill icon child named after the current skill type, in both the
            // current and the next columns. The childCount checks allow the two parents to have
            // different numbers of children.
            for(int i = 0; i < count; i++)
            {
                if(IconSkillLevel.childCount > i)
                {
                    GameObject child = IconSkillLevel.GetChild(i).gameObject;
                    child.SetActive(child.name == now.Type.ToString());
                }

                if(IconSkillLevelNext.childCount > i)
                {
                    GameObject child = IconSkillLevelNext.GetChild(i).gameObject;
                    child.SetActive(child.name == now.Type.ToString());
                }
            }

            IconCheckExp.SetActive(melvator.Exp >= now.Exp);
            // One cost slot per material of the current level. Surplus slots are hidden. A
            // currency ID gets a currency icon and a balance check; any other ID is treated as an
            // item and checked against the spendable inventory.
            for(int i = 0; i < LabelLevelUpCost.Count; i++)
            {
                LabelLevelUpCost[i].gameObject.SetActive(i < now.Materials.Count);

                if(i < now.Materials.Count)
                {
                    string id = now.Materials[i].DataId;
                    int materialCount = now.Materials[i].Count;

                    CurrencyData currencyData;
                    if(ConstData.Instance.Currency.TryGetValue(id, out currencyData))
                    {
                        // Only the MelvatorPoint currency icon is scaled down, to 0.55.
                        float scale = (currencyData.Type == CurrencyType.MelvatorPoint) ? 0.55f : 1f;
                        UIHelper.SetCurrencyIcon(IconLevelUpCost[i], currencyData.Type, scale);
                        IconCheckCost[i].SetActive(User.Instance.CheckCurrency(id, materialCount));
                    }
                    else
                    {
                        UIHelper.SetItemIcon(IconLevelUpCost[i], id, 1f, false);
                        IconCheckCost[i].SetActive(User.Instance.CheckSpendItem(id, materialCount));
                    }
                                        
                    LabelLevelUpCost[i].text = string.Format("x {0}", materialCount);
                }
            }

            // Two or more materials get 110-wide cells; a single material gets 130.
            GridLevelUpCost.cellWidth = (now.Materials.Count >= 2) ? 110 : 130;
            StartCoroutine(GridCoroutine(GridLevelUpCost));
        }
        /// <summary>
        /// Reposition runs at once, inside StartCoroutine, before the first yield; the coroutine
        /// only then waits one frame.
        /// </summary>
        IEnumerator GridCoroutine(UIGrid grid)
        {
            grid.Reposition();
            yield return null;
        }

        /// <summary>
        /// Returns silently if the Melvator is gone from the user's data or Init found no current
        /// level.
        /// </summary>
        public void OnLevelUp()
        {
            if(!User.Instance.Qltons.ContainsKey(objectId))
                return;

            if(now == null)
                return;

            // Not enough exp closes this UI and opens the not-enough-exp popup in its place, with
            // the info UI as its parent.
            if(melvator.Exp < now.Exp)
            {
                Close();
                NotEnoughMelvatorExpUI notEnoughUI = UIManager.Instance.Open<NotEnoughMelvatorExpUI>();
                if(notEnoughUI != null)
                {
                    notEnoughUI.Init(parentUI);
                }
                return;
            }

            // Collects only the currency shortfalls, keyed by currency ID. For example, a cost of
            // 500 with a balance of 320 records 180. Add throws on a repeated key, so each
            // currency may appear once per level row.
            Dictionary<string, int> materials = new Dictionary<string, int>();
            for(int i = 0, length = now.Materials.Count; i < length; i++)
            {
                CountData countData = now.Materials[i];
                if(ConstData.Instance.Currency.ContainsKey(countData.DataId))
                {
                    if(!User.Instance.CheckCurrency(countData.DataId, countData.Count))
                    {
                        int needCount = countData.Count - User.Instance.GetCurrency(countData.DataId);
                        materials.Add(countData.DataId, needCount);
                    }
                }
                else
                {
                    // A missing item cannot be made up here: an alert appears and no confirmation
                    // opens.
                    if(!User.Instance.CheckSpendItem(countData.DataId, countData.Count))
                    {
                        AlertUI alert = UIManager.Instance.Open<AlertUI>();
                        if(alert != null)
                        {
                            alert.Show(L.Get("ResultType.NotEnoughItem"));
                        }
                        return;
                    }
                }
            }

            MelvatorLevelUpConfirmUI confirmUI = UIManager.Instance.Open<MelvatorLevelUpConfirmUI>();
            if(confirmUI != null)
            {
                // The exp check above has already passed, so this reflects that.
                bool expEnough = (melvator.Exp >= now.Exp);
                confirmUI.Init(now, materials, expEnough, new EventDelegate(() => {
                    StartCoroutine(LevelUpCoroutine());
                }));
            }
        }

        /// <summary>
        /// Shows the network indicator for the request. The indicator is hidden on success and on
        /// failure.
        /// </summary>
        IEnumerator LevelUpCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new MelvatorLevelUpAction(User.Instance.Context, objectId) { GameObject = this.gameObject});
            yield return helper.StartCoroutine(response => {
                UIManager.Instance.HideIndicator();
                // On success, every UI is closed before the result screen opens, and the farm's
                // indicator for this Melvator is refreshed.
                UIManager.Instance.CloseAll();

                MelvatorLevelUpUI levelUpUI = UIManager.Instance.Open<MelvatorLevelUpUI>();
                if(levelUpUI != null)
                {
                    levelUpUI.Init(objectId);
                }

                Farm.Farm.Instance.MelvatorManager.CheckMelvatorIndicator(objectId);
                return true;
            }, (response) => {
                UIManager.Instance.HideIndicator();

                // Only NotEnoughItem gets a custom alert and is reported as handled; any other
                // failure returns false.
                if(response.Result == ResultType.NotEnoughItem)
                {
                    AlertUI alert = UIManager.Instance.Open<AlertUI>();
                    if(alert != null)
                    {
                        alert.Show(L.Get("Melvator.LvUp.NoMaterial"));
                    }
                    return true;
                }

                return false;
            });
        }

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
