using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Melvator.Attribute;
using Melvator.GameAction;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.small;

namespace Melvator.Action
{
    /// <summary>
    /// Runs a game action for the client: the rule locally and the request to the server.
    /// An action whose Execute runs only on the server ([RunOnServer(EmptyClient)], or a rule that answers RunOnServer)
    /// waits for the server's response.
    /// Any other action applies its rule locally: at once when runLocal is set (the server's answer then goes to
    /// ServerCallback), or after the server has confirmed it.
    /// </summary>
    public class ActionHelper<T> where T : ResponseBase
    {
        private readonly bool useWaitCursor;
        private readonly bool runLocal;
        private readonly bool useAlert;
        private readonly bool showMessageWhenError;
        private bool isDone;

        public ActionHelper(ActionBase action, bool useWaitCursor = true, bool runLocal = true, bool useAlert = true, bool showMessageWhenError = true)
        {
            this.Action = action;
            this.useWaitCursor = useWaitCursor;
            this.runLocal = runLocal;
            this.useAlert = useAlert;
            this.showMessageWhenError = showMessageWhenError;
        }

        public ActionBase Action { get; private set; }

        /// <summary>
        /// The response that the callbacks got.
        /// </summary>
        public T Response { get; private set; }

        /// <summary>
        /// Called with the server's response of an action that ran locally first.
        /// </summary>
        public System.Action<T> ServerCallback { get; set; }

        /// <summary>
        /// Runs the action; onOk or onError gets the response. onError returns true when it has handled the error,
        /// else the standard message for the result is shown. With localUI the screen is locked while waiting.
        /// </summary>
        /// <remarks>
        /// It starts at once (a caller may leave it running); the enumerator that it answers waits until it has finished.
        /// </remarks>
        public IEnumerator StartCoroutine(Func<T, bool> onOk = null, Func<T, bool> onError = null, bool localUI = true)
        {
            this.isDone = false;
            NetworkBehaviour.Instance.StartCoroutine(this.RunToEnd(onOk, onError, localUI));
            return this.WaitUntilDone();
        }

        /// <summary>
        /// The same, with the callbacks typed as the response type that the caller names.
        /// </summary>
        public IEnumerator StartCoroutine<TResponse>(Func<TResponse, bool> onOk = null, Func<TResponse, bool> onError = null, bool localUI = true) where TResponse : T
        {
            return this.StartCoroutine(
                onOk == null ? (Func<T, bool>)null : response => onOk((TResponse)response),
                onError == null ? (Func<T, bool>)null : response => onError((TResponse)response),
                localUI);
        }

        private IEnumerator WaitUntilDone()
        {
            while (!this.isDone)
            {
                yield return null;
            }
        }

        private IEnumerator RunToEnd(Func<T, bool> onOk, Func<T, bool> onError, bool localUI)
        {
            yield return this.Run(onOk, onError, localUI);
            this.isDone = true;
        }

        private IEnumerator Run(Func<T, bool> onOk, Func<T, bool> onError, bool localUI)
        {
            MethodInfo execute = this.Action.GetType().GetMethod("Execute", Type.EmptyTypes);
            RunOnServerAttribute runOnServer = execute.GetCustomAttribute<RunOnServerAttribute>();

            T local = null;
            if (runOnServer == null)
            {
                if (this.runLocal)
                {
                    local = this.ToResponse(this.Action.ExecuteLocal());
                    // RunOnServer: the rule is the server's, as with [RunOnServer]
                    local = local.Result == ResultType.RunOnServer ? null : local;
                }
            }
            else if (runOnServer.Type != RunOnServerType.EmptyClient)
            {
                // the client's part of the rule; RunOnServer when the rest is the server's
                T prepared = this.ToResponse(this.Action.Execute());
                if (prepared.Result != ResultType.RunOnServer)
                {
                    local = prepared;
                }
            }

            if (local != null)
            {
                this.Finish(local, onOk, onError);
                this.isDone = true;
                if (local.IsError())
                {
                    yield break;
                }
                var sent = NetworkBehaviour.Instance.Enqueue(this.Action, typeof(T));
                while (!sent.IsDone)
                {
                    yield return null;
                }
                NetworkBehaviour.Instance.Dequeue();
                this.OnServerResponse((T)sent.Response, onError);
                yield break;
            }

            bool isLocked = localUI && this.useWaitCursor;
            if (isLocked)
            {
                NetworkLoadingIndicator.Show();
            }
            var request = NetworkBehaviour.Instance.Enqueue(this.Action, typeof(T));
            while (!request.IsDone)
            {
                yield return null;
            }
            NetworkBehaviour.Instance.Dequeue();
            if (isLocked)
            {
                NetworkLoadingIndicator.Hide();
            }

            T response = (T)request.Response;
            if (this.ServerCallback != null)
            {
                this.ServerCallback(response);
            }
            if (runOnServer == null && !response.IsError())
            {
                // the server has confirmed: the rule now changes the client's copy of the user (unless the rule is the server's)
                T confirmed = this.ToResponse(this.Action.ExecuteLocal());
                response = confirmed.Result == ResultType.RunOnServer ? response : confirmed;
            }
            this.Finish(response, onOk, onError);
        }

        private T ToResponse(ResponseBase response)
        {
            T typed = response as T;
            if (typed == null)
            {
                // a bare result (return ResultType.X) in the response type that the caller reads
                typed = (T)NetworkBehaviour.CreateResponse(typeof(T), response.Result);
            }
            return typed;
        }

        // The server's answer to a rule that has run locally: an error goes to onError (which may undo the local change).
        private void OnServerResponse(T response, Func<T, bool> onError)
        {
            if (this.ServerCallback != null)
            {
                this.ServerCallback(response);
            }
            if (response.IsError())
            {
                this.Response = response;
                if (onError == null || !onError(response))
                {
                    this.ShowError(response);
                }
            }
        }

        private void Finish(T response, Func<T, bool> onOk, Func<T, bool> onError)
        {
            this.Response = response;
            if (!response.IsError())
            {
                if (onOk != null)
                {
                    onOk(response);
                }
                return;
            }

            bool handled = onError != null && onError(response);
            if (!handled)
            {
                this.ShowError(response);
            }
        }

        private void ShowError(T response)
        {
            bool isNetworkError = response.Result == ResultType.NetworkException || response.Result == ResultType.NetworkDisabled;
            if (isNetworkError ? !this.useAlert : !this.showMessageWhenError)
            {
                return;
            }
            if (NetworkBehaviour.Instance.IsShowErrorPopup)
            {
                return;
            }

            NetworkBehaviour.Instance.IsShowErrorPopup = true;
            string key = string.Format("ResultType.{0}", response.Result);
            CommonUI.Show(L.Get(key, true), L.Get(key + ".Text", true));
        }
    }

    public static class ActionHelper
    {
        /// <summary>
        /// Drops the requests that wait in the queue (before a reconnect or a new login).
        /// </summary>
        public static void Clear()
        {
            NetworkBehaviour.Instance.Clear();
            NetworkLoadingIndicator.Clear();
        }
    }
}
