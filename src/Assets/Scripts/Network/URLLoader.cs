using System.Collections;
using Melvator.GameAction;
using Melvator.Response;

namespace Melvator.Network
{
    /// <summary>
    /// Sends one action through the queue and waits for its response; the caller dequeues it after.
    /// Used before a session exists (Login, FirstSync).
    /// </summary>
    public class URLLoader<T> where T : ResponseBase
    {
        private readonly ActionBase action;

        public URLLoader(ActionBase action)
        {
            this.action = action;
        }

        public T response { get; private set; }

        public IEnumerator Load()
        {
            var request = NetworkBehaviour.Instance.Enqueue(this.action, typeof(T));
            while (!request.IsDone)
            {
                yield return null;
            }
            this.response = request.Response as T;
        }
    }
}
