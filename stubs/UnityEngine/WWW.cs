// Stand-in for UnityEngine: WWW, a real HTTP request (System.Net.Http) run on a background task.
// A coroutine that yields it resumes once the request is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly bool wantsAssetBundle;
        private volatile bool done;
        private volatile bool receiving;
        private string m_Error;
        private byte[] m_Bytes = new byte[0];
        private AssetBundle m_AssetBundle;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData)
            : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
            : this(url, postData, headers, false)
        {
        }

        private WWW(string url, byte[] postData, Dictionary<string, string> headers, bool wantsAssetBundle)
        {
            this.wantsAssetBundle = wantsAssetBundle;
            EngineLoop.RequestStarted();
            Task.Run(() => Run(url, postData, headers));
        }

        // No cache here: the bundle is downloaded every time.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, null, null, true);
        }

        public bool isDone
        {
            get { return done; }
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        // Null while running and on success; the status ("404 Not Found") or the exception's message otherwise.
        public string error
        {
            get { return done ? m_Error : null; }
        }

        public byte[] bytes
        {
            get { return done ? m_Bytes : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public float progress
        {
            get { return done ? 1f : receiving ? 0.5f : 0f; }
        }

        // A blank bundle once a LoadFromCacheOrDownload request has succeeded.
        public AssetBundle assetBundle
        {
            get
            {
                if (!done || m_Error != null || !wantsAssetBundle)
                {
                    return null;
                }
                if (ReferenceEquals(m_AssetBundle, null))
                {
                    m_AssetBundle = new AssetBundle();
                }
                return m_AssetBundle;
            }
        }

        public void Dispose()
        {
            if (!done)
            {
                cancel.Cancel();
            }
        }

        private async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false))
                {
                    receiving = true;
                    m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                Exception inner = e is HttpRequestException && e.InnerException != null ? e.InnerException : e;
                m_Error = inner.Message;
            }
            finally
            {
                done = true;
                EngineLoop.RequestEnded();
            }
        }
    }

    // Stand-in for UnityEngine: AssetBundle. There is no art, so what it loads is blank.
    public class AssetBundle : Object
    {
        internal AssetBundle()
        {
        }

        public Object LoadAsset(string name, Type type)
        {
            return Resources.MakeBlank(System.IO.Path.GetFileNameWithoutExtension(name), type);
        }

        public Object[] LoadAllAssets()
        {
            return new Object[0];
        }
    }
}
