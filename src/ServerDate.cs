/*
 * Static int settings stored in PlayerPrefs under fixed keys, each with a default when unset. The
 * defaults are 5 daily videos, 100 for coin return, 30 for interstitial chance, and 50 each for
 * the AdMob and AppLovin shares. The setters do not call PlayerPrefs.Save, so writes reach disk
 * only when Unity flushes PlayerPrefs, such as on quit.
 */
using UnityEngine;

public class ServerDate : MonoBehaviour
{
    private const string VideoAdDailyCountKey = "VideoAdDailyCountKey";
    private const string CoinReturnParcentKey = "CoinReturnParcentKey";
    private const string InterstitialProbabilityKey = "InterstitialProbabilityKey";
    private const string InterstitialAdmobKey = "InterstitialAdmobKey";
    private const string InterstitialAppLovinKey = "InterstitialAppLovinKey";
    
    //動画広告一日当たりの表示回数
    public static int VideoAdDailyCount
    {
        get
        {
            // ShopManager compares SaveData.VideoRewardCount against this value to disable the
            // reward button.
            return PlayerPrefs.GetInt(VideoAdDailyCountKey, 5);
        }
        set
        {
            PlayerPrefs.SetInt(VideoAdDailyCountKey, value);
        }
    }
    
    //リワード広告による100％コインゲット確率
    public static int CoinReturnParcent
    {
        get
        {
            return PlayerPrefs.GetInt(CoinReturnParcentKey, 100);
        }

        set
        {
            PlayerPrefs.SetInt(CoinReturnParcentKey, value);
        }
    }
    
    //インタースティシャルが表示される確立(初期値30%)
    public static int InterstitialProbability
    {
        get
        {
            // These are percent values, but nothing here clamps them to 0–100 or makes the two
            // network shares add up to 100.
            return PlayerPrefs.GetInt(InterstitialProbabilityKey, 30);
        }

        set
        {
            PlayerPrefs.SetInt(InterstitialProbabilityKey, value);
        }
    }
    
    //インタースティシャルをAdMob(ADMOB)から表示する確立(初期値50%)
    public static int InterstitialAdmob
    {
        get
        {
            return PlayerPrefs.GetInt(InterstitialAdmobKey, 50);
        }

        set
        {
            PlayerPrefs.SetInt(InterstitialAdmobKey, value);
        }
    }
    
    //インタースティシャルをAppLovin(APPLOVIN)から表示する確立(初期値50%)
    public static int InterstitialAppLovin
    {
        get
        {
            return PlayerPrefs.GetInt(InterstitialAppLovinKey, 50);
        }

        set
        {
            PlayerPrefs.SetInt(InterstitialAppLovinKey, value);
        }
    }
}
