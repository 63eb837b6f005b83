/*
 * Schedules local Android notifications when the app pauses or quits, and cancels them when it
 * starts or resumes. SetNotification picks, for each reminder, the Japanese or the other-language
 * entry by SaveData.SettingLanguage. It then schedules a free-coin reminder, a bank-reset warning
 * and four spin reminders, each only while SettingNotification is on. InitNotification clears both
 * immediate and scheduled notifications, so reopening the app never leaves earlier reminders
 * pending.
 */
using UnityEngine;
using Cross.Android;

public class NotificationController : MonoBehaviour
{
    /// <summary>
    /// Entries come in pairs that share the first argument, Japanese first and the other language
    /// second. SetNotification reads them by fixed position, with index 2k for Japanese and 2k+1
    /// otherwise, so reordering or removing entries changes which text each reminder uses.
    /// </summary>
    private readonly Notification.Parameter[] Parameters = new Notification.Parameter[] {
        new Notification.Parameter(0, "フリーコインがもらえます！今すぐ獲得しよう!!", "Casino Slots", "フリーコインがもらえます！今すぐ獲得しよう!!", 0),
        new Notification.Parameter(0, "Collect your Free coin bonus Now!.", "Casino Slots", "Collect your Free coin bonus Now!.", 0),
        new Notification.Parameter(1, "超お得な貯金箱があと1日でリセットされてしまいます！", "Casino Slots", "超お得な貯金箱があと1日でリセットされてしまいます！", 0),
        new Notification.Parameter(1, "Charge coin is sold at until today!", "Casino Slots", "Charge coin is sold at until today!", 0),
        new Notification.Parameter(2, "今日の運勢は最高かも!試しにスピンさせてみよう！", "Casino Slots", "今日の運勢は最高かも!試しにスピンさせてみよう！", 0),
        new Notification.Parameter(2, "Wish you a wonderful day for you.", "Casino Slots", "Wish you a wonderful day for you.", 0),
        new Notification.Parameter(3, "今日の運勢はきっと最高!スピンさせてみよう！", "Casino Slots", "今日の運勢はきっと最高!スピンさせてみよう！", 0),
        new Notification.Parameter(3, "Wish you a wonderful day for you.", "Casino Slots", "Wish you a wonderful day for you.", 0),
        new Notification.Parameter(4, "今日の運勢こそ最高!そろそろスピンさせてみよう！", "Casino Slots", "今日の運勢こそ最高!そろそろスピンさせてみよう！", 0),
        new Notification.Parameter(4, "Wish you a wonderful day for you.", "Casino Slots", "Wish you a wonderful day for you.", 0),
        new Notification.Parameter(5, "1回だけでもいいのでスピンさせてみよう！", "Casino Slots", "1回だけでもいいのでスピンさせてみよう！", 0),
        new Notification.Parameter(5, "Wish you a wonderful day for you.", "Casino Slots", "Wish you a wonderful day for you.", 0),
    };

    void Start()
    {
        InitNotification();
    }

    void SetNotification()
    {
        if (Parameters == null
            && Parameters.Length <= 0)
        {
            return;
        }
        // フリーコイン通知セット
        Notification.Parameter freeCoin = Parameters[0];
        // Any language other than Japanese takes the second entry of the pair.
        if(SaveData.SettingLanguage != SaveData.Language.Japanese)
        {
            // 日本語以外なら
            if(Parameters.Length > 1)
            {
                freeCoin = Parameters[1];
            }
        }
        if(SaveData.SettingNotification == true
            && SaveData.instance.data.collectTime > 0
            && freeCoin != null)
        {
            // collectTime is scaled by 1000 into the millisecond delay, so 3600 becomes 3,600,000
            // ms.
            long delay = (long)(SaveData.instance.data.collectTime * 1000);
            Notification.SetNotificationSchedule(freeCoin.id, freeCoin.ticker, freeCoin.title, freeCoin.text, delay);
        }

        // 貯金箱通知セット
        Notification.Parameter bank = Parameters[2];
        if(SaveData.SettingLanguage != SaveData.Language.Japanese)
        {
            // 日本語以外なら
            if(Parameters.Length > 3)
            {
                bank = Parameters[3];
            }
        }
        // The bank warning is set only when more than a day (86400) remains before the reset.
        if(SaveData.SettingNotification == true
            && SaveData.instance.data.bankResetTime > 86400
            && bank != null)
        {
            // It fires one day before the reset: a bankResetTime of 90000 gives (90000-86400)*1000
            // = 3,600,000 ms.
            long delay = (long)((SaveData.instance.data.bankResetTime - 86400) * 1000);
            Notification.SetNotificationSchedule(bank.id, bank.ticker, bank.title, bank.text, delay);
        }

        // スピンコール
        Notification.Parameter spin1 = Parameters[4];
        if(SaveData.SettingLanguage != SaveData.Language.Japanese)
        {
            if(Parameters.Length > 5)
            {
                spin1 = Parameters[5];
            }
        }
        if(SaveData.SettingNotification == true
            && spin1 != null)
        {
            // 86,400,000 ms, one day after the app is left.
            long delay = 86400 * 1000;
            Notification.SetNotificationSchedule(spin1.id, spin1.ticker, spin1.title, spin1.text, delay);
        }
        // スピンコール2
        Notification.Parameter spin2 = Parameters[6];
        if(SaveData.SettingLanguage != SaveData.Language.Japanese)
        {
            if(Parameters.Length > 7)
            {
                spin2 = Parameters[7];
            }
        }
        if(SaveData.SettingNotification == true
            && spin2 != null)
        {
            // One and a half days: 86,400,000 times 1.5 gives 129,600,000 ms.
            long delay = (long)(86400 * 1000 * 1.5f);
            Notification.SetNotificationSchedule(spin2.id, spin2.ticker, spin2.title, spin2.text, delay);
        }
        // スピンコール3
        Notification.Parameter spin3 = Parameters[8];
        if(SaveData.SettingLanguage != SaveData.Language.Japanese)
        {
            if(Parameters.Length > 9)
            {
                spin3 = Parameters[9];
            }
        }
        if(SaveData.SettingNotification == true
            && spin3 != null)
        {
            // Two days, 172,800,000 ms.
            long delay = 86400 * 1000 * 2;
            Notification.SetNotificationSchedule(spin3.id, spin3.ticker, spin3.title, spin3.text, delay);
        }
        // スピンコール4
        Notification.Parameter spin4 = Parameters[10];
        if(SaveData.SettingLanguage != SaveData.Language.Japanese)
        {
            if(Parameters.Length > 11)
            {
                spin4 = Parameters[11];
            }
        }
        if(SaveData.SettingNotification == true
            && spin4 != null)
        {
            // Three days, 259,200,000 ms.
            long delay = 86400L * 1000 * 3;
            Notification.SetNotificationSchedule(spin4.id, spin4.ticker, spin4.title, spin4.text, delay);
        }
    }

    void InitNotification()
    {
        // Besides the blanket cancel, every schedule id from 0 up to the table length is
        // cancelled, which covers every id used in Parameters.
        Notification.CancelNotificationAll();
        for(int i = 0, n = Parameters.Length; i < n; i++)
        {
            Notification.CancelNotificationSchedule(i);
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Pausing schedules the reminders, and resuming clears them so they do not fire while the
        // app is in use.
        if(pause)
        {
            SetNotification();
        }
        else
        {
            InitNotification();
        }
    }

    void OnApplicationQuit()
    {
        // Quitting schedules the same reminders as pausing.
        SetNotification();
    }
}
