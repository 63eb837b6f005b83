/*
 * Tests in-app purchasing: store startup, the shop, coin packs, the charge bank, coin recovery,
 * sales and restore. xUnit builds a new StoreTests for each test, so each test gets a fresh device
 * folder and its own server, which Dispose stops. Boot builds the kept MainManager object and its
 * windows by hand, and Ready waits until PurchaseManager finishes initializing. BuyPaid makes
 * StandInStore pay the next purchase, clicks a buy button and waits until loading ends. Calls
 * counts server requests by endpoint, so credits can be checked against what the client sent.
 */
using Cross.Android;
using JALNEDOR.Purchase;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : IDisposable
{
    /// <summary>
    /// Started in the constructor, so every request the test makes lands in this instance's Log.
    /// </summary>
    readonly GameServer.Server server;
    /// <summary>
    /// Assigned inside Boot's build step and null until Boot runs.
    /// </summary>
    MainManager main;
    GameObject filter;
    MessageWindow thanks;
    CoinRecoverWindow recover;
    UILabel headerCoins;

    public StoreTests()
    {
        var dir = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
        TestDevice.Reset(Path.Combine(dir, "app"));
        server = new GameServer.Server(Path.Combine(dir, "server")).Start();
    }

    public void Dispose()
    {
        server.Dispose();
    }

    static T Make<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    static MessageWindow Window(string name)
    {
        // Windows start inactive with an empty tween list, so openFlag stays false until Open
        // runs.
        var window = Make<MessageWindow>(name);
        window.tweenInvisibleObjects = new List<GameObject>();
        window.gameObject.SetActive(false);
        return window;
    }

    /// <summary>
    /// Buttons carry only their product id. Tests click them with SendMessage("OnClick").
    /// </summary>
    static T Button<T>(BillingProductId id) where T : BillingController
    {
        var button = Make<T>("Buy " + id);
        button.BillingProductId = id;
        return button;
    }

    /// <summary>The kept MainManager object and its windows, and the lobby's header, at a level.</summary>
    void Boot(int level)
    {
        // Private fields of MainManager and Header are wired by name through EngineHost.Set, so
        // each name must match its member exactly.
        EngineHost.Build(() =>
        {
            var go = new GameObject("MainManager");
            go.AddComponent<SaveData>();
            go.AddComponent<Leveling>();
            var scenes = go.AddComponent<SceneManager2>();
            scenes.fadeSprite = Make<UIPanel>("Fade");
            scenes.loading = new GameObject("Loading");
            scenes.fadeTime = 0.1f;
            main = go.AddComponent<MainManager>();
            filter = new GameObject("Filter");
            filter.SetActive(false);
            thanks = Window("Thanks Window");
            recover = Make<CoinRecoverWindow>("Recover");
            recover.window = Window("Recover Window");
            recover.sprite = Make<UISprite>("Icon");
            recover.getCoinLabel = Make<UILabel>("Coins");
            recover.priceLabel = Make<UILabel>("Price");
            recover.getSubObject = new GameObject("Offer");
            recover.getSucssesObject = new GameObject("Bought");
            recover.billingController = Make<BillingControllerCustom>("Buy");
            EngineHost.Set(main, "purchaseFillter", filter);
            EngineHost.Set(main, "buySuccsesWindow", thanks);
            EngineHost.Set(main, "coinRecoberyWindow", recover);
            EngineHost.Set(main, "noConnectionWindow", Window("No Connection"));
            headerCoins = Make<UILabel>("Header Coins");
            EngineHost.Set(Make<Header>("Header"), "coinLabel", headerCoins);
        });
        // One step runs the built objects. The level is set after it, and shop and recovery prices
        // scale with that level.
        EngineHost.Step();
        EngineHost.Set(Leveling.instance, "levelCurrent", level);
    }

    static void Ready()
    {
        // No time limit is passed, so RunUntil's default applies.
        Assert.True(EngineHost.RunUntil(() => PurchaseManager.IsInitialized == PurchaseManager.InitializeStatus.Complete));
    }

    /// <summary>Taps a buy button the store pays for and waits for the server's answer.</summary>
    static void BuyPaid(BillingController button)
    {
        // Only the next purchase is paid. Without this flag a click brings no credit and no server
        // call.
        StandInStore.PayNextPurchase = true;
        button.gameObject.SendMessage("OnClick");
        Assert.True(EngineHost.RunUntil(() => !PurchaseManager.IsLoading));
    }

    int Calls(string endpoint)
    {
        // Counts every logged request to that endpoint, repeats included.
        return server.Log.Count(c => c.Endpoint == endpoint);
    }

    [Fact]
    public void PurchaseStartup_RegistersEveryProductAndFailsOfflineOrWhileInitializing()
    {
        Boot(1);
        Ready();
        var products = main.productJson.productList;
        // There is one registered product per BillingProductId value, and each product's store id
        // equals its product id.
        Assert.Equal(Enum.GetValues(typeof(BillingProductId)).Length, products.Length);
        Assert.All(products, p => Assert.Equal(p.productId,
            PurchaseManager.StoreController.products.WithID(p.productId).definition.storeSpecificId));

        filter.SetActive(true);
        // A second InitPurchase while one is already running ends with the purchase filter hidden,
        // and initialization still completes.
        main.InitPurchase(null);
        main.InitPurchase(null);
        Assert.False(filter.activeSelf);
        Ready();

        filter.SetActive(true);
        // Offline, InitPurchase hides the filter without waiting.
        Application.internetReachability = NetworkReachability.NotReachable;
        main.InitPurchase(null);
        Assert.False(filter.activeSelf);
    }

    [Fact]
    public void Shop_OpensWithLevelScaledPacksOrShowsErrorAndReconnects()
    {
        Boot(45);
        var shop = Make<ShopManager>("Shop");
        shop.itemList = Enumerable.Range(0, 6).Select(i =>
        {
            var item = Make<ShopItem>("Item " + i);
            item.coinLabel = Make<UILabel>("Item Coins " + i);
            return item;
        }).ToList();
        shop.rewardButtonSprite = Make<UISprite>("Video");
        shop.rewardButtonColider = shop.rewardButtonSprite.gameObject.AddComponent<BoxCollider>();
        shop.window = Window("Shop Window");
        shop.errorwindow = Window("Error Window");

        // Before the store is ready, the shop shows its error window and starts connecting. The
        // call after Ready opens the shop itself.
        shop.OpenOrConnect();
        Assert.True(shop.errorwindow.openFlag);
        Assert.False(shop.window.openFlag);
        Assert.Equal(PurchaseManager.InitializeStatus.Loading, PurchaseManager.IsInitialized);
        Ready();
        shop.OpenOrConnect();
        Assert.True(shop.window.openFlag);
        // At level 45 the first pack shows 2,200,000 coins and the sixth shows 14,000.
        Assert.Equal("2,200,000", shop.itemList[0].coinLabel.text);
        Assert.Equal("14,000", shop.itemList[5].coinLabel.text);

        // At the daily video limit, one step turns the reward button to bt_3 and disables its
        // collider.
        SaveData.VideoRewardCount = ServerDate.VideoAdDailyCount;
        EngineHost.Step();
        Assert.Equal("bt_3", shop.rewardButtonSprite.spriteName);
        Assert.False(shop.rewardButtonColider.enabled);
    }

    [Fact]
    public void BuyingCoins_UnpaidCreditsNothingPaidCreditsPackTimesRateOnce()
    {
        Boot(45);
        Ready();
        var shopWindow = Window("Shop Window");
        shopWindow.Open();
        var pack = Button<BillingController>(BillingProductId.casino_slot_coin_1);
        int credit = SaveData.instance.data.credit;

        // Unpaid, so the filter stays hidden, the credit is unchanged and no Purchase request is
        // sent.
        pack.gameObject.SendMessage("OnClick");
        Assert.False(filter.activeSelf);
        Assert.Equal(credit, SaveData.instance.data.credit);
        Assert.Equal(0, Calls("Purchase"));

        StandInStore.PayNextPurchase = true;
        pack.gameObject.SendMessage("OnClick");
        // The filter is shown while the first purchase runs.
        Assert.True(filter.activeSelf);
        // refused while the first runs, though the store would pay it
        BuyPaid(Button<BillingController>(BillingProductId.casino_slot_coin_2));
        // Only the first pack is credited, 7000 coins times 2. The header shows the new total in
        // "#,0" form, the shop closes and the thanks window opens.
        Assert.Equal(credit + 7000 * 2, SaveData.instance.data.credit);
        Assert.Equal((credit + 14000).ToString("#,0"), headerCoins.text);
        Assert.False(shopWindow.openFlag);
        Assert.True(thanks.openFlag);
        Assert.False(filter.activeSelf);
        Assert.Equal(1, Calls("Purchase"));
        // The store log line confirms the transaction.
        Assert.Contains(EngineHost.Log, l => l.StartsWith("Store: transaction") && l.EndsWith("confirmed"));
    }

    [Fact]
    public void ChargeBank_ShowsTierAndCountdownAndBuyingPaysOutAndRestarts()
    {
        Boot(45);
        Ready();
        var bank = Make<ChargeBankManager>("Charge Bank");
        var coins = Make<UILabel>("Bank Coins");
        var price = Make<UILabel>("Bank Price");
        var timer = Make<UILabel>("Bank Timer");
        var buy = Make<BillingControllerCustom>("Buy Bank");
        var window = Window("Charge Window");
        EngineHost.Set(bank, "window", window);
        EngineHost.Set(bank, "coinLabel", coins);
        EngineHost.Set(bank, "priceLabel", price);
        EngineHost.Set(bank, "billingController", buy);
        EngineHost.Set(bank, "timer", timer);
        // A bank of 100000 picks tier casino_slot_bank_3 priced ¥480. 200000 seconds left is over
        // two days, so the timer shows a count of days.
        SaveData.instance.data.betBank = 100000;
        SaveData.instance.data.bankResetTime = 200000;
        int credit = SaveData.instance.data.credit;

        bank.OpenOrConnect();
        EngineHost.Step();
        Assert.Equal("100,000", coins.text);
        Assert.Equal("¥480", price.text);
        Assert.Equal(BillingProductId.casino_slot_bank_3, buy.BillingProductId);
        Assert.Equal("2日", timer.text);
        // 3725 seconds is 1 h 2 min 5 s, shown as 01:02:05.
        SaveData.instance.data.bankResetTime = 3725;
        EngineHost.Step();
        Assert.Equal("01:02:05", timer.text);

        BuyPaid(buy);
        // Buying pays out the whole bank, resets it to 14000 and restarts the timer at 604800
        // seconds, which is seven days. The window closes and one InsertLogBuyBank request
        // follows.
        Assert.Equal(credit + 100000, SaveData.instance.data.credit);
        Assert.Equal(14000, SaveData.instance.data.betBank);
        Assert.Equal(604800, SaveData.instance.data.bankResetTime);
        Assert.False(window.openFlag);
        Assert.True(EngineHost.RunUntil(() => Calls("InsertLogBuyBank") == 1));
    }

    [Fact]
    public void CoinRecovery_PricesByCoinsSpentOpensOnceReadyAndCreditsOrGoesToLobby()
    {
        Boot(45);
        // Named SlotManager, and the paid recovery coins land in its credits.
        var slot = Make<SlotCredits>("SlotManager");
        // Before Ready the window does not open, yet the call is still logged.
        main.GetTotalBetGame(50000);
        Assert.False(recover.window.openFlag);
        Ready();
        // 50000 spent picks recoup_2 at ¥240, offering 50,000; 99999999 picks recoup_11 at ¥8,800.
        // Each of the three calls logs one InsertLogRecoup.
        main.GetTotalBetGame(50000);
        Assert.True(recover.window.openFlag);
        Assert.Equal("c50,000", recover.getCoinLabel.text);
        Assert.Equal("¥240", recover.priceLabel.text);
        Assert.Equal(BillingProductId.casino_slot_recoup_2, recover.billingController.BillingProductId);
        main.GetTotalBetGame(99999999);
        Assert.Equal("¥8,800", recover.priceLabel.text);
        Assert.Equal(BillingProductId.casino_slot_recoup_11, recover.billingController.BillingProductId);
        Assert.True(EngineHost.RunUntil(() => Calls("InsertLogRecoup") == 3));

        int credits = slot.credits;
        BuyPaid(recover.billingController);
        // recoup_11 pays 3300000 times 2 into the slot credits, shows the bought object and logs a
        // fourth recoup request.
        Assert.Equal(credits + 3300000 * 2, slot.credits);
        Assert.True(recover.getSucssesObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => Calls("InsertLogRecoup") == 4));

        // Closing the recovery window loads the lobby.
        main.CoinRecoberyWindowClose();
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Lobby"));
    }

    [Fact]
    public void Sales_CreditCoinsTimesRateAndEndTheirTimers()
    {
        Boot(45);
        Ready();
        int credit = SaveData.instance.data.credit;
        // Both sale timers are running, and each category's purchase ends its own timer.
        SaveData.instance.data.saleCategory1Time = 3600;
        SaveData.instance.data.saleCategory2Time = 3600;

        BuyPaid(Button<BillingController>(BillingProductId.casino_slot_starter));
        BuyPaid(Button<BillingController>(BillingProductId.casino_slot_limited_sale_3));
        // 43000 starter coins and 230000 limited-sale coins, each doubled.
        Assert.Equal(credit + (43000 + 230000) * 2, SaveData.instance.data.credit);
        Assert.Equal(0, SaveData.instance.data.saleCategory1Time);
        Assert.Equal(0, SaveData.instance.data.saleCategory2Time);
    }

    [Fact]
    public void Restore_ReportsFailureOnAndroid()
    {
        Boot(1);
        Ready();
        // Restore fails on this platform and logs OnRestoreTransactionsFailed with a fixed
        // message.
        PurchaseManager.RestoreNonConsumableIOS();
        Assert.Contains(EngineHost.Log, l => l.StartsWith("OnRestoreTransactionsFailed") && l.Contains("iOS環境ではありません"));
    }
}
