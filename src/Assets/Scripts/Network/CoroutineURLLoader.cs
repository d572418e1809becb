using System.Collections;
using LanneRo.Convert;
using UnityEngine;

namespace Melvator.Network
{
    /// <summary>
    /// A plain GET of a JSON document (the app and server configs).
    /// </summary>
    public class CoroutineURLLoader
    {
        private readonly string url;
        private WWW www;

        public CoroutineURLLoader(string url)
        {
            this.url = url;
        }

        public IEnumerator Load()
        {
            this.www = new WWW(this.url);
            yield return this.www;
        }

        public bool Success()
        {
            return this.www != null && this.www.isDone && string.IsNullOrEmpty(this.www.error);
        }

        public T Get<T>()
        {
            return JsonConverter.ToObject<T>(this.www.text);
        }

        public string Get()
        {
            return this.Success() ? this.www.text : this.www.error;
        }
    }
}
