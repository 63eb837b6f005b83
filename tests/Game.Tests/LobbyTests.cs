// The Lobby's login bonus, the day's counts, sales and machine locks, played from the Title's login
// on a new device and its second login of the day.
using Cross.Android;
using JALNEDOR.Purchase;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class LobbyTests : IDisposable
{
    readonly GameServer.Server server;

    /// <summary>
    /// Each test gets its own device folder and a game server on its own folder, so logins and
    /// saves never leak between tests. Dispose stops the server.
    /// </summary>
    public LobbyTests()
    {
        var dir = Path.Combine(Path.GetTempPath(), "lobby-" + Guid.NewGuid().ToString("N"));
        TestDevice.Reset(Path.Combine(dir, "app"));
        server = new GameServer.Server(Path.Combine(dir, "server")).Start();
    }

    public void Dispose()
    {
        server.Dispose();
    }

    /// <summary>The Start scene up to the Title, once the player is registered and purchasing ready.</summary>
    static void Boot()
    {
        Scenes.RegisterAll();
        EngineHost.LoadScene("Start");
        // Waits until the Title is loaded and purchasing has finished initializing, since later
        // steps buy products.
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Title"
            && PurchaseManager.IsInitialized == PurchaseManager.InitializeStatus.Complete));
    }

    /// <summary>Logs in from the Title (from the Lobby, back at the Title first) and opens the Lobby.</summary>
    static void Login()
    {
        // From the Lobby, the Title is loaded first. Two frames let the Title set up before Login,
        // and two more after the Lobby loads let it open its windows.
        if (Application.loadedLevelName != "Title")
        {
            SceneManager2.instance.Load("Title");
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Title"));
        }
        EngineHost.Step(2);
        GameObject.Find("Title").GetComponent<Title>().Login();
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Lobby"));
        EngineHost.Step(2);
    }

    static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    [Fact]
    public void LoginBonus_DaysFirstLoginShowsTheDaysChecksTakenFramesTodayAndPaysOnce_NotOnTheNextVisitOrLogin()
    {
        Boot();
        // The server's first user has two logins, so this login is the third. Icons 0 and 1 are
        // checked, icon 2 carries today's frame and shows 1,500, and credit becomes 3000 plus
        // LoginBonusTable[2].
        server.Users[0].totalLogin = 2;
        Login();
        var icons = (List<LoginBonusIcon>)EngineHost.Get(Find<LoginBonus>("Login Bonus"), "iconList");
        Assert.True(Find<MessageWindow>("Login Bonus Window").openFlag);
        Assert.Equal(ConstantData.LoginBonusTable.Length, icons.Count);
        Assert.Equal(new[] { true, true, false }, icons.Take(3).Select(i => i.check.gameObject.activeSelf));
        Assert.Equal(new[] { false, false, true, false }, icons.Take(4).Select(i => i.getFrame.gameObject.activeSelf));
        Assert.Equal("1,500", icons[2].coinNumLabel.text);
        int credit = 3000 + ConstantData.LoginBonusTable[2];
        Assert.Equal(credit, SaveData.instance.data.credit);
        Assert.Equal(credit.ToString("#,0"), GameObject.Find("Coin Label").GetComponent<UILabel>().text);

        var bonus = Find<LoginBonus>("Login Bonus");
        // Reloading the Lobby waits until the old LoginBonus object is destroyed. Neither the
        // second visit nor the next login may pay again or open the window.
        SceneManager2.instance.Load("Lobby");
        Assert.True(EngineHost.RunUntil(() => !bonus));
        EngineHost.Step(2);
        Login();
        Assert.Equal(credit, SaveData.instance.data.credit);
        Assert.False(Find<MessageWindow>("Login Bonus Window").openFlag);
    }

    [Fact]
    public void DaysCounts_DaysFirstLoginGivesFourRouletteSpinsAndRestartsVideos_SecondLoginNot()
    {
        Boot();
        // Videos watched are at the daily limit before the day's first login.
        SaveData.instance.data.videoRewardCount = ServerDate.VideoAdDailyCount;
        Login();
        // The day's first login sets four roulette spins and resets the video count to 0, so both
        // buttons show. After the counts are forced back, the second login changes neither, so
        // both buttons stay hidden.
        Assert.Equal(4, RouletteManager.RouletteBonusCount);
        Assert.NotNull(GameObject.Find("Roulette Button"));
        Assert.Equal(0, SaveData.VideoRewardCount);
        Assert.NotNull(GameObject.Find("Video Reward/Video Button"));

        RouletteManager.RouletteBonusCount = 0;
        SaveData.instance.data.videoRewardCount = ServerDate.VideoAdDailyCount;
        Login();
        Assert.Equal(0, RouletteManager.RouletteBonusCount);
        Assert.Null(GameObject.Find("Roulette Button"));
        Assert.Null(GameObject.Find("Video Reward/Video Button"));
    }

    [Fact]
    public void Sales_OpenFromLoginWithTimeLeftAndTheirProduct_BuyingPaysAndEndsTheSale()
    {
        Boot();
        // StarterFlag makes sale 1 the starter product.
        SaveData.StarterFlag = true;
        Login();
        // Both open flags are cleared once the windows have opened.
        Assert.False(LoginBonus.saleCategory1OpenFlag || LoginBonus.saleCategory2OpenFlag);
        Assert.True(Find<MessageWindow>("Sale1 Window").openFlag);
        Assert.True(Find<MessageWindow>("Sale2 Window").openFlag);
        Assert.Equal(BillingProductId.casino_slot_starter, Find<BillingControllerCustom>("Sale1 Buy Button").BillingProductId);
        var buy = Find<BillingControllerCustom>("Sale2 Buy Button");
        Assert.Equal(BillingProductId.casino_slot_limited_sale_1, buy.BillingProductId);
        // Sale 2 starts with 1440 minutes, or 86400 seconds, of which at most one has passed, so
        // its timer reads 23:59. Sale 1's timer reads 00:59.
        Assert.InRange(SaveData.instance.data.saleCategory2Time, 1440 * 60 - 1, 1440 * 60);
        Assert.StartsWith("23:59:", GameObject.Find("Sale2 Button/Timer").GetComponent<UILabel>().text);
        Assert.StartsWith("00:59:", GameObject.Find("Sale1 Button/Timer").GetComponent<UILabel>().text);

        int credit = SaveData.instance.data.credit;
        // The next purchase pays. Clicking buy adds 35000 coins, sets the sale time to 0, removes
        // the sale 2 button and closes its window, while sale 1 stays.
        StandInStore.PayNextPurchase = true;
        buy.gameObject.SendMessage("OnClick");
        Assert.True(EngineHost.RunUntil(() => SaveData.instance.data.saleCategory2Time == 0));
        EngineHost.Step();
        Assert.Equal(credit + 35000, SaveData.instance.data.credit);
        Assert.Null(GameObject.Find("Sale2 Button"));
        Assert.False(Find<MessageWindow>("Sale2 Window").openFlag);
        Assert.NotNull(GameObject.Find("Sale1 Button"));
    }

    [Fact]
    public void MachineLocks_MachineAboveLevelIsLockedAndStaysShut_NewMachineCentresTheList()
    {
        Boot();
        Login();
        var lobby = Find<LobbyManager>("Lobby");
        var locks = (List<GameObject>)EngineHost.Get(lobby, "lockList");
        // At level 1 a machine is locked exactly when its release step is above 1, and the first
        // slot holds the centre frame.
        Assert.Equal(ConstantData.ReleaseStep.Select(step => step > 1), locks.Select(l => l.activeSelf));
        Assert.Equal("Slot0 Button", GameObject.Find("Center Frame").transform.parent.name);
        // Slot 1 is locked, so selecting it loads nothing and the Lobby stays.
        lobby.SelectSlot(1);
        EngineHost.RunSeconds(2);
        Assert.Equal("Lobby", Application.loadedLevelName);

        // XP at LevelTable[ReleaseStep[1] - 1] reaches level ReleaseStep[1], which unlocks slot 1.
        // Going back through Leveling rebuilds the Lobby.
        SaveData.instance.data.currentXP = ConstantData.LevelTable[ConstantData.ReleaseStep[1] - 1];
        Leveling.instance.ComputeLevelRetry();
        Leveling.instance.CloseLevelUpWindow();
        Leveling.instance.GoLobby();
        Assert.True(EngineHost.RunUntil(() => !lobby));
        EngineHost.Step(2);
        lobby = Find<LobbyManager>("Lobby");
        locks = (List<GameObject>)EngineHost.Get(lobby, "lockList");
        // The newly opened slot takes the centre frame, and the list is shifted by minus its x so
        // that slot sits in the middle.
        Assert.Equal(ConstantData.ReleaseStep.Select(step => step > ConstantData.ReleaseStep[1]), locks.Select(l => l.activeSelf));
        Assert.Equal("Slot1 Button", GameObject.Find("Center Frame").transform.parent.name);
        Assert.Equal(-GameObject.Find("Slot1 Button").transform.localPosition.x, lobby.transform.localPosition.x);
        lobby.SelectSlot(1);
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Slot1"));
    }
}
