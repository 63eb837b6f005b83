/*
 * Holds one incentive entry as deserialized from the server reply, plus the language filter the
 * judgement code uses.
 */
using UnityEngine;

namespace JALNEDOR
{
    [System.Serializable]
    public class IncentiveDto
    {
        public int id;
        public int spot;
        public bool active;
        public string language;
        public int firstView;
        public bool last;
        public int interval;
        public int incentiveType;
        public int incentiveVolume;
        public string title;
        public string message;
        public string textOk;
        public string textNg;
        public string imageName;
        public string url;
        public string appVer;
        public string start;
        public string end;

        public bool JudgeLanguage()
        {
            if (string.IsNullOrEmpty(this.language))
            {
                return true;
            }

            // Both sides are lowercased and stripped of ASCII and full-width spaces before
            // matching, so "Japanese, English" and "japanese,english" behave the same.
            string[] languageSplit = language.ToLower().Replace(" ", string.Empty).Replace("　", string.Empty).Split(',');
            string systemLanguage = Application.systemLanguage.ToString().ToLower().Replace(" ", string.Empty).Replace("　", string.Empty);
            int includeCount = 0;
            for (int i = 0, m = languageSplit.Length; i < m; i++)
            {
                string entry = languageSplit[i];
                if (string.IsNullOrEmpty(entry))
                {
                    continue;
                }
                // An entry starting with ! excludes a language. The first entry containing the
                // system language name decides, and since "!japanese" contains "japanese", it
                // returns false for that language.
                bool include = entry[0] != '!';
                if (include)
                {
                    includeCount++;
                }
                if (entry.Contains(systemLanguage))
                {
                    return include;
                }
            }

            // With no match, lists holding only exclusions allow every other language, while any
            // inclusion list rejects it: "japanese,english" on French returns false.
            return includeCount == 0;
        }
    }
}
