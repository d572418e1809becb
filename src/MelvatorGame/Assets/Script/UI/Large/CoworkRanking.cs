/*
 * Ranking tab. Start sets up the scroll list with zero rows and hides the container. LoadData asks
 * the owning CoworkInfoUI for ranking data, and when it calls back, ShowData sizes the list from
 * the cached RankUserInfo. SetInfo then fills each row slot by index.
 */
using UnityEngine;
using Melvator.GameAction.Event;
using Melvator.Struct;
using Melvator.UI.Slot;
using Melvator.Util;
using Melvator.Action;
using Melvator.Farm;
using Melvator.Response;

namespace Melvator.UI.Large
{
    public class CoworkRanking : MonoBehaviour
    {
        public UILabel LabelLoadError;

        public GameObject Container;
        public ScrollList ListUser;

        private CoworkInfoUI infoUI;
        private bool isLoaded;

        void Start()
        {
            ListUser.Init(0, SetInfo);
            Container.SetActive(false);
        }

        public void LoadData(CoworkInfoUI ui)
        {
            infoUI = ui;
            infoUI.LoadRank(new EventDelegate(ShowData));
        }

        private void ShowData()
        {
            // Only the first callback builds the view; later visits to the tab keep the existing
            // rows.
            if (infoUI == null || isLoaded) return;
            isLoaded = true;

            // A missing or empty list shows the error label instead of the rows; with 0 users the
            // container is hidden.
            int userCount = infoUI.RankUserInfo != null ? infoUI.RankUserInfo.Count : 0;

            if (this.Container != null)
            {
                this.Container.SetActive(userCount > 0);
            }

            if (this.LabelLoadError != null)
            {
                this.LabelLoadError.gameObject.SetActive(userCount <= 0);
            }

            if (this.ListUser != null)
            {
                this.ListUser.UpdateData(userCount);
            }
        }

        void SetInfo(ScrollListItem item, int index)
        {
            HarvestRankingSlot slot = item as HarvestRankingSlot;
            // Rows that are not HarvestRankingSlot, and indexes past the list's end, are left
            // unchanged.
            if (slot == null || infoUI.RankUserInfo == null) return;

            if (index < infoUI.RankUserInfo.Count)
            {
                slot.SetSlot(infoUI.RankUserInfo[index]);
            }
        }
    }
}
