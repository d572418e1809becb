/*
 * Builds the two reward tables of a cowork event: personal rewards unlocked by the player's own
 * EP, and the remaining global and after-global rewards, which are shown in groups. LoadData must
 * run first. It reads the current event, sorts and groups the reward data in SetRewardData, opens
 * the personal tab and builds its rows. Each table's rows are created only on its first visit,
 * guarded by isInitPersonal and isInitGlobal. After that, OnToggleTab only switches which
 * container is visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Melvator.Struct;
using Melvator.Data;
using Melvator.Types;
using Melvator.Farm;
using Melvator.UI.Screen;

namespace Melvator.UI.Large
{
    using Slot;

    public class CoworkReward : MonoBehaviour
    {
        public GameObject ContainerPersonal;
        public UITable TablePersonal;
        public UIProgressBar ProgressEP;
        public UILabel LabelEPRate;
        public UISprite IconFinalReward;
        public GameObject SlotPersonal;

        public GameObject ContainerGlobal;
        public UITable TableGlobal;
        public GameObject SlotGlobal;

        /// <summary>
        /// These flags stop a table from getting a second copy of its rows, because slots are added
        /// as children and never removed in this class.
        /// </summary>
        bool isInitPersonal = false;
        bool isInitGlobal = false;
        string currentTab;

        List<CoworkRewardData> dataPersonal;
        /// <summary>
        /// Each inner list becomes one row of the global table.
        /// </summary>
        List<List<CoworkRewardData>> dataGlobal;

        List<HarvestRankRewardInfo> data;
        EventInfo eventInfo;

        #region Unity Method

        public void LoadData()
        {
            // Returns at once when the personal rows already exist, so calling LoadData again
            // keeps the current tab and rows.
            if (isInitPersonal)
            {
                return;
            }

            eventInfo = User.Instance.EventCoworkInfo;

            SetRewardData();

            currentTab = "TabPersonal";
            ContainerPersonal.SetActive(true);
            ContainerGlobal.SetActive(false);

            StartCoroutine(UpdateElementsPersonal());
        }

        #endregion

        #region Reward Data

        void SetRewardData()
        {
            // Only rewards whose EventId matches the current event number are used.
            List<CoworkRewardData> rewards = EventConstData.Instance.CoworkReward.FindAll((CoworkRewardData x) => x.EventId == eventInfo.Number);

            // 개인점수 보상은 우선 EP 순으로 정렬
            dataPersonal = rewards.FindAll((CoworkRewardData x) => x.EventRewardType == CoworkRewardType.Personal);
            // Sorting by NeedEP in ascending order makes the last entry the highest threshold.
            // That entry becomes both the progress bar's target and the final reward icon.
            dataPersonal.Sort((CoworkRewardData x, CoworkRewardData y) => x.NeedEP.CompareTo(y.NeedEP));
            
            // 나머지는 우선 Type 별 > Id 순 정렬
            List<CoworkRewardData> restRewards = rewards.FindAll((CoworkRewardData x) => x.EventRewardType != CoworkRewardType.Personal);
            // Global entries sort before AfterGlobal entries. Every other pair is ordered by Id
            // read as an integer, and an Id that does not parse counts as 0. For example, Ids "12"
            // and "3" come out as 3 then 12.
            restRewards.Sort((CoworkRewardData x, CoworkRewardData y) =>
            {
                if (x.EventRewardType == CoworkRewardType.Global && y.EventRewardType == CoworkRewardType.AfterGlobal)
                {
                    return -1;
                }
                else if (x.EventRewardType == CoworkRewardType.AfterGlobal && y.EventRewardType == CoworkRewardType.Global)
                {
                    return 1;
                }

                int xid = 0;
                int yid = 0;
                int.TryParse(x.Id, out xid);
                int.TryParse(y.Id, out yid);

                return xid.CompareTo(yid);
            }
            );

            // 그 중에서 서로 다른건 묶어준다
            dataGlobal = new List<List<CoworkRewardData>>();
            // A new group starts at the first entry, when the type changes, or when the type is
            // the same but NeedEP differs from the previous entry. For example, Global entries
            // with NeedEP 100, 100 and 200 followed by an AfterGlobal entry with 100 give three
            // groups: [100, 100], [200], [100]. Only neighbours are compared.
            for (int i = 0; i < restRewards.Count; i++)
            {
                CoworkRewardData px = i > 0 ? restRewards[i - 1] : null;
                CoworkRewardData x = restRewards[i];
                if (i == 0 || (x.EventRewardType != px.EventRewardType) ||
                    (x.EventRewardType == px.EventRewardType && x.NeedEP != px.NeedEP))
                {
                    dataGlobal.Add(new List<CoworkRewardData>());
                }
                dataGlobal[dataGlobal.Count - 1].Add(x);
            }
        }

        #endregion

        #region Tab Event

        public void OnToggleTab(GameObject go)
        {
            if (currentTab.Equals(go.name))
            {
                return;
            }
            currentTab = go.name;

            // Any tab name other than "TabPersonal" shows the global container. The coroutine
            // started below returns at once if that table was already built.
            bool show = currentTab.Equals("TabPersonal");
            ContainerPersonal.SetActive(show);
            ContainerGlobal.SetActive(!show);

            if (show)
            {
                StartCoroutine(UpdateElementsPersonal());
            }
            else
            {
                StartCoroutine(UpdateElementsGlobal());
            }
        }

        #endregion

        #region View Control

        IEnumerator UpdateElementsPersonal()
        {
            if (isInitPersonal)
            {
                yield break;
            }

            int count = dataPersonal.Count;

            // 프로그래스바 : 마지막 보상에 도달하면 full
            float value = dataPersonal.Count > 0 ? Mathf.Min(1, (float)User.Instance.CurrentCowork.EP / dataPersonal[count - 1].NeedEP) : 0.0f;
            ProgressEP.value = value;
            // The cast truncates the percentage, so a value of 0.999 shows as "99%".
            LabelEPRate.text = string.Format("{0}%", (int)(value * 100));

            // 최종 보상 아이콘
            if (dataPersonal.Count > 0)
            {
                CoworkRewardData reward = dataPersonal[count - 1];

                // Cash rewards use a fixed item id instead of RewardId. Reward types not listed
                // here leave the icon unchanged.
                switch (reward.RewardType)
                {
                    case ObjectType.Facility: UIHelper.SetDecoIcon(IconFinalReward, reward.RewardId, 0.7f, false); break;
                    case ObjectType.Item: UIHelper.SetItemIcon(IconFinalReward, reward.RewardId, 1.0f, false); break;
                    case ObjectType.Cash: UIHelper.SetItemIcon(IconFinalReward, "10200000", 1.0f, false); break;
                    case ObjectType.Currency: UIHelper.SetItemIcon(IconFinalReward, reward.RewardId, 1.0f, false); break;
                }
            }

            // 리스트 구성
            for (int i = 0; i < dataPersonal.Count; i++)
            {
                // Each row is a clone of the SlotPersonal template placed under the table. Its
                // position is reset, and the table's Reposition lays out all rows once the loop
                // ends.
                GameObject slotObj = NGUITools.AddChild(TablePersonal.gameObject, SlotPersonal);
                slotObj.SetActive(true);
                slotObj.transform.localPosition = new Vector3(0, 0, 0);

                HarvestEPRewardSlot slot = slotObj.GetComponent<HarvestEPRewardSlot>();
                slot.SetSlot(dataPersonal[i]);

                if (slot.LineDot != null)
                {
                    // The connecting dot is hidden only on the last row.
                    slot.LineDot.SetActive(i < dataPersonal.Count - 1);
                }
            }
            isInitPersonal = true;
            TablePersonal.Reposition();

            yield return null;
        }

        IEnumerator UpdateElementsGlobal()
        {
            if (isInitGlobal)
            {
                yield break;
            }

            // 리스트 구성
            for (int i = 0; i < dataGlobal.Count; i++)
            {
                GameObject slotObj = NGUITools.AddChild(TableGlobal.gameObject, SlotGlobal);
                slotObj.SetActive(true);
                slotObj.transform.localPosition = new Vector3(0, 0, 0);

                CoworkGlobalRewardSlot slot = slotObj.GetComponent<CoworkGlobalRewardSlot>();
                slot.SetSlot(dataGlobal[i]);

                // As in the personal table, the connector is hidden only on the last group row.
                slot.LineDot.gameObject.SetActive(i < dataGlobal.Count - 1);
            }
            isInitGlobal = true;
            TableGlobal.Reposition();

            yield return null;
        }

        #endregion
    }
}
