/*
 * Shows a temporary banner for a completed daily or main achievement, with a medal that matches
 * its level and a sound. The static Show instantiates the prefab under the UI manager and sets the
 * id and type. Start, which Unity runs later, reads them to fill the labels and medals. OpenUI
 * jumps to the achievement screen for that type, and OnFinish just removes the banner. Every exit
 * path of OpenUI, and OnFinish, destroys this object.
 */
using UnityEngine;
using Melvator.Util;
using Melvator.Types;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.Tutorial;

namespace Melvator.UI.Screen
{
    public class AchievementCompleteUI : MonoBehaviour
    {
        public UILabel labelComplete;
        public UILabel labelTitle;
        public UISprite[] medals;
        public UITweener tweenScale;

        public string AchievementId;
        public AchievementType AchievementType;

        void Start()
        {
            UIHelper.ChangeFont(gameObject);

            if (AchievementType == AchievementType.Daily)
            {
                if (null != labelComplete)
                    labelComplete.text = string.Format("{0} {1}", L.Get("AchievementDaily"), L.Get("Complete"));

                // {업적명}이 표시되는 부분
                if (null != labelTitle)
                    labelTitle.text = L.Get(string.Format("AchievementDaily.Title.{0}", AchievementId));

                if (medals != null)
				{
                    // Levels map to medals: 2 is silver, 3 or more is gold, and anything else,
                    // including 1, is copper.
                    var achievement = User.Instance.GetAchievementDaily(AchievementId);
                    string spriteName = "medal_copper_00";
                    
					if (achievement.Level == 2)
                        spriteName = "medal_silver_00";
                    else if (achievement.Level >= 3)
                        spriteName = "medal_gold_00";

                    for (int i = 0; i < medals.Length; ++i)
                        medals[i].spriteName = spriteName;
				}
            }
            else if (AchievementType == AchievementType.Main)
            {
                if (null != labelComplete)
                    labelComplete.text = string.Format("{0} {1}", L.Get("Achievement"), L.Get("Complete"));

                // {업적명}이 표시되는 부분
                if (null != labelTitle)
                    labelTitle.text = L.Get(string.Format("Achievement.Title.{0}", AchievementId));

                if (medals != null)
				{
                    // The main branch applies the same level-to-medal rule to the main achievement
                    // record.
                    var achievement = User.Instance.GetAchievement(AchievementId);
                    string spriteName = "medal_copper_00";
                    
					if (achievement.Level == 2)
                        spriteName = "medal_silver_00";
                    else if (achievement.Level >= 3)
                        spriteName = "medal_gold_00";

                    for (int i = 0; i < medals.Length; ++i)
                        medals[i].spriteName = spriteName;
				}
            }

            SoundManager.Instance.PlaySound("achievement_clear.ogg", SoundType.E_EFFECT_TYPE);
        }

        public static void Show(string achievementId, AchievementType achievementType)
        {
            // Nothing is created unless the tutorial reports IsEnable as true.
            if (!Tutorial.Tutorial.Instance.IsEnable())
                return;

            // The prefab path is built from the class name, so renaming the class changes which
            // asset is loaded.
            GameObject prefab = Assets.Load<GameObject>(string.Format("UI/Prefab/UI/{0}.prefab", typeof(AchievementCompleteUI).Name));
            if (prefab == null)
                return;

            GameObject instance = NGUITools.AddChild(UIManager.Instance.gameObject, prefab);
            instance.name = prefab.name;

            var completeUI = instance.GetComponent<AchievementCompleteUI>();
            if (null == completeUI)
            {
                // An instance without this component is removed at once rather than left behind as
                // an empty child.
                Destroy(instance);
                return;
            }

            // These are set right after AddChild, before Start has run, so Start sees these
            // values.
            completeUI.AchievementId = achievementId;
            completeUI.AchievementType = achievementType;
        }

        public void OpenUI()
        {
            // No screen opens while visiting another farm or while in edit mode. The banner is
            // just removed.
            if (User.Instance.IsVisiting)
            {
                GameObject.Destroy(gameObject);
                return;
            }

            if (Farm.Farm.Instance.EditModeMgr != null && Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                GameObject.Destroy(gameObject);
                return;
            }

            // All other UI is closed first, so the achievement screen opens alone.
            UIManager.Instance.CloseAll();

            var ui = UIManager.Instance.Open<Large.AchievementUI>();
            if (null != ui)
            {
                ui.Show(AchievementType, true);
            }

            GameObject.Destroy(gameObject);
        }

        public void OnFinish()
        {
            GameObject.Destroy(gameObject);
        }
    }
}
