// Plain stand-in for part of Unity's engine: WWW, which makes the real HTTP request through the
// .NET web stack (through the http_proxy setting when it is set; without it only to local
// addresses) and has finished it when its constructor returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// GET, or POST when there is a body. A failure only fills error; error is empty on success.
    /// The URL is sent exactly as given.
    /// </summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private const int TimeoutMilliseconds = 5000;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            bytes = new byte[0];
            error = string.Empty;
            responseHeaders = new Dictionary<string, string>();
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                if (!string.IsNullOrEmpty(proxy))
                {
                    request.Proxy = new WebProxy(proxy);
                }
                else if (!request.RequestUri.IsLoopback)
                {
                    // This machine reaches no other host: without the proxy setting only local
                    // addresses are tried, and anything else fails as it would offline.
                    throw new WebException("no http_proxy set: not connecting to " + request.RequestUri.Host);
                }
                request.Timeout = TimeoutMilliseconds;
                request.ReadWriteTimeout = TimeoutMilliseconds;
                if (postData != null)
                {
                    request.Method = "POST";
                    request.ServicePoint.Expect100Continue = false;
                    request.ContentType = "application/x-www-form-urlencoded";
                }
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            request.ContentType = header.Value;
                        }
                        else
                        {
                            request.Headers[header.Key] = header.Value;
                        }
                    }
                }
                if (postData != null)
                {
                    request.ContentLength = postData.Length;
                    using (var body = request.GetRequestStream())
                    {
                        body.Write(postData, 0, postData.Length);
                    }
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Read(response);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                using (var response = (HttpWebResponse)e.Response)
                {
                    Read(response);
                    error = string.Format("{0} {1}", (int)response.StatusCode, response.StatusDescription);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }

        private void Read(HttpWebResponse response)
        {
            foreach (string key in response.Headers.AllKeys)
            {
                responseHeaders[key] = response.Headers[key];
            }
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                bytes = memory.ToArray();
            }
        }

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return new Texture2D(bytes); } }
        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose()
        {
        }
    }
}
