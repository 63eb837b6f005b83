/*
 * Fetches incentive entries from the server and decides, for a given spot, whether one should be
 * shown now. The constructor starts the request at once, so IncentiveDtoList is null and Judge
 * returns false until the reply arrives. Each entry's display history lives in PlayerPrefs under
 * keys from GetKey. The private Judge both reads and advances that history, so each call counts as
 * one view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JALNEDOR.Json;

namespace JALNEDOR
{
    public class Incentive
    {
        const string _key = "JALNEDOR.Incentive.IncentiveDto.Judge.";

        public Incentive(Action<IncentiveJson> success = null, Action failure = null)
        {
            this.GetIncentiveList((jo) =>
            {
                this.IncentiveDtoList = jo.incentiveList;

                if (success != null)
                {
                    success(jo);
                }
            }
            , failure);
        }

        public static Incentive DefaultIncentive { get; private set; }

        public static void SetDefaultIncentive(Action<IncentiveJson> success = null, Action failure = null)
        {
            DefaultIncentive = new Incentive(success, failure);
        }

        string Url { get { return JALNEDOR.Url.Incentive("GetIncentiveList"); } }

        public List<IncentiveDto> IncentiveDtoList { get; private set; }

        JsonController<IncentiveJson> GetIncentiveList(Action<IncentiveJson> success, Action failure)
        {
            // JsonController sends nothing without at least one key/value pair.
            return new JsonController<IncentiveJson>(this.Url, success, failure, "appVer", Application.version);
        }

        public string GetKey(IncentiveDto incentiveDto, string add = null)
        {
            if (incentiveDto == null)
            {
                return null;
            }

            // Keys include the endpoint URL, so switching between test and production URLs starts
            // fresh counters. For id 3, spot 2 and add "interval", the key ends in
            // ".3.2.interval".
            string key = _key + this.Url + "." + incentiveDto.id + "." + incentiveDto.spot;
            if (!string.IsNullOrEmpty(add))
            {
                key = key + "." + add;
            }

            return key;
        }

        public bool Judge(int spot, out IncentiveDto incentiveDto, List<IncentiveEventBase> incentiveEventList = null, IncentiveController incentiveController = null)
        {
            // ConvertAll returns a new list, so null entries removed by the other overload
            // disappear only from this copy, not from the caller's list.
            List<IIncentiveEvent> eventList = incentiveEventList == null ? null : incentiveEventList.ConvertAll(a => a as IIncentiveEvent);
            return this.Judge(spot, out incentiveDto, eventList, incentiveController);
        }

        public bool Judge(int spot, out IncentiveDto incentiveDto, List<IIncentiveEvent> incentiveEventList = null, IncentiveController incentiveController = null)
        {
            bool judge = false;
            incentiveDto = null;
            try
            {
                if (this.IncentiveDtoList == null)
                {
                    return judge;
                }

                for (int i = 0, m = this.IncentiveDtoList.Count; i < m; i++)
                {
                    // incentiveDto is replaced only by entries whose language matches and is never
                    // cleared, so when the result is false it may still hold an entry; check the
                    // return value first.
                    if (this.IncentiveDtoList[i].JudgeLanguage())
                    {
                        incentiveDto = this.IncentiveDtoList[i];
                    }
                    if (incentiveDto == null)
                    {
                        continue;
                    }

                    if (incentiveDto.spot == spot && this.Judge(this.IncentiveDtoList[i]))
                    {
                        judge = true;
                        return judge;
                    }
                }

                return judge;
            }
            finally
            {
                // Runs on every exit, including the early return for a missing list, so listeners
                // always hear the outcome. Iterating backwards lets null entries be removed
                // without skipping items.
                if (incentiveEventList != null)
                {
                    for (int i = incentiveEventList.Count - 1; i >= 0; i--)
                    {
                        if (incentiveEventList[i] == null)
                        {
                            incentiveEventList.RemoveAt(i);

                            continue;
                        }

                        incentiveEventList[i].OnJudge(judge, incentiveController);
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure. As a result, the first-view and
        /// interval counters are only touched for active, language-matching entries inside their
        /// date range.
        /// </summary>
        bool Judge(IncentiveDto incentiveDto)
        {
            if (incentiveDto == null)
            {
                return false;
            }

            //有効フラグ
            if (!incentiveDto.active)
            {
                return false;
            }

            //言語判定
            if (!incentiveDto.JudgeLanguage())
            {
                return false;
            }

            //期間
            DateTime startTime;
            // A null, empty or unreadable start or end means no bound on that side. Strings are
            // parsed as local time and compared with DateTime.Now.
            if (DateTime.TryParse(incentiveDto.start, out startTime))
            {
                if (startTime > DateTime.Now)
                {
                    return false;
                }
            }

            DateTime endTime;
            if (DateTime.TryParse(incentiveDto.end, out endTime))
            {
                if (endTime < DateTime.Now)
                {
                    return false;
                }
            }

            //初回
            string firstViewKey = this.GetKey(incentiveDto, "firstView");
            int firstView = PlayerPrefs.GetInt(firstViewKey, 0);
            // Each of the first firstView calls only bumps the stored count and returns false.
            // With firstView 2, calls one and two are suppressed and the third goes on.
            if (firstView < incentiveDto.firstView)
            {
                firstView++;
                PlayerPrefs.SetInt(firstViewKey, firstView);
                PlayerPrefs.Save();

                return false;
            }

            //最終表示
            string lastKey = this.GetKey(incentiveDto, "lastKey");
            // The flag is set by Last(IncentiveDto); once it is set, entries with last true are
            // never shown again.
            bool last = PlayerPrefs.GetInt(lastKey, 0) == 1;
            if (last && incentiveDto.last)
            {
                return false;
            }

            //表示間隔
            string intervalKey = this.GetKey(incentiveDto, "interval");
            int intervalCount = PlayerPrefs.GetInt(intervalKey, 0);

            string lastIntervalKey = this.GetKey(incentiveDto, "lastInterval");
            int lastInterval = PlayerPrefs.GetInt(lastIntervalKey, 0);

            //0回指定:常時表示
            if (incentiveDto.interval == 0)
            {
                return true;
            }

            //-1回指定:最初だけ
            if (incentiveDto.interval == -1)
            {
                if (intervalCount == -2)
                {
                    return false;
                }
                
                // -2 marks the single showing as used; later calls for this entry return false.
                PlayerPrefs.SetInt(intervalKey, -2);
                PlayerPrefs.Save();
                return true;
            }

            // intervalCount counts calls since the last showing, starting at 1 right after it.
            // With interval 3, call 1 sees 0 and shows (count 1, lastInterval 1). Calls 2 to 4 see
            // differences 0 to 2 and skip. Call 5 sees 4 - 1 = 3 and shows, so the entry appears
            // every fourth call.
            bool judge = intervalCount == 0 || intervalCount - lastInterval == incentiveDto.interval;
            if (judge)
            {
                intervalCount = 0;
            }

            intervalCount++;
            if (judge)
            {
                PlayerPrefs.SetInt(lastIntervalKey, intervalCount);
            }
            PlayerPrefs.SetInt(intervalKey, intervalCount);
            PlayerPrefs.Save();

            return judge;
        }

        public void Last(IncentiveDto incentiveDto)
        {
            if (incentiveDto == null)
            {
                return;
            }

            string lastKey = this.GetKey(incentiveDto, "lastKey");
            // Sets the flag that the private Judge reads to stop entries whose last field is true.
            PlayerPrefs.SetInt(lastKey, 1);
            PlayerPrefs.Save();
        }
    }
}
