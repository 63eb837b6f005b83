using System;
using UnityEngine;

namespace JALNEDOR
{
    public class Url : ScriptableObject
    {
        [SerializeField]
        private Environment _general;

        [SerializeField]
        private Environment _incentive;

        [SerializeField]
        private Environment _referrer;

        private static Url _instance;

        [SerializeField]
        private Environment _user;

        [SerializeField]
        private Environment _purchase;

        public static string General(string add)
        {
            return Instance._general.Url + "/" + add;
        }

        public static string Incentive(string add)
        {
            return Instance._incentive.Url + "/" + add;
        }

        public static string Referrer(string add)
        {
            return Instance._referrer.Url + "/" + add;
        }

        public static Url Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<Url>("Url");
                }

                return _instance;
            }
        }

        public static string User(string add)
        {
            return Instance._user.Url + "/" + add;
        }

        public static string Purchase(string add)
        {
            return Instance._purchase.Url + "/" + add;
        }

        [Serializable]
        public class Environment
        {
            public Environment.Platform _android;
            public Environment.Platform _ios;

            public string Url
            {
                get
                {
                    Platform platform = null;
#if UNITY_ANDROID
                    platform = _android;
#elif UNITY_IOS
                    platform = _ios;
#endif
                    if (platform._testMode)
                    {
                        return platform._testing;
                    }

                    return platform._production;
                }
            }

            [System.Serializable]
            public class Platform
            {
                public bool _testMode;

                [TextArea]
                public string _production;

                [TextArea]
                public string _testing;
            }
        }
    }
}
