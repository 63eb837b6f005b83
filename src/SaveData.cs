/*
 * Keeps the game's persistent values, such as credit, XP, bet bank, settings and sale timers, in
 * storage through EncryptedPlayerPrefs, with one static property per key that reads or writes on
 * every access. On Awake the component registers itself as instance and copies eleven of those
 * values into its Data object; callers then change data in memory and call Save to write all
 * eleven back at once. Values outside Data, such as BillingPoint, RegisterId or SettingBGM, are
 * read and written only through their static properties.
 */
using UnityEngine;
using System;

/// <summary>
/// This class holds the save data. Values in Data are cached in memory and saved only through
/// Save, while the static properties read and write storage on every access.
/// </summary>
public class SaveData : MonoBehaviour
{
    // SaveDataにFlagを落とす決め事
    // int はそのまま
    // float,string はそのまま

    // SettingLanguage の値
    public static class Language
    {
        /// <summary>
        /// Equals SettingLanguageDefault, so a player with no saved language setting reads as
        /// Japanese.
        /// </summary>
        public const int Japanese = 0;
    }

    /// <summary>
    /// In-memory copy of the values that Load fills and Save writes back; each field pairs with the
    /// static property of the same name.
    /// </summary>
    [Serializable]
    public class Data
    {
        public float collectTime;
        public float bankResetTime;
        public int credit;
        public int currentXP;
        public int videoRewardCount;
        public float betBank;
        public bool settingSE;
        public float saleCategory1Time;
        public float saleCategory2Time;
        public int saleCategory1SaleID;
        public int saleCategory2SaleID;
    }

    /// <summary>
    /// Assigned in Awake, so it stays null until a SaveData component has woken, and a second
    /// component would replace the first.
    /// </summary>
    public static SaveData instance;

    // Saveデータの定義が変更になったら新規で作成する変数を定義する
    public Data data = new Data();

    // ゲーム起動終了時の保存やロード
    const string LogOutTimeDefault = "0";
    const string LogOutTimeKey = "LogOutTimeKey";

    // Data
    const float CollectTimeDefault = 0.0f;
    /// <summary>
    /// Values are stored under this string, not under the constant's name; changing the string
    /// leaves values saved under the old key unread.
    /// </summary>
    const string CollectTimeKey = "ConnectTimeKey";

    const float BankResetTimeDefault = 0.0f;
    const string BankResetTimeKey = "BankResetTimeKey";

    const int CreditDefault = 3000;
    const string CreditSaveKey = "CreditSaveKey";

    /// <summary>
    /// Kept as text because betBank is stored as a string, and public so other code can use the
    /// same key and default.
    /// </summary>
    public const string BetBankDefault = "7000";
    public const string BetBankSaveKey = "BetBankSaveKey";

    const int CurrentXPDefault = 0;
    const string CurrentXPKey = "CurrentXPKey";

    const int BillingPointDefault = 0;
    const string BillingPointKey = "BillingPointKey";

    const string RegisterIdDefault = "";
    const string RegisterIdKey = "RegisterIdKey";

    // Video用の報酬で連続ダブルアップに使うキー
    const int VideoRewardCountDefault = 0;
    const string VideoRewardCountKey = "VideoRewardCountKey";

    // Slotエンド数 プロモーションダイアログに使用
    const int SlotEndCountDefault = 0;
    const string SlotEndCountKey = "SlotEndCountKey";

    // コイン購入成功時のフラグ
    const string billingflagKey = "billingflagKey";

    // レート表示フラグ
    const string RateFlagKey = "RateFlagKey";

    // Setting
    const bool SettingBGMDefault = true;
    const string SettingBGMKey = "SettingBGMKey";

    const bool SettingSEDefault = true;
    const string SettingSEKey = "SettingSEKey";

    const bool SettingNotificationDefault = true;
    const string SettingNotificationKey = "SettingNotificationKey";

    const int SettingLanguageDefault = 0;
    const string SettingLanguageKey = "SettingLanguageKey";

    const int ChangeProbabilityCountDefault = 0;
    const string ChangeProbabilityCountKey = "ChangeProbabilityCountKey";

    const bool StarterFlagDefault = false;
    const string StarterFlagDefaultKey = "StarterFlagDefaultKey";

    // Sale
    const int SaleCategory1IDDefault = 0;
    const string SaleCategory1IDKey = "SaleCategory1IDKey";

    const int SaleCategory1SaleIDDefault = 0;
    const string SaleCategory1SaleIDKey = "SaleCategory1SaleIDKey";

    /// <summary>
    /// Int defaults like this one are passed to LoadFloat and convert implicitly to float, so 0
    /// becomes 0.0f.
    /// </summary>
    const int SaleCategory1TimeDefault = 0;
    const string SaleCategory1TimeKey = "SaleCategory1TimeKey";

    const int SaleCategory2IDDefault = 0;
    const string SaleCategory2IDKey = "SaleCategory2IDKey";

    const int SaleCategory2SaleIDDefault = 0;
    const string SaleCategory2SaleIDKey = "SaleCategory2SaleIDKey";

    const int SaleCategory2TimeDefault = 0;
    const string SaleCategory2TimeKey = "SaleCategory2TimeKey";

    /// <summary>
    /// instance is set before Load so the reference exists as soon as the data is filled.
    /// </summary>
    void Awake()
    {
        instance = this;

        // Saveデータ読み込み
        Load();
    }

    /// <summary>
    /// Copies from storage into data, one property read per field; a field added to Data needs a
    /// line here and a matching one in Save, or it will keep its C# default or never be written.
    /// </summary>
    void Load()
    {
        // 新しければ読み込み処理を更新
        data.collectTime = collectTime;
        data.bankResetTime = bankResetTime;
        data.credit = credit;
        data.currentXP = currentXP;
        data.videoRewardCount = VideoRewardCount;
        data.betBank = betBank;
        data.settingSE = SettingSE;
        data.saleCategory1Time = SaleCategory1Time;
        data.saleCategory2Time = SaleCategory2Time;
        data.saleCategory1SaleID = SaleCategory1SaleID;
        data.saleCategory2SaleID = SaleCategory2SaleID;
    }

    /// <summary>
    /// Writes every Data field back through its static setter, one storage write per field; any
    /// value set directly on a matching static property, such as SettingSE or VideoRewardCount,
    /// since Load is overwritten here by the value held in data.
    /// </summary>
    public void Save()
    {
        // 新しければ保存処理を更新
        collectTime = data.collectTime;
        bankResetTime = data.bankResetTime;
        credit = data.credit;
        currentXP = data.currentXP;
        VideoRewardCount = data.videoRewardCount;
        betBank = data.betBank;
        SettingSE = data.settingSE;
        SaleCategory1Time = data.saleCategory1Time;
        SaleCategory2Time = data.saleCategory2Time;
        SaleCategory1SaleID = data.saleCategory1SaleID;
        SaleCategory2SaleID = data.saleCategory2SaleID;
    }

    #region ゲーム起動時保存

    // Encryptのところは他に保存しているところがないかを探すのに
    // キーが必要なので文字列とキーを定義しておいて利用する
    // キー名の定義

    // ゲーム終了時の時間
    public static long logOutTime
    {
        // With no saved value the default is the tick count of the default DateTime, which is 0,
        // so the text "0" parses to 0; Int64.Parse throws if the stored text is not a whole
        // number.
        get { return Int64.Parse(EncryptedPlayerPrefs.LoadString(LogOutTimeKey, new System.DateTime().Ticks.ToString())); }
        set { EncryptedPlayerPrefs.SaveString(LogOutTimeKey, value.ToString()); }
    }
    #endregion

    #region Data Load Save
    // データセーブ時読み込み

    // 最終回収時間
    static float collectTime
    {
        get { return EncryptedPlayerPrefs.LoadFloat(CollectTimeKey, CollectTimeDefault); }
        set { EncryptedPlayerPrefs.SaveFloat(CollectTimeKey, value); }
    }

    // ベットバンクのリセット時間
    static float bankResetTime
    {
        get { return EncryptedPlayerPrefs.LoadFloat(BankResetTimeKey, BankResetTimeDefault); }
        set { EncryptedPlayerPrefs.SaveFloat(BankResetTimeKey, value); }
    }

    // ベースクレジット
    static int credit
    {
        // A first launch with nothing saved starts with 3000 credit.
        get { return EncryptedPlayerPrefs.LoadInt(CreditSaveKey, CreditDefault); }
        set { EncryptedPlayerPrefs.SaveInt(CreditSaveKey, value); }
    }

    // ベットバンク
    static float betBank
    {
        // Stored as text, so the float goes through ToString on save and Single.Parse on load;
        // both use the current culture, and with no saved value "7000" parses to 7000f.
        get { return Single.Parse(EncryptedPlayerPrefs.LoadString(BetBankSaveKey, BetBankDefault)); }
        set { EncryptedPlayerPrefs.SaveString(BetBankSaveKey, value.ToString()); }
    }

    // ベースXP
    static int currentXP
    {
        get { return EncryptedPlayerPrefs.LoadInt(CurrentXPKey, CurrentXPDefault); }
        set { EncryptedPlayerPrefs.SaveInt(CurrentXPKey, value); }
    }

    // 課金ポイント
    public static int BillingPoint
    {
        get { return EncryptedPlayerPrefs.LoadInt(BillingPointKey, BillingPointDefault); }
        set { EncryptedPlayerPrefs.SaveInt(BillingPointKey, value); }
    }

    // DeviceID
    public static string RegisterId
    {
        // Not part of Data, so reads and writes here reach storage immediately without Save.
        get { return EncryptedPlayerPrefs.LoadString(RegisterIdKey, RegisterIdDefault); }
        set { EncryptedPlayerPrefs.SaveString(RegisterIdKey, value); }
    }

    // Video用報酬カウント
    public static int VideoRewardCount
    {
        get { return EncryptedPlayerPrefs.LoadInt(VideoRewardCountKey, VideoRewardCountDefault); }
        set { EncryptedPlayerPrefs.SaveInt(VideoRewardCountKey, value); }
    }

    // Slotエンド数 プロモーションダイアログに使用
    public static int SlotEndCount
    {
        get { return EncryptedPlayerPrefs.LoadInt(SlotEndCountKey, SlotEndCountDefault); }
        set { EncryptedPlayerPrefs.SaveInt(SlotEndCountKey, value); }
    }
    // コイン購入成功時のフラグ
    public static bool billingflag
    {
        // Reads false when nothing has been saved under this key.
        get { return EncryptedPlayerPrefs.LoadBool(billingflagKey, false); }
        set { EncryptedPlayerPrefs.SaveBool(billingflagKey, value); }
    }

    // レート表示フラグ
    public static bool RateFlag
    {
        get { return EncryptedPlayerPrefs.LoadBool(RateFlagKey, false); }
        set { EncryptedPlayerPrefs.SaveBool(RateFlagKey, value); }
    }
    #endregion

    #region Setting Key Value
    // BGMオンオフ
    public static bool SettingBGM
    {
        get { return EncryptedPlayerPrefs.LoadBool(SettingBGMKey, SettingBGMDefault); }
        set { EncryptedPlayerPrefs.SaveBool(SettingBGMKey, value); }
    }

    // SEオンオフ
    public static bool SettingSE
    {
        // Also cached in data.settingSE; code that reads data sees the value from the last Load or
        // in-memory change, not a later direct write here.
        get { return EncryptedPlayerPrefs.LoadBool(SettingSEKey, SettingSEDefault); }
        set { EncryptedPlayerPrefs.SaveBool(SettingSEKey, value); }
    }

    // プッシュ通知オンオフ
    public static bool SettingNotification
    {
        get { return EncryptedPlayerPrefs.LoadBool(SettingNotificationKey, SettingNotificationDefault); }
        set { EncryptedPlayerPrefs.SaveBool(SettingNotificationKey, value); }
    }

    // 言語切り替え
    public static int SettingLanguage
    {
        // Holds an int compared against the Language constants; 0 is the only one defined.
        get { return EncryptedPlayerPrefs.LoadInt(SettingLanguageKey, SettingLanguageDefault); }
        set { EncryptedPlayerPrefs.SaveInt(SettingLanguageKey, value); }
    }

    // 確率変動回数
    public static int ChangeProbabilityCount
    {
        get { return EncryptedPlayerPrefs.LoadInt(ChangeProbabilityCountKey, ChangeProbabilityCountDefault); }
        set { EncryptedPlayerPrefs.SaveInt(ChangeProbabilityCountKey, value); }
    }

    // 初回スタートフラグ
    public static bool StarterFlag
    {
        get { return EncryptedPlayerPrefs.LoadBool(StarterFlagDefaultKey, StarterFlagDefault); }
        set { EncryptedPlayerPrefs.SaveBool(StarterFlagDefaultKey, value); }
    }
    #endregion

    #region Sale
    // カテゴリID
    public static int SaleCategory1ID
    {
        // Unlike the sale ID and time of this category, the category ID is not copied into Data
        // and is used only through this property.
        get { return EncryptedPlayerPrefs.LoadInt(SaleCategory1IDKey, SaleCategory1IDDefault); }
        set { EncryptedPlayerPrefs.SaveInt(SaleCategory1IDKey, value); }
    }

    // セールID
    public static int SaleCategory1SaleID
    {
        get { return EncryptedPlayerPrefs.LoadInt(SaleCategory1SaleIDKey, SaleCategory1SaleIDDefault); }
        set { EncryptedPlayerPrefs.SaveInt(SaleCategory1SaleIDKey, value); }
    }

    // 残り時間
    public static float SaleCategory1Time
    {
        // Cached in data.saleCategory1Time, so Save replaces whatever was written here directly
        // with the in-memory value.
        get { return EncryptedPlayerPrefs.LoadFloat(SaleCategory1TimeKey, SaleCategory1TimeDefault); }
        set { EncryptedPlayerPrefs.SaveFloat(SaleCategory1TimeKey, value); }
    }

    // カテゴリID
    public static int SaleCategory2ID
    {
        get { return EncryptedPlayerPrefs.LoadInt(SaleCategory2IDKey, SaleCategory2IDDefault); }
        set { EncryptedPlayerPrefs.SaveInt(SaleCategory2IDKey, value); }
    }

    // セールID
    public static int SaleCategory2SaleID
    {
        get { return EncryptedPlayerPrefs.LoadInt(SaleCategory2SaleIDKey, SaleCategory2SaleIDDefault); }
        set { EncryptedPlayerPrefs.SaveInt(SaleCategory2SaleIDKey, value); }
    }

    // 残り時間
    public static float SaleCategory2Time
    {
        // Same pattern as category 1: time and sale ID are cached in Data, the category ID above
        // is not.
        get { return EncryptedPlayerPrefs.LoadFloat(SaleCategory2TimeKey, SaleCategory2TimeDefault); }
        set { EncryptedPlayerPrefs.SaveFloat(SaleCategory2TimeKey, value); }
    }


    #endregion
}
