/*
 * Schedules and cancels Android local notifications by calling into a Java class through the
 * AndroidBase wrapper, using one of two serialized lists of Parameter entries chosen by the
 * current language. When the app pauses or quits, pending schedules are cancelled and, if the user
 * setting is on, the list is rescheduled with times computed from that moment; on Start they are
 * cancelled only if the setting is on. The on/off setting is stored in PlayerPrefs under UseKey
 * and mirrored in the serialized use field. Each public scheduling or cancelling call returns
 * without doing anything when no Java object exists or Skip is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Cross {
    namespace Android {
        public class Notification : AndroidBase<Notification> {
            /// <summary>
            /// PlayerPrefs key holding the on/off setting as 1 or 0.
            /// </summary>
            public const string UseKey = "Notification.UseKey";

            [Serializable]
            public class Parameter {
                /// <summary>
                /// Unit that Init applies to the delay string.
                /// </summary>
                public enum DelayType {
                    Second,
                    Minute,
                    Hour,
                    Day,
                    Week,
                    Month,
                    Year,
                }
                public int id;
                public string ticker;
                public string title;
                public string text;
                /// <summary>
                /// Init parses delay as a whole number; when and time are epoch milliseconds passed
                /// to the Java side, and the delay-based paths always set both to the same value.
                /// </summary>
                public string delay;
                public DelayType delayType;
                public long when;
                public long time;
                /// <summary>
                /// Delay is in milliseconds from now, e.g. 60000 gives a fire time one minute after
                /// the call.
                /// </summary>
                public Parameter(int id, string ticker, string title, string text, long delay) {
                    this.id = id;
                    this.ticker = ticker;
                    this.title = title;
                    this.text = text;
                    long when = CurrentTimeMillis + delay;
                    this.when = when;
                    this.time = when;
                }
                /// <summary>
                /// Takes absolute epoch-millisecond values as given.
                /// </summary>
                public Parameter(int id, string ticker, string title, string text, long when, long time) {
                    this.id = id;
                    this.ticker = ticker;
                    this.title = title;
                    this.text = text;
                    this.when = when;
                    this.time = time;
                }
                /// <summary>
                /// If delay is null, empty or not a number, Init returns and leaves when and time
                /// as they were, so values from a constructor or an earlier Init remain. Example:
                /// delay "2" with Hour gives 2 * 3,600,000 = 7,200,000 ms added to now.
                /// </summary>
                public void Init() {
                    long delayMillis = 0;
                    if (!long.TryParse(delay, out delayMillis)) {
                        return;
                    }
                    switch (delayType) {
                        case DelayType.Second:
                            // Each product starts from the long delayMillis, so the arithmetic
                            // stays in long; one Year is 31,536,000,000 ms, already past the int
                            // range.
                            delayMillis = delayMillis * 1000;
                            break;
                        case DelayType.Minute:
                            delayMillis = delayMillis * 1000 * 60;
                            break;
                        case DelayType.Hour:
                            delayMillis = delayMillis * 1000 * 60 * 60;
                            break;
                        case DelayType.Day:
                            delayMillis = delayMillis * 1000 * 60 * 60 * 24;
                            break;
                        case DelayType.Week:
                            delayMillis = delayMillis * 1000 * 60 * 60 * 24 * 7;
                            break;
                        // A month is counted as 30 days, a year as 365.
                        case DelayType.Month:
                            delayMillis = delayMillis * 1000 * 60 * 60 * 24 * 30;
                            break;
                        case DelayType.Year:
                            delayMillis = delayMillis * 1000 * 60 * 60 * 24 * 365;
                            break;
                    }
                    // Uses the clock at the moment Init runs, so each reschedule is relative to
                    // that pause or quit.
                    long when = CurrentTimeMillis + delayMillis;
                    this.when = when;
                    this.time = when;
                }
            }

            /// <summary>
            /// jpParameter is used when the language is Japanese, usParameter for every other
            /// language.
            /// </summary>
            [SerializeField]
            private List<Parameter> jpParameter;
            [SerializeField]
            private List<Parameter> usParameter;

            /// <summary>
            /// Fallback value when PlayerPrefs has no stored key.
            /// </summary>
            [SerializeField]
            private bool use = true;
            /// <summary>
            /// The getter returns false without an Instance and otherwise re-reads PlayerPrefs into
            /// the field; the setter schedules or cancels right away, then persists and saves the
            /// new value.
            /// </summary>
            public static bool Use {
                get {
                    if (Instance == null) {
                        return false;
                    }
                    // Example: with no stored key and use true, the default 1 is returned, so the
                    // result is true.
                    Instance.use = (PlayerPrefs.GetInt(UseKey, Instance.use ? 1 : 0) == 1);
                    return Instance.use;
                }
                set {
                    if (value) {
                        SetNotification();
                    } else {
                        CancelNotification();
                    }
                    PlayerPrefs.SetInt(UseKey, value ? 1 : 0);
                    PlayerPrefs.Save();
                    Instance.use = value;
                }
            }

            /// <summary>
            /// Milliseconds since the Unix epoch in UTC, the unit of when and time.
            /// </summary>
            private static long CurrentTimeMillis {
                get {
                    return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                }
            }

            /// <summary>
            /// Java class the base wrapper targets.
            /// </summary>
            protected override string ClassName {
                get {
                    return "com.obveza.notification.Notification";
                }
            }

            void Start() {
                if (Use) {
                    CancelNotification();
                }
            }

            /// <summary>
            /// Cancelling runs on both pause and resume, so resuming leaves these schedules cleared
            /// and pausing with the setting on schedules fresh times.
            /// </summary>
            void OnApplicationPause(bool pause) {
                CancelNotification();
                if (Use) {
                    if (pause) {
                        SetNotification();
                    }
                }
            }

            /// <summary>
            /// Same cancel-then-reschedule sequence as a pause.
            /// </summary>
            void OnApplicationQuit() {
                CancelNotification();
                if (Use) {
                    SetNotification();
                }
            }

            /// <summary>
            /// Skips null entries and calls Init on each entry before scheduling, which overwrites
            /// the entry's stored when and time.
            /// </summary>
            private static void SetNotification() {
                if (Instance == null) {
                    return;
                }

                List<Parameter> parameterList = null;

                if (SaveData.SettingLanguage == SaveData.Language.Japanese) {
                    parameterList = Instance.jpParameter;
                } else {
                    parameterList = Instance.usParameter;
                }

                if (parameterList == null || parameterList.Count <= 0) {
                    return;
                }
                for (int i = 0, iMax = parameterList.Count; i < iMax; i++) {
                    if (parameterList[i] == null) {
                        continue;
                    }
                    Parameter parameter = parameterList[i];
                    parameter.Init();
                    SetNotificationSchedule(parameter.id,
                                            parameter.ticker,
                                            parameter.title,
                                            parameter.text,
                                            parameter.when,
                                            parameter.time);
                }
            }

            /// <summary>
            /// Calls cancelNotificationAll first, then cancelNotificationSchedule for each id in
            /// the current language's list only; ids from the other list are not passed
            /// individually.
            /// </summary>
            private static void CancelNotification() {
                if (Instance == null) {
                    return;
                }
                CancelNotificationAll();
                List<Parameter> parameterList = null;

                if (SaveData.SettingLanguage == SaveData.Language.Japanese) {
                    parameterList = Instance.jpParameter;
                } else {
                    parameterList = Instance.usParameter;
                }

                if (parameterList == null || parameterList.Count <= 0) {
                    return;
                }
                for (int i = 0, iMax = parameterList.Count; i < iMax; i++) {
                    if (parameterList[i] == null) {
                        continue;
                    }
                    Parameter parameter = parameterList[i];
                    CancelNotificationSchedule(parameter.id);
                }
            }

            /// <summary>
            /// Uses the entry's stored when and time as they are, without calling Init.
            /// </summary>
            public static void SetNotificationSchedule(Parameter parameter) {
                if (parameter == null) {
                    return;
                }
                SetNotificationSchedule(parameter.id,
                                        parameter.ticker,
                                        parameter.title,
                                        parameter.text,
                                        parameter.when,
                                        parameter.time);
            }

            /// <summary>
            /// Delay is relative milliseconds; when and time both become now plus delay.
            /// </summary>
            public static void SetNotificationSchedule(int id, string ticker, string title, string text, long delay) {
                long when = CurrentTimeMillis + delay;
                SetNotificationSchedule(id, ticker, title, text, when, when);
            }

            /// <summary>
            /// Each argument is forwarded in order to the Java method setNotificationSchedule.
            /// </summary>
            public static void SetNotificationSchedule(int id, string ticker, string title, string text, long when, long time) {
                if (!ExistAndroidJavaObject || Skip) {
                    return;
                }
                Call("setNotificationSchedule", id, ticker, title, text, when, time);
            }

            public static void CancelNotificationAll() {
                if (!ExistAndroidJavaObject || Skip) {
                    return;
                }
                Call("cancelNotificationAll");
            }

            /// <summary>
            /// Unlike the private parameterless CancelNotification, this calls the Java method
            /// cancelNotification for one id.
            /// </summary>
            public static void CancelNotification(int id) {
                if (!ExistAndroidJavaObject || Skip) {
                    return;
                }
                Call("cancelNotification", id);
            }

            public static void CancelNotificationSchedule(int id) {
                if (!ExistAndroidJavaObject || Skip) {
                    return;
                }
                Call("cancelNotificationSchedule", id);
            }
        }
    }
}
