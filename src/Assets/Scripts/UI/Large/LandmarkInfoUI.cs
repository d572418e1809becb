using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Facility;
using Melvator.Model;
using Melvator.Response;
using Melvator.UI.Slot;
using Melvator.UI.small;

namespace Melvator.UI.Large
{
    /// <summary>
    /// A landmark's level-up screen: its current and next level (time reduction, green points) and its exp. OK lets
    /// the player pick landmarks to feed it (LandmarkExpUpUI); the feeding is sent with FacilityLandmarkExpUpAction
    /// and its result is shown with LandmarkLevelUpUI or LandmarkExpUpResultUI.
    /// </summary>
    public class LandmarkInfoUI : UIBase
    {
        public LandmarkInfoExpContainerSlot ExpContainer;

        private string objectId;
        private bool isSending = false;

        /// <summary>
        /// Shows the exp and the next level of the landmark placed as objectId.
        /// </summary>
        public void InitExp(string objectId)
        {
            this.objectId = objectId;

            if (ExpContainer == null)
            {
                OnClose();
                return;
            }

            ExpContainer.MainUI = this;
            ExpContainer.gameObject.SetActive(true);
            ExpContainer.Init(objectId);
        }

        /// <summary>
        /// OK button of the container: choose the landmarks to feed.
        /// </summary>
        public void OnBuy()
        {
            if (isSending || string.IsNullOrEmpty(objectId))
            {
                return;
            }

            LandmarkExpUpUI ui = UIManager.Instance.Open<LandmarkExpUpUI>();
            if (ui != null)
            {
                ui.Init(this, objectId);
            }
        }

        /// <summary>
        /// Feeds the given landmarks (object ids) to this landmark.
        /// </summary>
        public void ExpUp(List<string> materialObjectIds, int earnedExp)
        {
            if (isSending || materialObjectIds == null || materialObjectIds.Count <= 0)
            {
                return;
            }

            isSending = true;
            StartCoroutine(ExpUpCoroutine(materialObjectIds, earnedExp));
        }

        private IEnumerator ExpUpCoroutine(List<string> materialObjectIds, int earnedExp)
        {
            FacilityModel before;
            if (!User.Instance.Facility.TryGetValue(objectId, out before))
            {
                isSending = false;
                OnClose();
                yield break;
            }

            int oldLevel = before.Level;
            int oldExp = before.Exp;

            UIManager.Instance.ShowIndicator();

            var action = new FacilityLandmarkExpUpAction(User.Instance.Context, objectId, materialObjectIds, earnedExp) { GameObject = gameObject };
            yield return new ActionHelper<ResponseLandmarkExpUp>(action).StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();

                string landmarkId = string.IsNullOrEmpty(response.LandmarkId) ? objectId : response.LandmarkId;
                if (response.LandmarkModel != null)
                {
                    User.Instance.Facility[landmarkId] = response.LandmarkModel;
                }

                List<string> spent = response.SpendObjectIdList ?? materialObjectIds;
                foreach (string spentId in spent)
                {
                    User.Instance.Facility.Remove(spentId);
                }

                FacilityModel after;
                if (!User.Instance.Facility.TryGetValue(landmarkId, out after))
                {
                    OnClose();
                    return true;
                }

                UIManager.Instance.Close(this);

                if (after.Level > oldLevel)
                {
                    Farm.Farm.Instance.UpgradeFacility(landmarkId);

                    LandmarkLevelUpUI levelUpUI = UIManager.Instance.Open<LandmarkLevelUpUI>();
                    if (levelUpUI != null)
                    {
                        levelUpUI.Init(landmarkId, oldLevel);
                    }
                }
                else
                {
                    LandmarkExpUpResultUI resultUI = UIManager.Instance.Open<LandmarkExpUpResultUI>();
                    if (resultUI != null)
                    {
                        resultUI.Init(landmarkId, oldExp);
                    }
                }

                return true;
            },
            response =>
            {
                UIManager.Instance.HideIndicator();
                return false;
            });

            isSending = false;
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}
