// Stand-in for Unity's WWW: a real HTTP request (System.Net.Http) sent at once; a coroutine that yields it goes on in the
// first frame after the reply has arrived (the request's task is looked at each frame).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        // The stand-in server is on loopback: no proxy is ever wanted.
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });

        readonly Task<(byte[] body, string error)> reply;

        /// <summary>A GET of url.</summary>
        public WWW(string url) : this(url, null, null)
        {
        }

        /// <summary>A GET when postData is null, else a POST of postData; headers go with the request (Content-Type on its body).</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            reply = Send(url, postData, headers);
        }

        public string url { get; private set; }

        public bool isDone { get { return reply.IsCompleted; } }

        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>The reply's body as UTF-8 text ("" while not done or when nothing came back).</summary>
        public string text
        {
            get { return isDone && reply.Result.body != null ? Encoding.UTF8.GetString(reply.Result.body) : ""; }
        }

        /// <summary>Null when the request succeeded; else what went wrong, "404 Not Found" for an HTTP error status, as in Unity.</summary>
        public string error
        {
            get { return isDone ? reply.Result.error : null; }
        }

        static async Task<(byte[], string)> Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
                {
                    if (postData != null) request.Content = new ByteArrayContent(postData);
                    if (headers != null)
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (request.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                        return (body, error);
                    }
                }
            }
            catch (Exception e)
            {
                return (null, e.GetBaseException().Message);
            }
        }
    }
}
