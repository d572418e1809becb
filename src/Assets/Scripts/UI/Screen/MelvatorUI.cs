/*
 * Shows a detail panel for one owned melvator, picked by its id in User.Instance.Qltons. Show
 * fills the level and name label, then SetExpEnergy draws the exp and energy bars from the
 * ConstData row for the current level. SetExpEnergy also decides which buttons appear and prices
 * the instant top-ups, storing the prices in fields that OnFullExp and OnFullEnergy hand to the
 * cash-confirm dialog. A confirmed purchase starts a coroutine that sends the instant-fill action,
 * and its callback redraws the bars and refreshes the farm indicator. objectId is the state every
 * handler reads; in this class it is set in Show and cleared only in Hide.
 */
using System.Collections;
using System.Linq;
using Melvator;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.ShopMelvator;
using Melvator.Model;
using Melvator.Response;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen
{
    public class MelvatorUI : MonoBehaviour
    {
        // private static
        private static MelvatorUI _instance;

        // public
        public UIPanel Panel;
        public TweenAlpha Tween;

        public UILabel LabelLevelName;
        public UIProgressBar ProgressExp;
        public UILabel LabelExp;
        public UIProgressBar ProgressEnergy;
        public UILabel LabelEnergy;

        public GameObject BtnFullExp;
        public GameObject BtnFullEnergy;
        public UILabel LabelCashFullExp;
        public UILabel LabelCashFullEnergy;

        public GameObject BtnLevelUp;
        public GameObject LabelFullEnergy;
        public GameObject BtnShowInfo;

        // private
        private bool isActive = false;
        /// <summary>
        /// Id of the melvator on show; null after Hide.
        /// </summary>
        private string objectId;
        /// <summary>
        /// Cash price last computed by SetExpEnergy. It is only rewritten while exp is below the
        /// level's cap.
        /// </summary>
        private int cashAmountFullExp;
        private int cashAmountFullEnergy;


        // ==============================================
        // public

        public static MelvatorUI Instance
        {
            // Builds the panel lazily. The first access loads the prefab under the UI root,
            // applies the font and leaves it inactive until Show. With no UI root it returns null
            // and tries again on the next access.
            get
            {
                if (_instance == null)
                {
                    UIRoot root = StaticObjects.UIRoot;
                    if (null != root)
                    {
                        GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/MelvatorUI.prefab");
                        GameObject go = NGUITools.AddChild(root.gameObject, prefab);
                        go.name = "MelvatorUI";

                        _instance = go.GetComponent<MelvatorUI>();

                        UIHelper.ChangeFont(go);

                        _instance.gameObject.SetActive(false);
                    }
                }

                return _instance;
            }
        }

        public void Show(string objectId)
        {
            // Unknown ids are ignored and the panel stays as it was.
            if (!User.Instance.Qltons.ContainsKey(objectId))
            {
                return;
            }

            this.objectId = objectId;
            MelvatorModel info = User.Instance.Qltons[objectId];
            LabelLevelName.text = string.Format("{0} {1}", info.Level, info.Name);

            SetExpEnergy();

            // Alpha goes back to full in case the TweenAlpha run by HideWithTween left the panel
            // faded.
            Panel.alpha = 1.0f;
            isActive = true;
            gameObject.SetActive(true);
        }

        private void SetExpEnergy()
        {
            MelvatorModel melvator = User.Instance.Qltons[objectId];
            // Two rows are looked up. The current level's row supplies the caps, and the next
            // level's row is only checked for existence to tell whether the melvator can still
            // level.
            QltonsData ExpEnergyInfo = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);
            QltonsData levelupExpEnergyInfo = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level + 1);
            
            // Without a row for the current level nothing is redrawn.
            if (ExpEnergyInfo == null)
            {
                return;
            }
           
            // At the last level the exp bar is full and reads MAX. Otherwise, for example, 30 exp
            // against a cap of 60 gives 0.5 and the text 30/60.
            ProgressExp.value = levelupExpEnergyInfo != null ? (float) melvator.Exp/ExpEnergyInfo.Exp : 1.0f;
            LabelExp.text = levelupExpEnergyInfo != null ? string.Format("{0}/{1}", melvator.Exp, ExpEnergyInfo.Exp) : "MAX";
            ProgressEnergy.value = (float) melvator.Energy/ExpEnergyInfo.Energy;
            LabelEnergy.text = string.Format("{0}/{1}", melvator.Energy, ExpEnergyInfo.Energy);
            
            // Buttons split on the cap for each stat. Level-up appears once exp reaches the cap,
            // and full-exp appears while exp is below it and a next level exists. The full-energy
            // button and the full-energy label split the same way on energy.
            BtnFullExp.SetActive(levelupExpEnergyInfo != null && melvator.Exp < ExpEnergyInfo.Exp);
            BtnFullEnergy.SetActive(melvator.Energy < ExpEnergyInfo.Energy);
            BtnLevelUp.SetActive(melvator.Exp >= ExpEnergyInfo.Exp);
            LabelFullEnergy.SetActive(melvator.Energy >= ExpEnergyInfo.Energy);

            if (melvator.Exp < ExpEnergyInfo.Exp)
                {
                var ExpDiff = ExpEnergyInfo.Exp - melvator.Exp;
                var ValueA = SettingData.GetSettingValueAsFloat("MelvatorFullExpA", 10);
                var ValueB = SettingData.GetSettingValueAsFloat("MelvatorFullExpB", 20);

                // The price is A times the missing amount plus B. With the defaults 10 and 20 and
                // 5 exp missing, 10*5+20 = 70. The cast truncates any fraction.
                cashAmountFullExp = (int) (ValueA * ExpDiff + ValueB);
                LabelCashFullExp.text = cashAmountFullExp.ToString();
            }

            if (melvator.Energy < ExpEnergyInfo.Energy)
            {
                var EnergyDiff = ExpEnergyInfo.Energy - melvator.Energy;
                var ValueA = SettingData.GetSettingValueAsFloat("MelvatorFullEnergyA", 10);
                var ValueB = SettingData.GetSettingValueAsFloat("MelvatorFullEnergyB", 20);

                // Same formula with the energy settings; for example, 8 missing energy at the
                // defaults costs 100.
                cashAmountFullEnergy = (int) (ValueA * EnergyDiff + ValueB);
                LabelCashFullEnergy.text = cashAmountFullEnergy.ToString();
            }
        }

        public void Hide()
        {
            if (!isActive)
            {
                return;
            }

            objectId = null;
            isActive = false;
            gameObject.SetActive(false);
        }

        public void HideWithTween()
        {
            if (!isActive)
            {
                return;
            }

            // Only restarts the tween. isActive and objectId stay set until Hide.
            Tween.ResetToBeginning();
            Tween.PlayForward();
        }

        public void OnShowInfo()
        {
            // The id is saved and written back around Open, so it survives if opening the other
            // screen calls Hide on this panel.
            string tempObjectId = objectId;
            MelvatorInfoUI info = UIManager.Instance.Open<MelvatorInfoUI>();
            objectId = tempObjectId;

            if (info != null)
            {
                info.Show(tempObjectId);
            }
        }

        public void OnShowList()
        {
            FacilityModel model;
            // Needs both the user's facility record and a placed Facility with the factory data id
            // that carries a BasicObj; otherwise nothing happens.
            if (!User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out model))
            {
                return;
            }
            
            Facility targetFacility =
                Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == Define.MelvatorFactoryId).FirstOrDefault();
            
            if (targetFacility == null)
            {
                return;
            }
            
            BasicObj obj = targetFacility.GetComponent<BasicObj>();
            if (obj == null)
            {
                return;
            }
            
            // Triggers the factory's tap handling from here before the focus step below.
            obj.OnClickFromOther();
            //오브젝트 위치로 보내기
            if (model.Level >= 1)
            {
                // From facility level 1 the list under the UI manager is asked to focus this
                // melvator's slot. At level 0 the camera pans to the factory over one second
                // instead.
                string tempObjectId = objectId;
                MelvatorListUI list = UIManager.Instance.GetComponentInChildren<MelvatorListUI>();
                objectId = tempObjectId;
                if (list != null)
                {
                    list.FocusSlot(tempObjectId);
                }
            }
            else
            {
                MainCamera.Instance.MoveTo(obj.transform.position, 1.0f);
            }
        }

        public void OnLevelUp()
        {
            string tempObjectId = objectId;
            // Same save-and-restore of objectId as OnShowInfo.
            MelvatorLevelUI levelUi = UIManager.Instance.Open<MelvatorLevelUI>();
            objectId = tempObjectId;
            
            if (levelUi != null)
            {
                levelUi.Init(User.Instance.Qltons[tempObjectId], tempObjectId, null);
            }
        }
        
        public void OnFullExp()
        {
            string tempObjectId = objectId;
            // The confirm dialog receives the stored price and a callback. This panel is
            // reactivated after Open so it stays shown behind the dialog.
            MelvatorCheckCashUI ui = UIManager.Instance.Open<MelvatorCheckCashUI>();
            
            if (ui != null)
            {
                objectId = tempObjectId;
                isActive = true;
                gameObject.SetActive(true);
                //캐시 얼마 필요하고, 구매했을때 펑션을 하나 넘겨줘야함
                
                ui.Show(L.Get("Label.Cash.FullExp", true), cashAmountFullExp, new EventDelegate(this.OnFullExpContinueBuy));
            }
        }
        
        private void OnFullExpContinueBuy()
        {
            //구매하면 액션 실행해야함.
            StartCoroutine(OnFullExpCoroutine());
        }
        
        private IEnumerator OnFullExpCoroutine()
        {
            // Sends the instant full-exp action for the current objectId. The callback redraws
            // from the updated User data and refreshes this melvator's farm indicator.
            ActionHelper<ResponseBase> helper =
                new ActionHelper<ResponseBase>(
                    new MelvatorInstantFullExpAction(User.Instance.Context, objectId) {GameObject = gameObject}, false, false);

            yield return helper.StartCoroutine(response =>
            {
                SetExpEnergy();
                Farm.Farm.Instance.MelvatorManager.CheckMelvatorIndicator(objectId);

                return true;
            }, null, false);
        }
        
        
        public void OnFullEnergy()
        {
            string tempObjectId = objectId;
            // Unlike OnFullExp, the panel is reactivated here even when the dialog does not open.
            MelvatorCheckCashUI ui = UIManager.Instance.Open<MelvatorCheckCashUI>();
            objectId = tempObjectId;
            isActive = true;
            gameObject.SetActive(true);
           
            if (ui != null)
            {
                ui.Show(L.Get("Label.Cash.FullEnergy", true), cashAmountFullEnergy, new EventDelegate(this.OnFullEnergyContinueBuy));
            }
        }
        
        private void OnFullEnergyContinueBuy()
        {
            //구매하면 액션 실행해야함.
            StartCoroutine(OnFullEnergyCoroutine());
        }
        
        private IEnumerator OnFullEnergyCoroutine()
        {
            // Same flow as the exp purchase, with the full-energy action.
            ActionHelper<ResponseBase> helper =
                new ActionHelper<ResponseBase>(
                    new MelvatorInstantFullEnergyAction(User.Instance.Context, objectId) {GameObject = gameObject}, false, false);

            yield return helper.StartCoroutine(response =>
            {
                SetExpEnergy();
                Farm.Farm.Instance.MelvatorManager.CheckMelvatorIndicator(objectId);

                return true;
            }, null, false);
        }
    }
}
