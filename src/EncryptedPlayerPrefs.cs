/*
 * Stores ints, floats and bools as their ToString text under a PlayerPrefs string key and reads
 * them back by parsing that text. Each loader passes its default, as text, to GetString, and it
 * returns that default again when parsing fails, so a missing key and an unparsable value both
 * yield the default.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
 
public static class EncryptedPlayerPrefs
{



    public static void SaveInt(string key, int value)
    {
        SaveString(key, value.ToString());
    }

    public static void SaveFloat(string key, float value)
    {
        SaveString(key, value.ToString());
    }

    public static void SaveBool(string key, bool value)
    {
        // bool.ToString writes "True" or "False", which bool.TryParse reads back without regard to
        // case.
        SaveString(key, value.ToString());
    }

    public static void SaveString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);

        // Writes to storage on every save, not only at application exit.
        PlayerPrefs.Save();
    }

    public static int LoadInt(string key, int defult)
    {
        string temp = LoadString(key, defult.ToString());

        int result;

        // Example: if the key holds "abc", TryParse fails and the default is returned.
        if (int.TryParse(temp, out result))
        {
            return result;
        }

        return defult;
    }

    public static float LoadFloat(string key, float defult)
    {
        string temp = LoadString(key, defult.ToString());

        float result;

        if (float.TryParse(temp, out result))
        {
            return result;
        }

        return defult;
    }

    public static bool LoadBool(string key, bool defult)
    {
        string temp = LoadString(key, defult.ToString());

        bool result;

        if (bool.TryParse(temp, out result))
        {
            return result;
        }

        return defult;
    }

    public static string LoadString(string key, string defult)
    {
        return PlayerPrefs.GetString(key, defult);
    }


}
