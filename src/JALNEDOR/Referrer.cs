/*
 * Sends the referrer type stored on the Android side to the server once, together with a
 * caller-supplied id. A PlayerPrefs flag records a successful send; until it is set, each call
 * with a non-empty referrer type posts again.
 */
using UnityEngine;
using JALNEDOR.Json;
using System;

namespace JALNEDOR
{
    public class Referrer
    {
        const string IsSendReferrerTypeKey = "JALNEDOR.Referrer.ReferrerManager.IsSendReferrerTypeKey";

        bool IsSendReferrerType
        {
            get
            {
                return PlayerPrefs.GetInt(IsSendReferrerTypeKey, 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(IsSendReferrerTypeKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public void SendReferrerTypeUser(string generateId)
        {
            string referrerType = this.GetReferrerType();
            // Nothing is sent when the Java side gives no referrer type, including when the lookup
            // threw, or when a send already succeeded.
            if (string.IsNullOrEmpty(referrerType) || this.IsSendReferrerType)
            {
                return;
            }

            // On success the Java-side value is removed, and the finally block sets the sent flag
            // even if that removal throws.
            Action<JsonBase> success = (json) =>
                {
                    try
                    {
                        this.RemoveReferrerType();
                    }
                    catch (Exception e)
                    {
                        Debug.Log("ReferrerManager.SendReferrerTypeUser.RemoveReferrerType : " + e);
                    }
                    finally
                    {
                        Debug.Log("ReferrerManager.SendReferrerTypeUser : Success");
                        this.IsSendReferrerType = true;
                    }
                };

            // Failure only logs; the flag stays unset, so the next call tries again.
            Action failure = () =>
                {
                    Debug.LogError("ReferrerManager.SendReferrerTypeUser : Failure");
                };

            new JsonController<JsonBase>(Url.Referrer("RegisterUser"), success, failure, "referrerType", referrerType, "generateId", generateId);
        }

        /// <summary>
        /// Any exception from the Java call is logged and leaves the empty default.
        /// </summary>
        string GetReferrerType()
        {
            string referrerType = string.Empty;
            try
            {
                using (AndroidJavaClass receiver = new AndroidJavaClass("com.obveza.referrer.ReferrerReceiver"))
                {
                    referrerType = receiver.CallStatic<string>("getReferrerType");
                }
            }
            catch (Exception e)
            {
                Debug.Log("ReferrerManager.GetReferrerType : " + e);
            }

            return referrerType;
        }

        void RemoveReferrerType()
        {
            try
            {
                using (AndroidJavaClass receiver = new AndroidJavaClass("com.obveza.referrer.ReferrerReceiver"))
                {
                    receiver.CallStatic("removeReferrerType");
                }
            }
            catch (Exception e)
            {
                Debug.Log("ReferrerManager.RemoveReferrerType : " + e);
            }
        }
    }
}
