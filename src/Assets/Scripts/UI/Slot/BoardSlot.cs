/*
 * Renders one entry of a message board list and handles the actions a user can take on it. Init
 * stores the row index, the last-row flag, the board entry and the owning BoardUI. It then picks
 * the name, text, text position and icons from the entry type and from whether the viewer may see
 * a secret entry. Drag and press handlers on the first and last rows turn a vertical pull past a
 * threshold into a reload through the owning BoardUI. Notice toggling and deletion first ask for
 * confirmation in a dialog, then run a server action coroutine whose success callback tells the
 * BoardUI to update its list.
 */
using System.Collections;

using UnityEngine;

using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.GameAction.Board;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.Util;

namespace Melvator.UI.Slot
{
    public class BoardSlot : ScrollListItem
    {
        /// <summary>
        /// Row position set by Init; after a successful delete it is passed back to the BoardUI's
        /// RemoveArticle.
        /// </summary>
        private int index;
        /// <summary>
        /// Marks the final row. Besides the row at Index 0, it is the only row that reacts to
        /// drags, and releasing it after an upward pull calls LoadData(false).
        /// </summary>
        private bool isLast;
        private BoardInfo boardInfo;
        /// <summary>
        /// Sender profile shown in the slot. It is replaced by one built from the current user when
        /// the entry is the user's own. It may be null, which leads to the "Unknown" name and
        /// hidden secret names.
        /// </summary>
        private UserPartInfo userInfo;
        private BoardUI ui;

        public GameObject ProfileObject;
        public UIButton ProfileBtn;
        public GameObject friend;
        public UILabel labelName;
        public UILabel labelText;
        public UILabel labelTime;
        public UIButton btnDel;
        public UILabel labelLoading;
        public LoadingSpin spin;
        public GameObject SecretIcon;

        public GameObject DefaultLabelTextPosition;
        public GameObject SecretLabelTextPosition;
        public GameObject NoticeBg;
        public GameObject BtnNoticeRegister;
        public GameObject BtnNoticeRemove;


        /// <summary>
        /// Threshold for the accumulated vertical drag. A y below -40 shows the loading label and,
        /// when released on row 0, reloads. On the last row, a y above 40 on release loads with
        /// LoadData(false).
        /// </summary>
        private readonly float RefreshDelta = -40;
        /// <summary>
        /// Local offset of the loading label while it is shown; it goes back to zero when the label
        /// is hidden.
        /// </summary>
        private readonly Vector3 RefreshPosition = new Vector3(0, 90, 0);
        /// <summary>
        /// Sum of drag deltas since the last press; OnPress resets it when the press begins.
        /// </summary>
        private Vector2 dragDelta = Vector2.zero;

        private static readonly string NoticeTextLKey = "PrivateBoard.NoticeText";
        private static readonly Color DefaultNameColor = new Color(0.835294f, 0.486274f, 0.2196078f);
        /// <summary>
        /// Name color for secret entries; notice and normal entries use DefaultNameColor.
        /// </summary>
        private static readonly Color SecretNameColor = new Color(0.0f, 0.635294f, 1.0f);

        public delegate void Callback(int value);

        /// <summary>
        /// True when the board owner is viewing, when the entry is not secret, or when the viewer
        /// wrote it. It stays false until Init has set ui and boardInfo. For example, a visitor
        /// reading someone else's secret entry gets false and sees a masked name.
        /// </summary>
        private bool IsViewable
        {
            get
            {
                if (null == ui || null == boardInfo)
                {
                    return false;
                }

                return (ui.IsMyBoard || boardInfo.Type != PrivateBoardType.Secret ||
                        boardInfo.SenderUserId == User.Instance.UserId);
            }
        }

        private UISprite bgSprite;

        public void Init(int index, bool isLast, BoardInfo board, UserPartInfo user, BoardUI ui)
        {
            this.index = index;
            this.isLast = isLast;

            boardInfo = board;
            this.ui = ui;

            // Own entries use a fresh UserPartInfo from the current user instead of the passed-in
            // user.
            bool isOwn = boardInfo.SenderUserId == User.Instance.UserId;
            userInfo = isOwn
                           ? new UserPartInfo(User.Instance, true)
                           : user;

            // Age of the entry in seconds, clamped at 0 so a creation time ahead of the local
            // clock shows 0 instead of a negative age; now 1000 and created 940 gives 60.
            long timestamp = Timer.GetTimestamp();
            long documentTimestamp = Timer.GetTimestampFromUtcDateTime(board.CreatedAt);
            int delta = Mathf.Max(0, (int) (timestamp - documentTimestamp));

            bool isNowFriend = User.Instance.Follows.Contains(board.SenderUserId);

            friend.SetActive(isNowFriend);

            // The profile URL is blanked when the entry is not viewable, so a hidden secret sender
            // shows no picture, while the user id is still passed.
            string url = (null != userInfo && IsViewable) ? userInfo.ProfileUrl : string.Empty;
            string uid = (null != userInfo) ? userInfo.UserId : string.Empty;
            bool canDown = null != userInfo && userInfo.IsProvideUserInfo;
            Profile.SetProfile(this, ProfileObject, url, uid, canDown);

            string userName = (null != userInfo)
                                  ? (string.Format("{0} ({1})", userInfo.Name, userInfo.Level))
                                  : L.Get("Unknown");
            // Only the board owner, on entries they wrote, gets notice buttons: Register for
            // Normal entries and Remove for Notice entries.
            bool canSetNotice = ui.IsMyBoard && isOwn;


            if (BtnNoticeRegister != null)
            {
                BtnNoticeRegister.SetActive(canSetNotice && PrivateBoardType.Normal == board.Type);
            }

            if (BtnNoticeRemove != null)
            {
                BtnNoticeRemove.SetActive(canSetNotice && PrivateBoardType.Notice == board.Type);
            }


            switch (board.Type)
            {
                case PrivateBoardType.Notice:
                    labelName.text = L.Format(NoticeTextLKey, userName);
                    labelName.color = DefaultNameColor;
                    labelName.gameObject.SetActive(true);
                    labelText.text = board.Text;
                    labelText.gameObject.transform.position = DefaultLabelTextPosition.transform.position;
                    labelTime.text = string.Format("{0} {1}", Timer.ToString(delta), L.Get("Ago"));
                    NoticeBg.SetActive(true);
                    SecretIcon.SetActive(false);
                    break;
                case PrivateBoardType.Secret:
                    if (null != userInfo)
                    {
                        labelName.gameObject.SetActive(true);
                        labelName.color = SecretNameColor;
                        if (IsViewable)
                        {
                            labelName.text = userName;
                            labelText.text = board.Text;
                        }
                        else
                        {
                            // The masked name keeps the first character and adds seven asterisks,
                            // so "Mel" becomes "M*******".
                            labelName.text = string.Format(
                                "{0}*******", 
                                userInfo.Name.Substring(0, 1));
                            labelText.text = L.Get("PrivateBoard.SecretText");
                        }
                    }
                    else
                    {
                        // Without sender info the name label is hidden and the secret placeholder
                        // text is shown, whether or not the entry is viewable.
                        labelName.gameObject.SetActive(false);
                        labelText.text = L.Get("PrivateBoard.SecretText");
                    }

                    labelTime.text = string.Format("{0} {1}", Timer.ToString(delta), L.Get("Ago"));
                    labelText.gameObject.transform.position = SecretLabelTextPosition.transform.position;
                    NoticeBg.SetActive(false);
                    SecretIcon.SetActive(true);
                    break;
                case PrivateBoardType.Normal:
                // Any type not listed above is rendered like a Normal entry.
                default:
                    labelName.text = userName;
                    labelName.color = DefaultNameColor;
                    labelName.gameObject.SetActive(true);
                    labelText.text = board.Text;
                    labelText.gameObject.transform.position = DefaultLabelTextPosition.transform.position;
                    labelTime.text = string.Format("{0} {1}", Timer.ToString(delta), L.Get("Ago"));
                    NoticeBg.SetActive(false);
                    SecretIcon.SetActive(false);
                    break;
            }

            // At home the delete button is shown on every entry; while visiting it is shown only
            // on entries the current user sent.
            btnDel.gameObject.SetActive(!User.Instance.IsVisiting || User.Instance.UserId == board.SenderUserId);
            // Hides the loading label and resets its offset to zero.
            SetRefreshLabel(false);
        }

        #region 새로고침

        public void SetRefreshLabel(bool active)
        {
            labelLoading.transform.localPosition = active ? RefreshPosition : Vector3.zero;
            labelLoading.gameObject.SetActive(active);
        }

        #endregion

        private void Start()
        {
            labelLoading.gameObject.SetActive(false);
        }

        #region Input EventHandler

        /// <summary>
        /// Ignores input while the BoardUI is loading and on rows that are neither first nor last.
        /// The press resets the drag sum. On release, row 0 with y below -40 calls LoadData(true),
        /// and the last row with y above 40 calls LoadData(false). When a row is both first and
        /// last, the row 0 check is tried first.
        /// </summary>
        private void OnPress(bool value)
        {
            if (ui.IsLoading)
            {
                return;
            }

            if (Index != 0 && !isLast)
            {
                return;
            }


            if (value)
            {
                dragDelta = Vector2.zero;
            }
            else if (Index == 0 && dragDelta.y < RefreshDelta)
            {
                SetRefreshLabel(false);
                StartCoroutine(ui.LoadData(true));
            }
            else if (isLast && dragDelta.y > -RefreshDelta)
            {
                SetRefreshLabel(false);
                StartCoroutine(ui.LoadData(false));
            }
            else
            {
                SetRefreshLabel(false);
            }
        }

        /// <summary>
        /// Adds each drag step to the sum and shows the loading label only while y is below -40, so
        /// an upward pull on the last row never shows it.
        /// </summary>
        private void OnDrag(Vector2 delta)
        {
            if (ui.IsLoading)
            {
                return;
            }

            if (Index != 0 && !isLast)
            {
                return;
            }

            dragDelta += delta;

            if (dragDelta.y < RefreshDelta)
            {
                SetRefreshLabel(true);
            }
            else
            {
                SetRefreshLabel(false);
            }
        }

        #endregion

        #region Public Action

        /// <summary>
        /// Does nothing when the entry is not viewable or the sender is unknown. The profile button
        /// is disabled around the Show call. Player info opens only while visiting or for another
        /// user's entry, so the user's own entry at home opens nothing.
        /// </summary>
        public void OnClickPlayerInfo()
        {
            if (!IsViewable || null == userInfo)
            {
                return;
            }

            if (null != ProfileBtn)
            {
                ProfileBtn.enabled = false;
            }

            if (User.Instance.IsVisiting || userInfo.UserId != User.Instance.UserId)
            {
                PlayerInfoUI.Show(userInfo);
            }

            if (null != ProfileBtn)
            {
                ProfileBtn.enabled = true;
            }
        }

        /// <summary>
        /// The local ui here is the dialog and hides the BoardUI field. On OK the entry's type is
        /// flipped between Notice and Normal locally before UpdateAsync sends boardInfo to the
        /// server.
        /// </summary>
        public void ShowNoticeSettingUI()
        {
            var ui = UIManager.Instance.Open<ConfirmUI>();
            if (null != ui)
            {
                ui.Text = boardInfo.Type == PrivateBoardType.Notice
                              ? L.Get("Board.ResetNotice")
                              : L.Get("Board.SetNotice");
                ui.OkText = L.Get("Btn.Yes");
                ui.CancelText = L.Get("Btn.No");
                ui.okCallback = new EventDelegate(() =>
                    {
                        boardInfo.Type = (boardInfo.Type == PrivateBoardType.Notice)
                                             ? PrivateBoardType.Normal
                                             : PrivateBoardType.Notice;
                        StartCoroutine(UpdateAsync());
                    });
            }
        }

        /// <summary>
        /// The confirmation dialog shows the entry text above the delete prompt, and Remove runs
        /// only from its confirm callback.
        /// </summary>
        public void OnRemove()
        {
            string title = L.Get("Title.BoardRemove");
            string message = string.Format("{0}\n\n{1}", boardInfo.Text, L.Get("Confirm.Delete"));
            CommonUI.Show(title, message,
                          new EventDelegate(Remove));
        }

        public void Remove()
        {
            StartCoroutine(RemoveAsync());
        }

        /// <summary>
        /// The delete is sent for the user whose farm is currently loaded. The indicator is hidden
        /// in both the success and failure callbacks, and only success removes this row from the
        /// BoardUI by index.
        /// </summary>
        private IEnumerator RemoveAsync()
        {
            UIManager.Instance.ShowIndicator();

            var receiverUserId = User.Instance.CurrentFarmUser.UserId;

            var helper =
                new ActionHelper<ResponseBase>(
                    new PrivateBoardRemoveAction(User.Instance.Context, receiverUserId, boardInfo.Id)
                        {
                            GameObject = gameObject
                        },
                    false, false);

            yield return helper.StartCoroutine(
                response =>
                    {
                        UIManager.Instance.HideIndicator();

                        ui.RemoveArticle(index);
                        
                        return true;
                    },
                response =>
                    {
                        UIManager.Instance.HideIndicator();
                        return false;
                    },
                false);
        }

        /// <summary>
        /// Sends the already flipped boardInfo. On success the BoardUI's ChangeNotice receives it,
        /// and the indicator is hidden on either outcome.
        /// </summary>
        private IEnumerator UpdateAsync()
        {
            UIManager.Instance.ShowIndicator();

            var helper =
                new ActionHelper<ResponseBoardList>(
                    new PrivateBoardUpdateAction(User.Instance.Context, boardInfo)
                        {
                            GameObject = gameObject
                        },
                    false, false);

            yield return helper.StartCoroutine(
                response =>
                    {
                        UIManager.Instance.HideIndicator();

                        ui.ChangeNotice(boardInfo);

                        return true;
                    },
                response =>
                    {
                        UIManager.Instance.HideIndicator();
                        return false;
                    },
                false);
        }

        #endregion
    }
}
