using System;
using JALNEDOR.Json;

/// <summary>
/// Replies of the game's own server requests (login, recovery; the logs take a LoginJson too).
/// </summary>
public class SlotJson
{
    [Serializable]
    public class LoginJson : JsonBase
    {
        public LoginUser user;
    }

    /// <summary>
    /// login_time is the server's DateTime ticks; sale time limits are in minutes.
    /// </summary>
    [Serializable]
    public class LoginUser
    {
        public int delete_flag;
        public int login_bonus_flag;
        public int total_login;
        public string login_time;
        public int sale_category1_id;
        public int sale_category1_sale_id;
        public int sale_category1_time_limit;
        public int sale_category2_id;
        public int sale_category2_sale_id;
        public int sale_category2_time_limit;
    }

    [Serializable]
    public class DetaRecoverJson : JsonBase
    {
        public RecoverUserData userData;
    }

    /// <summary>
    /// The progress the server holds; language is the SaveData.SettingLanguage value.
    /// </summary>
    [Serializable]
    public class RecoverUserData
    {
        public int coin;
        public int bank;
        public int exp;
        public int language;
    }
}
