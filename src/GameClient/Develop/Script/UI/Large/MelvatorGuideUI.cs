/*
 * Shows a tabbed guide panel that is opened from a MelvatorInfoUI; Show stores that parent, and
 * Eat and TakeOut use it. tabs, tabLabels and contents are parallel lists indexed by tab number,
 * and SelectTab turns on the label and content at the chosen index and turns off the rest. Start
 * shows currentTab, which is 0 unless set earlier. Adv opens the adventure screen only when an
 * adventure quest exists and is in progress; otherwise it shows a floating message.
 */
using System.Collections.Generic;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.UI.Screen;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class MelvatorGuideUI : UIBase
    {
        public enum MelvatorGuideTab
        {
            Level,
            Energy,
            Skill,
            House,
        }

        public List<GameObject> tabs;
        public List<GameObject> tabLabels;
        public List<GameObject> contents;

        /// <summary>
        /// Defaults to 0, so Start selects the first tab.
        /// </summary>
        private int currentTab;
        private MelvatorInfoUI parentUI;

        public void Start()
        {
            SelectTab(currentTab);
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        public void Show(MelvatorInfoUI parentUI)
        {
            this.parentUI = parentUI;
        }

        public void OnToggleTab(GameObject tab)
        {
            // The toggle callback also fires when a toggle turns off; only the toggle being turned
            // on is handled.
            if (!tab.GetComponent<UIToggle>().value)
                return;

            int index = tabs.IndexOf(tab);
            if (currentTab < 0)
            {
                currentTab = 0;
                return;
            }

            // Switching to a different tab plays the tab sound; clicking the tab that is already
            // selected does nothing.
            if (currentTab != index)
            {
                SelectTab(index);
                Melvator.Sound.SoundManager.Instance.PlaySound("tab_change.ogg", SoundType.E_EFFECT_TYPE);
            }
        }

        public void SelectTab(int index)
        {
            currentTab = index;
            // currentTab is set before the toggle, so if setting value calls OnToggleTab again,
            // the index already matches and no second switch or sound happens.
            tabs[currentTab].GetComponent<UIToggle>().value = true;
            for (int i = 0; i < tabs.Count; ++i)
            {
                // Assumes tabLabels and contents have at least as many items as tabs.
                tabLabels[i].SetActive(i == currentTab);
                contents[i].SetActive(i == currentTab);
            }
        }

        public void Adv()
        {
            string errMsg = string.Empty;
            // A missing quest and a quest that is not in progress each choose their own message
            // key; an empty key means the adventure screen can open.
            if (User.Instance.AdvQuest == null)
            {
                errMsg = "Msg.NotRepairedAdvDock";
            }
            else if (!User.Instance.AdvQuest.IsInProgress())
            {
                errMsg = "Melvator.Action.Adventure";
            }
            if (!string.IsNullOrEmpty(errMsg))
            {
                FloatingMessage.Create(L.Get(errMsg));
                return;
            }

            // Closes every open UI first, so the adventure screen opens on its own.
            UIManager.Instance.CloseAll();
            var advMainUI = UIManager.Instance.Open<AdvMainUI>();
        }

        public void Eat(GameObject tab)
        {
            if (parentUI == null)
                return;

            // Closes this panel before asking the parent to update its feed info with false.
            Close();
            parentUI.SetFeedInfo(false);
        }
        public void TakeOut()
        {
            // If the list screen is not open, replaces everything with it. If it is already open,
            // closes the parent info screen and this panel to return to that list.
            if (!UIManager.Instance.IsOpened<MelvatorListUI>())
            {
                UIManager.Instance.CloseAll();
                MelvatorListUI melvatorList = UIManager.Instance.Open<MelvatorListUI>();
                if (melvatorList != null) melvatorList.Show();    
            }
            else
            {
                if (parentUI != null)
                    parentUI.OnClose();

                Close();
            }
        }
    }
}
