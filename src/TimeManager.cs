/*
 * Counts down the saved collect, bank-reset and two sale timers in seconds, both every frame and
 * for time spent away. InitTimer(long) takes the server login time in ticks and subtracts the
 * seconds since the stored logout ticks. It then records that login time with the local clock
 * reading, so later logout times are server time plus local elapsed time. Pausing saves a logout
 * time, and resuming subtracts the local time spent paused.
 */
using UnityEngine;
using System;

public class TimeManager :MonoBehaviour
{
    /// <summary>
    /// The last instance to wake overwrites this field, with no duplicate check.
    /// </summary>
    public static TimeManager instance;

    /// <summary>
    /// Set by the first InitTimer(long), and pausing saves a logout time only after it is set.
    /// </summary>
    public static bool firstflag = false;

    // ログイン時
    private DateTime logintime;

    // ログアウト時
    private DateTime logouttime;
    /// <summary>
    /// The local clock at login, and elapsed local time is measured from it.
    /// </summary>
    private DateTime logintimefront;

    void Awake ()
    {
        instance = this;
    }

    public void InitTimer(long loginTime)
    {
        Debug.Log(loginTime.ToString());
        long minusTime = 0;
        // A default DateTime has 0 ticks, so a stored logout of 0 means none was recorded and no
        // time is deducted.
        if (SaveData.logOutTime != new DateTime().Ticks)
        {
            // Ticks are 100 ns, so dividing by TicksPerSecond gives whole seconds; for example,
            // 36,000,000,000 ticks gives 3600 seconds.
            minusTime = (loginTime - SaveData.logOutTime) / TimeSpan.TicksPerSecond;
        }
        Debug.Log(minusTime.ToString());
        
        // Time is deducted before logOutTime is overwritten with the new login time.
        CalculationTimer(minusTime);

        SaveData.logOutTime = loginTime;

        logintimefront = DateTime.Now;
        logintime = new DateTime(loginTime);
        firstflag = true;
    }

    private void InitTimer()
    {
        // A default logouttime means no pause was recorded since start, so nothing is deducted.
        if (logouttime.CompareTo(new DateTime()) != 0)
        {
            long minusTime = (DateTime.Now.Ticks - logouttime.Ticks) / TimeSpan.TicksPerSecond;
            CalculationTimer(minusTime);
        }
    }
    
    /// <summary>
    /// Only positive timers are reduced, and each is clamped at zero; for example, collectTime 300
    /// minus 500 s away gives -200, which becomes 0.
    /// </summary>
    private void CalculationTimer(long minustime)
    {
        if (SaveData.instance.data.collectTime > 0)
        {
            SaveData.instance.data.collectTime -= minustime;
            if (SaveData.instance.data.collectTime <= 0)
            {
                SaveData.instance.data.collectTime = 0;
            }
        }

        if (SaveData.instance.data.bankResetTime > 0)
        {
            SaveData.instance.data.bankResetTime -= minustime;
            if (SaveData.instance.data.bankResetTime <= 0)
            {
                SaveData.instance.data.bankResetTime = 0;
            }
        }

        if (SaveData.instance.data.saleCategory1Time > 0)
        {
            SaveData.instance.data.saleCategory1Time -= minustime;
            if (SaveData.instance.data.saleCategory1Time <= 0)
            {
                SaveData.instance.data.saleCategory1Time = 0;
            }
        }
        if (SaveData.instance.data.saleCategory2Time > 0)
        {
            SaveData.instance.data.saleCategory2Time -= minustime;
            if (SaveData.instance.data.saleCategory2Time <= 0)
            {
                SaveData.instance.data.saleCategory2Time = 0;
            }
        }
    }


    // Update is called once per frame
	void Update () 
    {
        // Each frame every timer loses the frame time and is clamped at zero.
        SaveData.instance.data.collectTime -= Time.deltaTime;
        if(SaveData.instance.data.collectTime <= 0)
        {
            SaveData.instance.data.collectTime = 0;
        }
        SaveData.instance.data.bankResetTime -= Time.deltaTime;
        // While the bank timer sits at zero, each frame resets betBank to 7000 times a level
        // multiplier; for example, level 45 gives 2, so 14000, and levels below 20 give 1, so
        // 7000.
        if( SaveData.instance.data.bankResetTime <= 0 )
        {
            SaveData.instance.data.bankResetTime = 0;
            float value = 1;
            if( Leveling.instance.GetLevel() >= 20 && Leveling.instance.GetLevel() < 40 )
            {
                value = 1.5f;
            } else if( Leveling.instance.GetLevel() >= 40 && Leveling.instance.GetLevel() < 60 )
            {
                value = 2f;
            } else if( Leveling.instance.GetLevel() >= 60 && Leveling.instance.GetLevel() < 80 )
            {
                value = 3f;
            } else if( Leveling.instance.GetLevel() >= 80 && Leveling.instance.GetLevel() < 100 )
            {
                value = 4.5f;
            } else if( Leveling.instance.GetLevel() >= 100 && Leveling.instance.GetLevel() < 120 )
            {
                value = 7f;
            } else if( Leveling.instance.GetLevel() >= 120 && Leveling.instance.GetLevel() < 150 )
            {
                value = 10f;
            } else if( Leveling.instance.GetLevel() >= 150 )
            {
                value = 12f;
            }
            SaveData.instance.data.betBank = (int)( 7000 * value );
        }
        SaveData.instance.data.saleCategory1Time -= Time.deltaTime;
        if( SaveData.instance.data.saleCategory1Time <= 0 )
        {
            SaveData.instance.data.saleCategory1Time = 0;
        }
        SaveData.instance.data.saleCategory2Time -= Time.deltaTime;
        if( SaveData.instance.data.saleCategory2Time <= 0 )
        {
            SaveData.instance.data.saleCategory2Time = 0;
        }
    }
    
    public void ApplicationQuit()
    {
        // The logout time is the server login time plus the local time elapsed since login.
        SaveData.logOutTime = logintime.Add(DateTime.Now - logintimefront).Ticks;
    }

    void OnApplicationPause( bool pauseStatus )
    {
        if( pauseStatus )
        {
            if (firstflag == true)
            {
                SaveData.logOutTime = logintime.Add(DateTime.Now - logintimefront).Ticks;

                // The local pause moment, which the parameterless InitTimer uses on resume.
                logouttime = DateTime.Now;
            }
        } else
        {
            InitTimer();
        }
    }
}
