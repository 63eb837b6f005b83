// Stand-in for Unity's WWW and WWWForm: a real HTTP request (GET, or a form POST as
// application/x-www-form-urlencoded) on a background task; isDone turns true when the answer is in.
// Without a connection (Application.internetReachability NotReachable) a request ends at once with an error.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        /// <summary>A field added twice is sent twice.</summary>
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(new FormUrlEncodedContent(fields).ReadAsStringAsync().Result); } }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(Timeout) };
        static int inFlight;
        /// <summary>Seconds before an unanswered request ends with an error.</summary>
        public const int Timeout = 30;
        internal static int InFlight { get { return Volatile.Read(ref inFlight); } }

        volatile bool done;
        string body = "", failure;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                failure = "Cannot connect to destination host";
                done = true;
                return;
            }
            Interlocked.Increment(ref inFlight);
            HttpContent content = form == null ? null : new FormUrlEncodedContent(form.fields);
            Task.Run(() => Send(url, content));
        }

        async Task Send(string address, HttpContent content)
        {
            try
            {
                using (HttpResponseMessage answer = content == null ? await client.GetAsync(address) : await client.PostAsync(address, content))
                {
                    body = await answer.Content.ReadAsStringAsync();
                    if (!answer.IsSuccessStatusCode) failure = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
            finally
            {
                done = true;
                Interlocked.Decrement(ref inFlight);
            }
        }

        public string url { get; }
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : 0f; } }
        /// <summary>Null on success, else the HTTP status or the connection failure.</summary>
        public string error { get { return done ? failure : null; } }
        public string text { get { return done ? body : ""; } }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
        public void Dispose() { }
    }
}
