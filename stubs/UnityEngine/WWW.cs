/*
 * Stand-in of Unity's WWW and WWWForm: http(s) through HttpClient to this machine (the game server
 * stand-in on loopback), file:// from disk, jar:file://PATH!/ENTRY as the file ENTRY under the
 * folder PATH (the app's package as a folder); any other host answers at once with an error, as on a
 * phone without a network. A request is answered by the start of the next frame; the texture is
 * blank.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<byte[]> mTask;
        private byte[] mBytes;
        private string mError;
        private bool mDone;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            string file = url.StartsWith("jar:file://") ? url.Substring(4).Replace("!/", "/") : url;
            if (file.StartsWith("file://"))
            {
                string path = file.Substring(7);
                if (File.Exists(path)) mBytes = File.ReadAllBytes(path); else mError = "Couldn't open file " + path;
                mDone = true;
                return;
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !uri.IsLoopback)
            {
                mError = "Couldn't resolve host: " + url;
                mDone = true;
                return;
            }
            mTask = form == null ? sClient.GetByteArrayAsync(url) : Post(url, form);
            Engine.sRequests.Add(this);
        }

        private static async Task<byte[]> Post(string url, WWWForm form)
        {
            using (HttpResponseMessage r = await sClient.PostAsync(url, new FormUrlEncodedContent(form.mFields)))
            {
                r.EnsureSuccessStatusCode();
                return await r.Content.ReadAsByteArrayAsync();
            }
        }

        /// <summary>Blocks until the answer is in (the engine calls it at the start of a frame).</summary>
        internal void Wait()
        {
            if (mDone) return;
            try
            {
                mBytes = mTask.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                mError = e.Message;
            }
            mDone = true;
        }

        public string url { get; private set; }
        public bool isDone { get { return mDone; } }
        public string error { get { return mError; } }
        public byte[] bytes { get { return mBytes ?? new byte[0]; } }
        public string text { get { return mBytes == null ? "" : Encoding.UTF8.GetString(mBytes); } }
        public Texture2D texture { get { return new Texture2D(1, 1, TextureFormat.ARGB32, false); } }
        public void Dispose() { }
    }
}
