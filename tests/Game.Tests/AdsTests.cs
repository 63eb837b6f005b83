/*
 * End-to-end tests of the game's ads and analytics against a local game server. Each test gets its
 * own temporary device folder and server, boots the Start scene's MainManager, then moves the
 * engine frame by frame until expected log lines or server calls appear. The tests cover the lobby
 * video reward and its daily limit, the level-up video reward, interstitial choice by server
 * shares, and the ordering of analytics setup and purchase reports. Private fields are read and
 * set through EngineHost.Get and EngineHost.Set.
 */
using UnityEngine;
using Xunit;

public class AdsTests : IDisposable
{
    /// <summary>
    /// A fresh server for each test. Dispose stops it, so state written by one test never reaches
    /// the next.
    /// </summary>
    readonly GameServer.Server server;
    MainManager main;

    public AdsTests()
    {
        // A random folder name keeps each test's device data and server data apart, even when
        // tests run one after another.
        var dir = Path.Combine(Path.GetTempPath(), "ads-" + Guid.NewGuid().ToString("N"));
        TestDevice.Reset(Path.Combine(dir, "app"));
        server = new GameServer.Server(Path.Combine(dir, "server")).Start();
    }

    public void Dispose()
    {
        server.Dispose();
    }

    /// <summary>The kept MainManager object of the Start scene, once registration has run its setup.</summary>
    void Boot()
    {
        Scenes.BuildMainManager();
        main = MainManager.instance;
        // The analytics user id line is the last mark that registration setup has run. The two
        // extra frames let objects created by that setup finish their first updates.
        Assert.True(EngineHost.RunUntil(() => Logged("Firebase Analytics: user id")));
        EngineHost.Step(2);
    }

    static bool Logged(string start)
    {
        // Prefix match against every line logged since the device was reset.
        return EngineHost.Log.Any(l => l.StartsWith(start));
    }

    GameServer.Call ActionLog(string category)
    {
        // The most recent InsertLogAction call for this category, or null until one arrives. The
        // tests use category "0" for the lobby video reward and "1" for the level-up video.
        return server.Log.LastOrDefault(c => c.Endpoint == "InsertLogAction" && c["category_id"] == category);
    }

    [Fact]
    public void VideoReward_ShowsLevelCoinsPlaysAndPaysOnCloseUntilDailyLimit()
    {
        Boot();
        // Level 45 is the level at which this test expects the reward label to read "c500" and the
        // reward to be 500 coins.
        EngineHost.Set(Leveling.instance, "levelCurrent", 45);
        Scenes.BuildLobby();
        EngineHost.Step();
        var ads = GameObject.Find("Video Reward").GetComponent<UnityAdsButton>();
        var button = (GameObject)EngineHost.Get(ads, "buttonObject");
        var getWindow = (MessageWindow)EngineHost.Get(ads, "getWindow");
        Assert.True(button.activeSelf);
        Assert.Equal("c500", ((UILabel)EngineHost.Get(ads, "getcoinLabel")).text);
        int credit = SaveData.instance.data.credit;

        ads.OnClick();
        // Waiting for the window to open and then a further second shows that nothing is paid
        // while the window stays open.
        Assert.True(EngineHost.RunUntil(() => getWindow.openFlag));
        EngineHost.RunSeconds(1);
        Assert.Equal(credit, SaveData.instance.data.credit);
        // Closing the window is what pays the reward. The server log entry arrives with it, so
        // waiting for the log also waits for the credit.
        getWindow.Close();
        Assert.True(EngineHost.RunUntil(() => ActionLog("0") != null));
        Assert.Equal(credit + 500, SaveData.instance.data.credit);
        Assert.Equal((credit + 500).ToString("#,0"), GameObject.Find("Coin Label").GetComponent<UILabel>().text);
        Assert.Equal(1, SaveData.instance.data.videoRewardCount);
        Assert.Equal("500", ActionLog("0")["state02"]);

        // With the server's daily video count set to 1, the next frame must hide the button.
        ServerDate.VideoAdDailyCount = 1;
        EngineHost.Step();
        Assert.False(button.activeSelf);
    }

    [Fact]
    public void LevelUpVideo_PaysLevelRewardAgainToSlotAndHidesButton()
    {
        Boot();
        Scenes.BuildSlot(0);
        EngineHost.Step(2);
        var credits = GameObject.Find("SlotManager").GetComponent<SlotCredits>();
        var videoButton = (GameObject)EngineHost.Get(Leveling.instance, "rewardVideoButton");
        // Giving exactly level 1's xp from the table causes one level-up. The returned reward must
        // match the level-up reward table for that level.
        int reward = Leveling.instance.AwardXp(ConstantData.LevelTable[1]);
        Assert.Equal(ConstantData.LevelUpRewardTable[1], reward);
        Assert.True(videoButton.activeSelf);
        int before = credits.credits;

        Leveling.instance.OnClick();
        // Clicking the level button plays the video and pays the same reward again, to the slot's
        // credits rather than to saved data.
        Assert.True(EngineHost.RunUntil(() => ActionLog("1") != null));
        Assert.Equal(before + reward, credits.credits);
        Assert.False(videoButton.activeSelf);
        Assert.Equal(reward.ToString(), ActionLog("1")["state02"]);
        // Five more frames with no change show that the reward is paid only once.
        EngineHost.Step(5);
        Assert.Equal(before + reward, credits.credits);
    }

    [Fact]
    public void Interstitials_LoadAtStartAndShowByServerShares()
    {
        Boot();
        Assert.True(Logged("AdMob interstitial interstitial: load (test devices: SIMULATOR)"));
        Assert.True(Logged("AppLovin: preload interstitial"));
        // A probability of 100 makes every call show an interstitial, and a 100 share for the
        // first network sends all of them there.
        ServerDate.InterstitialProbability = 100;
        ServerDate.InterstitialAdmob = 100;

        main.DisplayInterstitial();
        Assert.True(EngineHost.RunUntil(() => Logged("HandleInterstitialClosed")));
        Assert.True(Logged("AdMob interstitial interstitial: show"));
        Assert.False(Logged("AppLovin: show"));

        ServerDate.InterstitialAdmob = 0;
        ServerDate.InterstitialAppLovin = 100;
        main.DisplayInterstitial();
        Assert.True(Logged("AppLovin: show interstitial"));

        // With probability 0 nothing is shown, so the count of logged "show" lines stays the same
        // across the call.
        ServerDate.InterstitialProbability = 0;
        int shown = EngineHost.Log.Count(l => l.Contains("show"));
        main.DisplayInterstitial();
        Assert.Equal(shown, EngineHost.Log.Count(l => l.Contains("show")));
    }

    [Fact]
    public void Analytics_InitializeSetsUserAfterDependencyCheckLoginAndPurchaseReport()
    {
        Boot();
        var log = EngineHost.Log;
        // IndexOf needs an exact line. The later asserts then check that the user property and the
        // user id were logged after the dependency check.
        int check = log.IndexOf("Firebase: dependencies available");
        Assert.True(check >= 0);
        Assert.True(log.IndexOf("Firebase Analytics: user property sign_up_method = Google") > check);
        Assert.True(log.IndexOf("Firebase Analytics: user id " + MainManager.User.GenerateId) > check);

        JALNEDOR.Firebase.Analytics.Login();
        // The login event must be the very last line logged, so the call logs synchronously.
        Assert.Equal("Firebase Analytics: event login", log.Last());

        // A single purchase of this product id must give the revenue reports below, at 120 JPY
        // each.
        main.OnPurchaseSeccess(new JALNEDOR.Purchase.PurchaseJson { productId = "casino_slot_coin_1" });
        Assert.Contains("Google Analytics: transaction casino_slot_coin_1 (casino_slot_coin_1) revenue 120 tax 0 shipping 0 JPY", log);
        Assert.Contains("AppsFlyer: af_purchase revenue 120", log);
        Assert.Contains("Tapjoy: purchase casino_slot_coin_1 120 JPY", log);
    }
}
