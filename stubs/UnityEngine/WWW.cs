// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through the framework's HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW
    {
        static readonly HttpClient http = new HttpClient();
        volatile bool done;

        public string text { get; private set; }
        public byte[] bytes { get; private set; }
        // null on success
        public string error { get; private set; }
        /// <summary>
        /// Internal here, while Unity's WWW exposes isDone publicly.
        /// </summary>
        internal bool isDone { get { return done; } }

        public WWW(string url)
        {
            Run(() => http.GetAsync(url));
        }

        public WWW(string url, WWWForm form)
        {
            Run(() => http.PostAsync(url, new FormUrlEncodedContent(form.fields)));
        }

        async void Run(Func<Task<HttpResponseMessage>> request)
        {
            try
            {
                HttpResponseMessage response = await request();
                bytes = await response.Content.ReadAsByteArrayAsync();
                text = Encoding.UTF8.GetString(bytes);
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }
    }
}
