using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Farm.Gacha;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.Util;
using Melvator.UnityUtils;

namespace Melvator.UI.Medium
{
    /// <summary>
    /// Panel shown for Melvator points, offering shortcuts to the adventure, gacha, event board,
    /// weekly quest and quest board screens. Init hides or disables buttons according to mode and
    /// unlock state. Each click handler closes every open UI, moves the main camera to the related
    /// object where there is one, and then opens the target screen. The private checks decide
    /// unlock or activity state from user level, settings and user data.
    /// </summary>
    public class MelvatorPointInfoUI : UIBase
    {
        public UILabel LabelTitle;
        public UIButton BtnAdv;
        public UIButton BtnGacha;
        public UIButton BtnBoard;
        public UILabel BtnAdvLabel;
        public UILabel BtnGachaLabel;
        public UILabel BtnBoardLabel;
        public UISprite BoardIcon;
        public UISprite BoardBg;
        public UILabel BoardDisableLabel;
        public Transform BoardLabel;
        /// <summary>
        /// Background tint for the disabled board button; the three-value Color constructor sets
        /// alpha to 1.
        /// </summary>
        private static readonly Color Gray = new Color(0.933f, 0.913f, 0.86f);

        public void Init()
        {
            // 来訪モード時は以下は非表示
            if (User.Instance.IsVisiting || Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                this.BtnAdv.gameObject.SetActive(false);
                this.BtnGacha.gameObject.SetActive(false);
                this.BtnBoard.gameObject.SetActive(false);
            }

            // 未解放は押せないようにしてアイコンを色をくすませる
            if (this.BtnAdv != null && this.BtnAdvLabel != null && !IsAdvAirshipActive())
            {
                this.BtnAdv.isEnabled = false;
                this.BtnAdvLabel.effectColor = ConstButtonColor.labelOutlineDisabledYellow;
            }

            // 鉱山未解放は掲示板を押せないようにする
            FacilityModel val;
            // The board needs the mine facility at level 1 or above.
            var hasMine = User.Instance.IsFacilityExist(Define.MineId, out val) && !(val.Level < 1);
            if (this.BtnBoard != null && !hasMine)
            {
                this.BtnBoard.isEnabled = false;
                if (this.BoardIcon != null)
                {
                    this.BoardIcon.alpha = 0.3f;
                }
                if (this.BoardBg != null)
                {
                    this.BoardBg.color = Gray;
                }
                if (this.BoardLabel != null)
                {
                    // localPosition is a struct, so it is copied, changed and written back to move
                    // the label to y = 11.
                    var localPosition = this.BoardLabel.localPosition;
                    localPosition.y = 11f;
                    this.BoardLabel.localPosition = localPosition;
                }
                if (this.BoardDisableLabel != null)
                {
                    this.BoardDisableLabel.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// 閉じるボタンクリック時の処理.
        /// </summary>
        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// 全てのUIを閉じる
        /// </summary>
        public void OnCloseAll()
        {
            UIManager.Instance.CloseAll();
        }

        public void NotEnough()
        {
            // Only the title text changes; the buttons keep the state set by Init.
            this.LabelTitle.text = L.Get("Title.NotEnoughMelvatorPoint");
        }

        /// <summary>
        /// 殿堂入りアドベンチャー画面を開く
        /// </summary>
        public void OnClickAdv()
        {
            // Everything is closed before the camera moves, so the screen opened next is the only
            // one open.
            this.OnCloseAll();

            MainCamera.Instance.MoveTo(Farm.Farm.Instance.AdvManager.AdvDock.transform.position);
            if (User.Instance.AdvQuest.IsInProgress())
            {
                // 進行中
                UIManager.Instance.Open<AdvMainUI>();
            }
            else
            {
                // 出撃待機中
                UIManager.Instance.Open<AdvWaitUI>();
            }
        }

        /// <summary>
        /// イベント画面を開く
        /// </summary>
        public void OnClickEvent()
        {
            this.OnCloseAll();
            MainCamera.Instance.MoveTo(Farm.Farm.Instance.EventBoard.transform.position);

            Farm.Farm.Instance.EventBoard.OnClick();
        }

        /// <summary>
        /// ガチャ画面を開く
        /// </summary>
        public void OnClickGacha()
        {
            this.OnCloseAll();

            GachaManager val = Farm.Farm.Instance.GachaManager;
            if (val != null && val.Npc != null)
            {
                MainCamera.Instance.MoveTo(val.Npc.transform.position);
            }

            // ガチャがプレイできるレベルか
            int unlockLevel = CommonHelper.GetUnlockLevel(Define.GachaId);
            // Below the unlock level, only a floating message with the required level appears; the
            // camera has already moved by then.
            if (User.Instance.Info.Level < unlockLevel)
            {
                Screen.FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", unlockLevel));
                return;
            }

            UIManager.Instance.Open<GachaUI>();
        }

        /// <summary>
        /// 週刊クエスト画面を開く
        /// </summary>
        public void OnClickWeeklyQuest()
        {
            this.OnCloseAll();
            UIManager.Instance.Open<EventQuestWeeklyUI>();
        }

        /// <summary>
        /// クエスト掲示板画面を開く
        /// </summary>
        public void OnClickBoard()
        {
            this.OnCloseAll();

            MainCamera.Instance.MoveTo(Farm.Farm.Instance.Board.transform.position);
            var ui = Farm.Farm.Instance.Board.GetComponent<UIFacility>();
            // Calls OnPress(true) and then OnClick on the board's UIFacility, the order in which a
            // tap delivers them.
            ui.OnPress(true);
            ui.OnClick();
        }



        /// <summary>
        /// イベントが発生しているか.
        /// </summary>
        /// <returns><c>true</c>, if event is active, <c>false</c> otherwise.</returns>
        private bool IsEventActive()
        {
            // Any one of these three conditions makes the event count as inactive.
            if (User.Instance.HarvestInfo == null || User.Instance.HarvestInfo.State == Struct.EventState.Inactive || User.Instance.CurrentHarvest == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 週刊クエストが始まっているか
        /// </summary>
        /// <returns><c>true</c>, if event is active, <c>false</c> otherwise.</returns>
        private bool IsWeeklyQuestActive()
        {
            // レベル確認
            int unlock = SettingData.GetSettingValueAsInteger("DailyQuestIconShowLevel", 4);
            // The threshold comes from the DailyQuestIconShowLevel setting, read with 4 as the
            // second argument. Below it, the weekly quest counts as not started.
            if (User.Instance.Info.Level < unlock)
            {
                return false;
            }
            // 報酬受け取り済チェック
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            // Missing quest data or an already received reward both count as inactive.
            if (info == null || info.RewardReceived)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 殿堂入りアドベンチャーが出撃可能状態になっているか
        /// </summary>
        /// <returns><c>true</c>, if event is active, <c>false</c> otherwise.</returns>
        private bool IsAdvAirshipActive()
        {
            // 訪問者モードでは押せない
            if (User.Instance.IsVisiting || Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                return false;
            }

            // レベル確認
            int unlockLevel = SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14);
            // The threshold comes from the AdvUnlockLevel setting, read with 14 as the second
            // argument. After the level check, the dock repair must also be complete and the quest
            // data present.
            if (User.Instance.Info.Level < unlockLevel)
            {
                return false;
            }

            // 修理完了チェック
            if (!User.Instance.AdvDockRepiarIsComplete)
            {
                return false;
            }

            if (User.Instance.AdvQuest == null)
            {
                return false;
            }

            return true;
        }
    }
}
