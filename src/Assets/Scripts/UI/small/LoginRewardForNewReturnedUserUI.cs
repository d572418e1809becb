/*
 * Login reward popup for new and returned users. It sets up its own slots, passing DisableEffect
 * through, and picks the title and description by reward type. On the first day of a returned-user
 * cycle it may play a story first. The claim animation is not started here; PlayTweenIcon starts
 * it through the base class's WaitTweenIcon.
 */
using System;
using UnityEngine;
using Melvator.Data;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.Farm;

namespace Melvator.UI.small
{
    public class LoginRewardForNewReturnedUserUI : LoginRewardUI
    {
        public UILabel LabelTitle;
        public UILabel LabelDesc;

        private void Start()
        {
            // idx is the 0-based day within a 7-day cycle. For example, day 8 gives (8-1)%7 = 0.
            int idx = (User.Instance.LoginRewardDay - 1) % 7;
            var storyKey = String.Format("Story.LoginReward.{0}.1", User.Instance.LoginRewardType);

            if (idx == 0 && User.Instance.LoginRewardType == LoginRewardType.ReturnedUser && !DisableEffect)
            {
                // The PlayerPrefs flag alternates. When it is unset, it is set and the story runs;
                // this closes the popup and pushes a new instance. That instance finds the flag
                // set, clears it and shows the rewards, so the story plays again on the next
                // visit.
                if(PlayerPrefs.GetInt(storyKey, 0) == 0)
                {
                    PlayerPrefs.SetInt(storyKey, 1);
                    ShowStory(storyKey);
                    return;
                } else
                {
                    PlayerPrefs.SetInt(storyKey, 0);
                }
            }

            if (User.Instance.LoginRewardType == LoginRewardType.NewUser)
            {
                LabelTitle.text = L.Get("LoginReward.NewUser.Title");
                LabelDesc.text = L.Get("LoginReward.Desc.New");
            }
            else if (User.Instance.LoginRewardType == LoginRewardType.ReturnedUser)
            {
                LabelTitle.text = L.Get("LoginReward.ReturnedUser.Title");
                LabelDesc.text = L.Get("LoginReward.Desc.Returned");
            }

            var dataList = ConstData.Instance.LoginReward.FindAll(x => x.LoginRewardType == User.Instance.LoginRewardType);
            foreach (var data in dataList)
            {
                int index = data.Day - 1;
                this.Slot[index].Init(index, data, DisableEffect);
            }

            if(Btn != null)
            {
                Btn.gameObject.SetActive(DisableEffect);
            }
        }

        void ShowStory(string key)
        {
            UIManager.Instance.Close(this);

            var ui = UIManager.Instance.Open<StoryUI>();
            if(ui != null)
            {
                ui.Show(key);
            }

            UIManager.Instance.Push<LoginRewardForNewReturnedUserUI>();
        }

        public void PlayTweenIcon()
        {
            int idx = (User.Instance.LoginRewardDay - 1) % 7;
            StartCoroutine(WaitTweenIcon(idx));
        }
    }
}
