using UnityEngine;
using System.Security.Cryptography;
using System.Text;
 
/// <summary>
/// Despite the name, values are stored as plain strings through PlayerPrefs.
/// </summary>
public static class EncryptedPlayerPrefs
{



    public static void SaveInt(string key, int value)
    {
        string temp = value.ToString();
        SaveString(key, temp);
    }

    public static void SaveFloat(string key, float value)
    {
        // Uses the current culture, so a value saved as "1,5" may not parse back under another
        // culture and the load falls back to the default.
        string temp = value.ToString();
        SaveString(key, temp);
    }

    public static void SaveBool(string key, bool value)
    {
        string temp = value.ToString();
        SaveString(key, temp);
    }

    public static void SaveString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);

        // Writes to disk on every save, so frequent saves cost a disk write each.
        PlayerPrefs.Save();
    }

    public static int LoadInt(string key, int defult)
    {
        string tempDefult = defult.ToString();

        string temp = LoadString(key, tempDefult);

        int result;

        // A stored value that does not parse, such as one saved by SaveFloat, yields the given
        // default.
        if (int.TryParse(temp, out result))
        {
            return result;
        }

        return defult;
    }

    public static float LoadFloat(string key, float defult)
    {
        string tempDefult = defult.ToString();

        string temp = LoadString(key, tempDefult);

        float result;

        if (float.TryParse(temp, out result))
        {
            return result;
        }

        return defult;
    }

    public static bool LoadBool(string key, bool defult)
    {
        string tempDefult = defult.ToString();

        string temp = LoadString(key, tempDefult);

        bool result;

        if (bool.TryParse(temp, out result))
        {
            return result;
        }

        return defult;
    }

    public static string LoadString(string key, string defult)
    {
        string data = PlayerPrefs.GetString(key, defult);


        return data;
    }


}
