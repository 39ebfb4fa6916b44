// Stands in for Unity's WWW: really fetches the url on a worker task (http:// and https://
// with HttpClient, file:// read from disk); a coroutine waits on it with `yield return www`.
// The worker publishes the result once, and the properties are read on the main thread.
// A non-2xx status gives error "<code> <reason>" with the body kept in bytes; responseHeaders
// holds the header names in upper case plus "STATUS" ("HTTP/1.1 200 OK"); a file:// read has
// no headers. Dispose cancels the request and the WWW is then done with an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient sClient = new HttpClient();
        private static readonly byte[] sEmpty = new byte[0];

        private readonly string mUrl;
        private readonly CancellationTokenSource mCancel = new CancellationTokenSource();

        // Written by the worker before mDone is set.
        private byte[] mBytes = sEmpty;
        private string mError;
        private Dictionary<string, string> mResponseHeaders = new Dictionary<string, string>();
        private long mReceived;
        private long mTotal = -1;
        private volatile bool mDone;
        private volatile bool mDisposed;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData)
            : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            mUrl = url;
            CancellationToken token = mCancel.Token;
            Task.Run(() => Fetch(postData, headers, token));
        }

        public string url
        {
            get { return mUrl; }
        }

        public bool isDone
        {
            get { return mDone || mDisposed; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public float progress
        {
            get
            {
                if (isDone)
                {
                    return 1f;
                }
                long total = Interlocked.Read(ref mTotal);
                return total > 0 ? (float)Interlocked.Read(ref mReceived) / total : 0f;
            }
        }

        public int bytesDownloaded
        {
            get { return (int)Interlocked.Read(ref mReceived); }
        }

        /// <summary>
        /// The body; empty until done.
        /// </summary>
        public byte[] bytes
        {
            get { return mDone && !mDisposed ? mBytes : sEmpty; }
        }

        /// <summary>
        /// The body as UTF-8 text (a byte order mark is skipped); empty until done.
        /// </summary>
        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// A new texture sized from the body's PNG or JPEG header.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                Texture2D result = new Texture2D(2, 2);
                result.LoadImage(bytes);
                return result;
            }
        }

        /// <summary>
        /// Null while running and on success.
        /// </summary>
        public string error
        {
            get
            {
                if (mDisposed)
                {
                    return "Aborted";
                }
                return mDone ? mError : null;
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return mDone && !mDisposed ? mResponseHeaders : new Dictionary<string, string>(); }
        }

        public void Dispose()
        {
            mDisposed = true;
            mCancel.Cancel();
        }

        private async Task Fetch(byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            byte[] body = sEmpty;
            string error = null;
            Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
            try
            {
                if (mUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    body = await File.ReadAllBytesAsync(mUrl.Substring("file://".Length), token);
                    Interlocked.Exchange(ref mReceived, body.Length);
                }
                else
                {
                    using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, mUrl))
                    {
                        if (postData != null)
                        {
                            request.Content = new ByteArrayContent(postData);
                        }
                        if (headers != null)
                        {
                            foreach (KeyValuePair<string, string> header in headers)
                            {
                                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                                {
                                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                                }
                            }
                        }
                        using (HttpResponseMessage response = await sClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
                        {
                            int code = (int)response.StatusCode;
                            responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + code + " " + response.ReasonPhrase;
                            foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                            {
                                responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                            }
                            foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                            {
                                responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                            }
                            Interlocked.Exchange(ref mTotal, response.Content.Headers.ContentLength ?? -1);
                            body = await ReadBody(response, token);
                            if (code < 200 || code > 299)
                            {
                                error = code + " " + response.ReasonPhrase;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            mBytes = body;
            mError = error;
            mResponseHeaders = responseHeaders;
            mDone = true;
        }

        private async Task<byte[]> ReadBody(HttpResponseMessage response, CancellationToken token)
        {
            using (Stream stream = await response.Content.ReadAsStreamAsync(token))
            using (MemoryStream buffer = new MemoryStream())
            {
                byte[] chunk = new byte[16384];
                int count;
                while ((count = await stream.ReadAsync(chunk, 0, chunk.Length, token)) > 0)
                {
                    buffer.Write(chunk, 0, count);
                    Interlocked.Add(ref mReceived, count);
                }
                return buffer.ToArray();
            }
        }
    }
}
