/*
 * Posts form fields to a URL and turns a JSON reply into a Result object, reporting the outcome
 * through success and failure callbacks. Constructing it starts the work at once. The request runs
 * as a coroutine on a hidden, persistent GameObject and is polled each frame against a time limit.
 * The reply then passes through the checks in OnWWWIsDone. CurrentStatus, Log and IsComplete can
 * be read afterwards to see how the request ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Json
{
    public class JsonController<Result> where Result : class
    {
        public const float DefaultTimeLimit = 30;

        /// <summary>
        /// Static fields in a generic class are separate for each Result type, so each distinct
        /// Result type creates its own "Json Thread" object.
        /// </summary>
        static MonoBehaviour monoBehaviour;
        /// <summary>
        /// Set only in ConnectThread's finally block, so it stays false when the URL is empty or
        /// the parameters are rejected.
        /// </summary>
        public bool IsComplete { get; private set; }
        public JsonConnectionStatus CurrentStatus { get; private set; }
        public string Log { get; private set; }

        public JsonController(string url, Action<Result> success, Action failure, params object[] parameter)
        {
            this.Initialise(url, DefaultTimeLimit, success, failure, parameter);
        }

        public JsonController(string url, float? timeLimit, Action<Result> success, Action failure, params object[] parameter)
        {
            this.Initialise(url, timeLimit, success, failure, parameter);
        }

        private void Initialise(string url, float? timeLimit, Action<Result> success, Action failure, params object[] parameter)
        {
            // An empty URL logs an error and returns before anything starts; no callback runs.
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("urlが設定されていません。");
                return;
            }
            this.Log = string.Empty;
            this.StartCoroutine(this.ConnectThread(url, timeLimit, success, failure, parameter));
        }

        IEnumerator ConnectThread(string url, float? timeLimit, Action<Result> success, Action failure, params object[] parameter)
        {
            WWWForm form;
            Dictionary<string, string> post;
            // Invalid parameters set Failure and end the routine without calling either callback.
            if (!this.DictionaryToWWWForm(out form, out post, parameter))
            {
                this.CurrentStatus = JsonConnectionStatus.Failure;
                yield break;
            }
            WWW www = new WWW(url, form);

            // A null timeLimit falls back to 30 seconds. The limit is checked once per frame, so
            // the timeout fires up to one frame late.
            DateTime limitTime = DateTime.Now.AddSeconds(timeLimit ?? DefaultTimeLimit);

            try
            {
                while (!www.isDone)
                {
                    if (DateTime.Now >= limitTime)
                    {
                        this.OnTimeOut(www, post, failure);
                        Debug.Log("ここまで");
                        yield break;
                    }

                    yield return null;
                }

                this.OnWWWIsDone(www, post, success, failure);
            }
            finally
            {
                this.IsComplete = true;
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first to fail sets the status and calls failure. A
        /// reply without a transport error that is not braced text is JsonLack, and a transport
        /// error is WWWError. Parsing is checked next, then the JsonBase fields.
        /// </summary>
        void OnWWWIsDone(WWW www, Dictionary<string, string> post, Action<Result> success, Action failure)
        {
            bool error = false;
            try
            {
                // A transport error is told apart below, as WWWError, not as a missing JSON reply.
                if (string.IsNullOrEmpty(www.error) && !this.IsJson(www))
                {
                    error = true;
                    this.CurrentStatus = JsonConnectionStatus.JsonLack;
                    if (failure != null)
                    {
                        failure();
                    }
                    return;
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    error = true;
                    this.CurrentStatus = JsonConnectionStatus.WWWError;
                    if (failure != null)
                    {
                        failure();
                    }
                    return;
                }

                Result result = this.GetJsonObject(www.text);
                if (result == null)
                {
                    error = true;
                    // GetJsonObject has already told a deserialization failure.
                    if (this.CurrentStatus != JsonConnectionStatus.JsonDeserializationFailure)
                    {
                        this.CurrentStatus = JsonConnectionStatus.Failure;
                    }
                    if (failure != null)
                    {
                        failure();
                    }
                    return;
                }

                JsonBase jb = result as JsonBase;
                // Result must derive from JsonBase. A reply is accepted only with an empty error
                // field and eof set to true, so a reply that carries an error or lacks eof fails
                // even though it parsed.
                if (jb == null || !string.IsNullOrEmpty(jb.error) || !jb.eof)
                {
                    error = true;
                    this.CurrentStatus = JsonConnectionStatus.Failure;
                    if (failure != null)
                    {
                        failure();
                    }
                    return;
                }

                this.CurrentStatus = JsonConnectionStatus.Success;
                if (success != null)
                {
                    success(result);
                }
            }
            finally
            {
                // Built on every path, including after a callback throws, and logged as an error
                // only when a check failed.
                this.Log = "JsonController : " + this.CurrentStatus + "\n" + this.ToLog(www, post);
                if (error)
                {
                    Debug.LogError(this.Log);
                }
                else
                {
                    Debug.Log(this.Log);
                }
            }
        }

        /// <summary>
        /// Log keeps its empty value on timeout, since only OnWWWIsDone assigns it.
        /// </summary>
        void OnTimeOut(WWW www, Dictionary<string, string> post, Action failure)
        {
            this.CurrentStatus = JsonConnectionStatus.TimeOut;
            Debug.Log("JsonController : TimeOut\n" + this.ToLog(www, post));
            if (failure != null)
            {
                failure();
            }
            return;
        }

        /// <summary>
        /// Creates the host object on first use and keeps it across scene loads, so requests keep
        /// running through scene changes.
        /// </summary>
        void StartCoroutine(IEnumerator routine)
        {
            if (monoBehaviour == null)
            {
                GameObject obj = new GameObject("Json Thread");
                GameObject.DontDestroyOnLoad(obj);
                monoBehaviour = obj.AddComponent<JsonThread>();
            }
            monoBehaviour.StartCoroutine(routine);
        }

        /// <summary>
        /// Parameters alternate key, value, and an empty or odd-length list is rejected. A null
        /// value drops its pair, and non-array keys must be distinct because Dictionary.Add throws
        /// on a repeat.
        /// </summary>
        bool DictionaryToWWWForm(out WWWForm form, out Dictionary<string, string> post, params object[] paramater)
        {
            form = null;
            post = null;
            if (paramater == null || paramater.Length <= 0)
            {
                Debug.LogError("formが設定されていません。");
                return false;
            }
            if (paramater.Length % 2 == 0)
            {
                int i = 0;
                form = new WWWForm();
                post = new Dictionary<string, string>();
                for (; i < paramater.Length - 1; i += 2)
                {
                    if (paramater[i + 1] == null)
                    {
                        continue;
                    }
                    //ここでリスト
                    if (paramater[i + 1] is Array)
                    {
                        this.SetFromArray(ref form, ref post, paramater[i].ToString(), paramater[i + 1] as Array);
                        continue;
                    }

                    form.AddField(paramater[i].ToString(), paramater[i + 1].ToString());
                    post.Add(paramater[i].ToString(), paramater[i + 1].ToString());
                }

                return true;
            }
            Debug.LogError("Postするkeyとobjectの数が一致していません");
            return false;
        }

        /// <summary>
        /// An array value adds one form field per element under the same name and flattens nested
        /// arrays. For ("ids", new[] {1, 2}), the form gets ids=1 and ids=2, while post, used only
        /// for logging, keeps ids: 2.
        /// </summary>
        void SetFromArray(ref WWWForm form, ref Dictionary<string, string> post, string fieldName, Array array)
        {
            if (array == null)
            {
                return;
            }

            foreach (var value in array)
            {
                // A null element still sends the field, with an empty value.
                if (value == null)
                {
                    form.AddField(fieldName, string.Empty);
                    post[fieldName] = string.Empty;
                    continue;
                }

                if (value is Array)
                {
                    this.SetFromArray(ref form, ref post, fieldName, value as Array);
                    continue;
                }

                form.AddField(fieldName, value.ToString());
                post[fieldName] = value.ToString();
            }
        }

        bool IsJson(WWW www)
        {
            if (www == null || !string.IsNullOrEmpty(www.error))
            {
                return false;
            }

            string text = www.text;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // Only the first and last characters are checked, so leading or trailing whitespace
            // makes a reply count as not JSON, and an array reply is rejected.
            if (text[0] != '{' || text[text.Length - 1] != '}')
            {
                return false;
            }

            return true;
        }

        Result GetJsonObject(string wwwText)
        {
            object json = null;
            try
            {
                json = JsonUtility.FromJson<Result>(wwwText);
            }
            catch
            {
                this.CurrentStatus = JsonConnectionStatus.JsonDeserializationFailure;
                Debug.LogError("Jsonのデシリアライズに失敗 : \n" + wwwText);
                return null;
            }

            // The is check also turns a null from FromJson into a logged cast failure with a null
            // result.
            if (json is Result)
            {
                return json as Result;
            }

            Debug.LogError("Jsonオブジェクトのキャストに失敗 : " + typeof(Result).Name);
            return null;
        }

        /// <summary>
        /// Lists the URL, each posted pair, and either the reply text or the transport error.
        /// </summary>
        string ToLog(WWW www, Dictionary<string, string> post)
        {
            string returnValue = "Url : " + www.url;
            if (post != null)
            {
                foreach (string key in post.Keys)
                {
                    returnValue += "\nPost " + key + " : " + post[key];
                }
            }

            if (string.IsNullOrEmpty(www.error))
            {
                returnValue += "\ntext : " + www.text;
            }
            else
            {
                returnValue += "\nerorr : " + www.error;
            }

            return returnValue;
        }
    }
}
