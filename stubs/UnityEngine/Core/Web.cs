// Engine stand-in: WWW and WWWForm over real HTTP (System.Net.Http); a file:// address reads the file.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        internal readonly List<Tuple<string, byte[], string, string>> Files = new List<Tuple<string, byte[], string, string>>();

        public void AddField(string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, fieldName + ".dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            Files.Add(Tuple.Create(fieldName, contents, fileName, mimeType));
        }

        /// <summary>
        /// This is always a new empty dictionary here, unlike Unity, whose form headers include the
        /// Content-Type.
        /// </summary>
        public Dictionary<string, string> headers { get { return new Dictionary<string, string>(); } }

        /// <summary>The encoded body, as it would be sent.</summary>
        public byte[] data { get { return ToContent().ReadAsByteArrayAsync().Result; } }

        internal HttpContent ToContent()
        {
            if (Files.Count == 0) return new FormUrlEncodedContent(Fields);
            MultipartFormDataContent multi = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in Fields) multi.Add(new StringContent(f.Value), f.Key);
            foreach (Tuple<string, byte[], string, string> f in Files)
            {
                ByteArrayContent c = new ByteArrayContent(f.Item2);
                c.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.Item4);
                multi.Add(c, f.Item1, f.Item3);
            }
            return multi;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task mTask;
        byte[] mBytes = new byte[0];
        string mError;
        long mSize;
        volatile bool mDone;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            mTask = Run(url, form == null ? null : form.ToContent());
        }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        /// <summary>
        /// The headers argument is ignored here, unlike Unity, which sends the headers with the
        /// request.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            mTask = Run(url, postData == null ? null : new ByteArrayContent(postData));
        }

        async Task Run(string address, HttpContent content)
        {
            try
            {
                if (address.StartsWith("file://"))
                {
                    mBytes = System.IO.File.ReadAllBytes(new Uri(address).LocalPath);
                }
                else
                {
                    HttpResponseMessage response = content == null ? await sClient.GetAsync(address).ConfigureAwait(false)
                        : await sClient.PostAsync(address, content).ConfigureAwait(false);
                    mSize = response.Content.Headers.ContentLength ?? 0;
                    mBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                mError = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            if (mSize == 0) mSize = mBytes.Length;
            mDone = true;
        }

        public string url { get; private set; }
        public bool isDone { get { return mDone; } }
        public override bool keepWaiting { get { return !mDone; } }
        /// <summary>
        /// This jumps from 0 to 1 only when the request ends, unlike Unity, which reports partial
        /// progress.
        /// </summary>
        public float progress { get { return mDone ? 1f : 0f; } }
        public float uploadProgress { get { return mDone ? 1f : 0f; } }
        public int bytesDownloaded { get { return mDone ? mBytes.Length : 0; } }
        public int size { get { return (int)mSize; } }
        public string error { get { return mDone ? mError : null; } }
        public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }
        public string text { get { return mDone ? System.Text.Encoding.UTF8.GetString(mBytes) : ""; } }
        /// <summary>
        /// responseHeaders is always empty, assetBundle is always null and texture is a new blank 2
        /// by 2 texture named after the address, unlike Unity, which fills all three from the
        /// response.
        /// </summary>
        public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }
        public AssetBundle assetBundle { get { return null; } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.name = System.IO.Path.GetFileNameWithoutExtension(url);
                return t;
            }
        }

        /// <summary>Blocks until the request is over (for the host and tests, which have no frames to wait on).</summary>
        public void Wait() { mTask.Wait(); }

        public void Dispose() { }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
    }
}
