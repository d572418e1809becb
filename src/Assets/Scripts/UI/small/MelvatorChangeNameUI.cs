/*
 * Dialog for renaming one entry in User.Instance.Qltons, chosen by the object id given to Init.
 * Input is cleaned as it changes, checked on submit, and sent to the server by a coroutine. The
 * local name is updated, the caller's callback run and the dialog closed only on success.
 */
using System;
using System.Collections;
using Melvator.Action;
using Melvator.GameAction.ShopMelvator;
using Melvator.Response;
using Melvator.Types;
using Melvator.Data;
using Melvator.Farm;

namespace Melvator.UI.small
{
    public class MelvatorChangeNameUI : UIBase
    {
        const int ChatMaxLength = 7;

        public UILabel LabelInputChat;
        public UIInput InputChat;
        public UILabel LabelChatLength;

        private EventDelegate callback;
        private string objectId;
        private int index;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void Init(string objectId, EventDelegate callback)
        {
            this.objectId = objectId;
            this.callback = callback;
        }

        public void OnChatChange ()
        {
            // Newlines and emoji are stripped on every change, and the counter shows the cleaned
            // length against the limit of 7.
            InputChat.value = InputChat.value.Replace("\n", string.Empty);
            InputChat.value = StringHelper.RemoveEmoji(InputChat.value);
            LabelChatLength.text = String.Format ("{0}/{1}", InputChat.value.Length, ChatMaxLength);
        }

        public void OnSubmit()
        {
            // Empty or over-length input is ignored. The length check runs before Trim, so
            // surrounding spaces count toward the limit, and a name equal to the current one sends
            // no request.
            if(string.IsNullOrEmpty(InputChat.value) || InputChat.value.Length > ChatMaxLength)
                return;

            var str = InputChat.value.Trim();
            var melvatorModel = User.Instance.Qltons[objectId];
            
            if(melvatorModel.Name == str)
                return;

            // The indicator shown here is hidden in both response handlers below.
            UIManager.Instance.ShowIndicator();
            StartCoroutine (OnSubmitCoroutine(str));
        }

        private IEnumerator OnSubmitCoroutine (string text)
        {
            var helper = new ActionHelper<ResponseBase> (new MelvatorNameSubmitAction (User.Instance.Context, objectId, text) {
                GameObject = gameObject,
            });

            yield return helper.StartCoroutine ((response) => {
                UIManager.Instance.HideIndicator ();

                User.Instance.Qltons [objectId].Name = text;

                if (callback != null) {
                    callback.Execute ();
                }
                OnClose ();

                return true;
            }, (response) => {
                UIManager.Instance.HideIndicator ();

                // A duplicate name or a too-low level each shows its own alert and returns true;
                // any other failure result returns false.
                if(response.Result == ResultType.DuplicateName) {
                    var ui = UIManager.Instance.Open<AlertUI>();
                    if (ui != null) {
                        ui.Show (L.Get("Melvator.Name.Duplicate"));
                    }
                    return true;
                }

                if (response.Result == ResultType.UnlockLevel) {
                    // The level in the message comes from the MelvatorChangeNameMinLevel setting,
                    // falling back to 3.
                    int minLevel = SettingData.GetSettingValueAsInteger("MelvatorChangeNameMinLevel", 3);
                    string desc = L.Format("Limit.Change.Name", minLevel);

                    UIManager.Instance.Open<AlertUI>().Show(desc);
                    return true;
                }
                return false;
            });
        }
    }
}
