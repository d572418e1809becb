/*
 * Panel that shows whether the player has the house built from the Melvator factory facility and
 * whether all adventure quests are completed, and that can move the camera to that house. Closing
 * is delegated: OnClose calls the callback given to Show instead of closing the UI itself, and
 * Start uses the same path to close the panel at once while visiting.
 */
using UnityEngine;
using System.Linq;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Util;
using Melvator.UnityUtils;

namespace Melvator.UI.Medium
{
    public class MelvatorNoAdvUI : UIBase
    {
        public UISprite IconMelvatorHome;
        public UISprite IconBox;
        public GameObject BtnMove;
        public GameObject LabelHasMelvatorHome;

        /// <summary>
        /// Stays null until Show is called; while it is null, OnClose does nothing, including the
        /// close attempted in Start.
        /// </summary>
        private CloseUIDelegateCallback closeUICallback;

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            if (this.closeUICallback != null)
            {
                this.closeUICallback(this);
            }
        }

        void Start()
        {
            // 来訪時は閉じる
            if (User.Instance.IsVisiting)
            {
                OnClose();
                return;
            }

            {
                // 殿堂入りの家があるかどうかで表示を切り替える
                FacilityModel val;
                // The house counts as present only when the facility exists at level 1 or above.
                // Then its icon is dimmed, the move button is hidden and the label is shown.
                var hasMelvatorHome = User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out val) && !(val.Level < 1);
                IconMelvatorHome.alpha = hasMelvatorHome ? 0.5f : 1.0f;
                BtnMove.SetActive(!hasMelvatorHome);
                LabelHasMelvatorHome.SetActive(hasMelvatorHome);
            }
            // The box icon is dimmed once every adventure quest is completed.
            IconBox.alpha = User.Instance.AdvQuest.IsCompletedAll() ? 0.5f : 1.0f;
        }

        public void OnShowMelvatorHouse()
        {
            // Takes the first placed facility with the factory id from the terrain. If there is
            // none, the camera does not move and no UI changes.
            Facility facility = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == Define.MelvatorFactoryId).FirstOrDefault();
            if (facility == null)
            {
                return;
            }

            UIManager.Instance.CloseAll();
            MainCamera.Instance.MoveTo(facility.transform.position);

        }

        public delegate void CloseUIDelegateCallback(UIBase obj);

        public void Show(CloseUIDelegateCallback closeUICallback)
        {
            this.closeUICallback = closeUICallback;
        }
    }
}
