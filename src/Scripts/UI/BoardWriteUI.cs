/*
 * Lets the user write a short message on the private board of the farm being shown and posts it to
 * the server. SetInfo must be called first with the board screen and the last known entry id.
 * OnChatChange cleans the input and updates the length counter. OnWrite starts a coroutine that
 * sends the write action. On success the board screen refreshes and this popup closes; on failure
 * only the loading indicator is hidden, so the user can try again.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using System.Collections;

using Melvator.Types;
using Melvator.Action;
using Melvator.Response;
using Melvator.GameAction.Board;
using Melvator.GameAction.Friend;
using Melvator.Farm;
using Melvator.UI.Large;

namespace Melvator.UI.small
{
    public class BoardWriteUI : UIBase
    {
        private const int ChatMaxLength = 50;

        public UILabel LabelTitle;

        public UILabel LabelInputChat;
        public UIInput InputChat;
        public UILabel LabelChatLength;

        public UILabel LabelWarning;

        public UILabel LabelBtnWrite;

        public GameObject CheckSecret;

        public delegate void Callback(string value);

        BoardUI ui = null;
        /// <summary>
        /// Forwarded unchanged in the write request, whose response is a board list.
        /// </summary>
        long lastId = 0;

        public void SetInfo(BoardUI ui, long lastId)
        {
            this.ui = ui;
            this.lastId = lastId;

            // The secret toggle is offered only when the feature flag is on and the user is
            // visiting a farm.
            CheckSecret.SetActive(SystemOption.OpenWriteAsSecretFeature && User.Instance.IsVisiting);
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        public void OnChatChange()
        {
            // Newlines and emoji are stripped on every change, so the counter, for example
            // "12/50", counts the cleaned text.
            InputChat.value = InputChat.value.Replace("\n", string.Empty);
            InputChat.value = StringHelper.RemoveEmoji(InputChat.value);
            LabelChatLength.text = string.Format("{0}/{1}", InputChat.value.Length, ChatMaxLength);
        }

        bool isWriting = false;

        public void OnWrite()
        {
            // Empty text or text over 50 characters is ignored, and isWriting blocks a second
            // request while one is in flight.
            if (isWriting || string.IsNullOrEmpty(InputChat.value) || InputChat.value.Length > ChatMaxLength) return;
            isWriting = true;
            StartCoroutine(OnWriteAsync());
        }

        IEnumerator OnWriteAsync()
        {
            UIManager.Instance.ShowIndicator();
            // The text is trimmed only here; the length check in OnWrite uses the untrimmed value.
            string text = InputChat.value.Trim();
            string receiverUserId = User.Instance.CurrentFarmUser.UserId;
            PrivateBoardType type = isSecret ? PrivateBoardType.Hidden : PrivateBoardType.Normal;
            ActionHelper<ResponseBoardList> helper = new ActionHelper<ResponseBoardList>(new PrivateBoardWriteAction(User.Instance.Context, receiverUserId, text, lastId, type) { GameObject = gameObject });
            yield return helper.StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();
                ui.OnBoardRefresh();
                OnClose();
                return true;
            },
            response =>
            {
                UIManager.Instance.HideIndicator();
                return false;
            });
            // Reset after either outcome so the write button works again.
            isWriting = false;
        }
        
        bool isSecret = false;
        public void OnCheckSecretChanged(GameObject obj)
        {
            isSecret = obj.GetComponent<UIToggle>().value;
        }
    }
}
