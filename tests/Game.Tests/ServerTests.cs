// The game's network classes against the server stand-in (registration, title login and
// recovery, reports, requests, promotion, update prompt, referrer).
using System.Net;
using System.Net.Sockets;
using System.Text;
using GameServer;
using JALNEDOR;
using JALNEDOR.Json;
using JALNEDOR.Purchase;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the game's network classes end to end against a local Server that keeps users, a call
/// log and a data table. Each test gets its own device and server storage under a unique temp
/// folder. Tests either boot real scenes through Scenes and EngineHost or construct the network
/// classes directly, then step the engine until a condition holds. After that they check the game's
/// saved state against server.Users and server.Log. Calls and Last read the log by endpoint name,
/// so several assertions depend on the order in which requests reached the server.
/// </summary>
public class ServerTests : IDisposable
{
    /// <summary>
    /// A fresh GUID per instance keeps storage apart between tests, since xUnit builds a new
    /// instance of the class for every fact.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
    readonly Server server;

    public ServerTests()
    {
        // The device is reset onto this test's own app folder before anything else runs, so scenes
        // and saves built later use only this test's storage.
        TestDevice.Reset(Path.Combine(dir, "app"));
        // Start hands back the running server, which tests can Stop part-way through to make later
        // requests fail at the transport level.
        server = new Server(Path.Combine(dir, "server")).Start();
    }

    public void Dispose()
    {
        server.Dispose();
    }

    int Calls(string endpoint)
    {
        // Used both as a wait condition and to prove that a request was never sent, so the
        // endpoint name must match the server's log exactly.
        return server.Log.Count(c => c.Endpoint == endpoint);
    }

    Call Last(string endpoint)
    {
        // Gives the newest call to that endpoint, or null if there is none; indexing the result
        // reads a posted form field by name.
        return server.Log.LastOrDefault(c => c.Endpoint == endpoint);
    }

    /// <summary>The Start scene up to the Title, once the first start has registered the player.</summary>
    Title BootTitle()
    {
        Scenes.RegisterAll();
        EngineHost.LoadScene("Start");
        // The wait needs the title scene, a stored register id and exactly one product-list call,
        // so the whole first-start registration chain has finished before the Title is used.
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Title" && SaveData.RegisterId != "" && Calls("GetProductList") == 1));
        EngineHost.Step(2);
        return GameObject.Find("Title").GetComponent<Title>();
    }

    static T Field<T>(object target, string name)
    {
        // Reads a non-public member through EngineHost and casts it, so a wrong name or type fails
        // the test here instead of later.
        return (T)EngineHost.Get(target, name);
    }

    static MessageWindow Window(string name)
    {
        // Builds a bare MessageWindow with an inactive body and an empty tween list, so the
        // manager can open and close it without a prefab.
        var window = new GameObject(name).AddComponent<MessageWindow>();
        window.window = new GameObject(name + " Body");
        window.window.SetActive(false);
        window.tweenInvisibleObjects = new List<GameObject>();
        return window;
    }

    [Fact]
    public void FirstStart_RegistersKeepsIdsSendsReferrerStartsAnalyticsAndPurchasing_LaterStartSkipsRegistration()
    {
        // The referrer is set before the manager is built so that first-start registration sends
        // it; the wait below also needs it cleared, which shows it was used up.
        EngineHost.Referrer = "campaign";
        Scenes.BuildMainManager();
        Assert.True(EngineHost.RunUntil(() => Calls("GetProductList") == 1 && EngineHost.Referrer == null));
        var user = Assert.Single(server.Users);
        Assert.Equal(user.generateId, MainManager.User.GenerateId);
        Assert.Equal(user.publicId, SaveData.RegisterId);
        Assert.Equal("campaign", user.referrerType);
        Assert.Equal(user.generateId, Last("GetProductList")["generateId"]);
        Assert.Contains("Firebase Analytics: user id " + user.generateId, EngineHost.Log);
        Assert.Contains("AppLovin: initialize SDK", EngineHost.Log);

        // Resetting onto the same app folder simulates a later start with the stored ids kept, so
        // Register stays at one call while the product list still carries the same generateId.
        TestDevice.Reset(Path.Combine(dir, "app"));
        Scenes.BuildMainManager();
        Assert.True(EngineHost.RunUntil(() => Calls("GetProductList") == 2));
        Assert.Equal(1, Calls("Register"));
        Assert.Equal(user.generateId, Last("GetProductList")["generateId"]);
        Assert.Contains("Firebase Analytics: user id " + user.generateId, EngineHost.Log);
    }

    [Fact]
    public void TitleLogin_SendsProgressStoresBonusAndSalesStartsTimersFromServerTimeAndLoadsLobby()
    {
        var title = BootTitle();
        var data = SaveData.instance.data;
        data.credit = 5000;
        data.currentXP = 1200;
        // 8000.7 is sent as "8000", and the 1200 XP computes to level 2, which gives the expected
        // login fields.
        data.betBank = 8000.7f;
        data.collectTime = 500;
        Leveling.instance.ComputeLevelRetry();
        // A logout 100 seconds ago feeds the collect timer: 500 minus roughly 100 elapsed seconds,
        // plus a little run time, lands in the 390 to 401 range checked below.
        SaveData.logOutTime = DateTime.Now.AddSeconds(-100).Ticks;

        title.Login();
        Assert.True(Field<GameObject>(title, "loadPanel").activeSelf);
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Lobby"));
        var login = Last("GameLogin");
        Assert.Equal(new[] { "5000", "2", "1200", "8000" }, new[] { login["coin"], login["level"], login["exp"], login["bank"] });
        var user = server.Users[0];
        Assert.Equal(1200, user.exp);
        Assert.Equal(1, LoginBonus.loginFlag);
        Assert.Equal(1, LoginBonus.total_login);
        Assert.False(LoginBonus.saleCategory1OpenFlag);
        Assert.True(LoginBonus.saleCategory2OpenFlag);
        // 1440 minutes times 60 gives the sale timer in seconds, 86,400.
        Assert.Equal(1440 * 60f, LoginBonus.saleCategory2Time);
        Assert.Equal(2, SaveData.SaleCategory2ID);
        Assert.Equal(34, data.saleCategory2SaleID);
        // The stored logout time is replaced by the server's login time.
        Assert.Equal(user.loginTime, SaveData.logOutTime);
        Assert.InRange(data.collectTime, 390f, 401f);

        // Back at the title with StarterFlag set, the first sale opens too; the day's bonus is taken.
        SaveData.StarterFlag = true;
        EngineHost.RunSeconds(1);
        SceneManager2.instance.Load("Title");
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Title"));
        EngineHost.Step(2);
        GameObject.Find("Title").GetComponent<Title>().Login();
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Lobby"));
        Assert.True(LoginBonus.saleCategory1OpenFlag);
        // 60 times 60 gives 3,600 seconds.
        Assert.Equal(60 * 60f, LoginBonus.saleCategory1Time);
        Assert.Equal(1, SaveData.SaleCategory1ID);
        // A second login on the same day clears loginFlag and leaves total_login at 1.
        Assert.Equal(0, LoginBonus.loginFlag);
        Assert.Equal(1, LoginBonus.total_login);
    }

    [Fact]
    public void TitleLogin_WithLessProgressThanServer_RecoversCoinBankXpLanguageAndLogsInAgain()
    {
        var title = BootTitle();
        var user = server.Users[0];
        // The server now holds more coin, bank and XP than the device.
        user.coin = 123456;
        user.bank = 9000;
        user.exp = 6500;
        user.language = "English";

        title.Login();
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Lobby"));
        // Because the server holds more progress, the first GameLogin leads to a DetaRecovery call
        // and then a second GameLogin, in exactly this order.
        Assert.Equal(new[] { "GameLogin", "DetaRecovery", "GameLogin" },
            server.Log.Select(c => c.Endpoint).Where(e => e == "GameLogin" || e == "DetaRecovery"));
        var data = SaveData.instance.data;
        Assert.Equal(123456, data.credit);
        Assert.Equal("9000", Last("GameLogin")["bank"]);
        Assert.Equal(6500, data.currentXP);
        Assert.Equal(1, SaveData.SettingLanguage);
        // 6500 XP recomputes to level 4, which the second login then sends.
        Assert.Equal(4, Leveling.instance.GetLevel());
        Assert.Equal("4", Last("GameLogin")["level"]);
        Assert.Equal(1, LoginBonus.loginFlag);
    }

    [Fact]
    public void TitleLogin_FailureHidesLoadPanelAndOpensNoConnection_EscapeTogglesExitWindow()
    {
        var title = BootTitle();
        // Stopping the server makes the Login request fail without any response.
        server.Stop();
        title.Login();
        var noConnection = Field<MessageWindow>(MainManager.instance, "noConnectionWindow");
        Assert.True(EngineHost.RunUntil(() => noConnection.openFlag));
        // After the failure the load panel is hidden again and no scene change happens.
        Assert.False(Field<GameObject>(title, "loadPanel").activeSelf);
        Assert.Equal("Title", Application.loadedLevelName);

        var exit = Field<MessageWindow>(MainManager.instance, "applicationExitWindow");
        // The first Escape opens the exit window; a second press, one second later, closes it.
        EngineHost.QueueKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.True(exit.openFlag);
        EngineHost.RunSeconds(1);
        EngineHost.QueueKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.False(exit.openFlag);
    }

    [Fact]
    public void Pause_InTitleOrLobbySavesAndSendsLogout_NotElsewhere()
    {
        BootTitle();
        SaveData.instance.data.credit = 4321;
        // In the Title, pausing saves the credit to encrypted prefs and sends GameLogOut carrying
        // it.
        EngineHost.Pause(true);
        Assert.True(EngineHost.RunUntil(() => Calls("GameLogOut") == 1));
        Assert.Equal(4321, server.Users[0].coin);
        Assert.Equal(4321, EncryptedPlayerPrefs.LoadInt("CreditSaveKey", 0));
        EngineHost.Pause(false);

        SceneManager2.instance.Load("Lobby");
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Lobby"));
        EngineHost.Pause(true);
        Assert.True(EngineHost.RunUntil(() => Calls("GameLogOut") == 2));
        EngineHost.Pause(false);

        // In any other scene, pausing sends nothing, so the count stays at two.
        EngineHost.LoadScene("Elsewhere");
        EngineHost.Pause(true);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(2, Calls("GameLogOut"));
    }

    [Fact]
    public void JsonController_PostsPairsRepeatsArrayKeysDropsNullPairs_RefusesOddCount()
    {
        JsonBase answer = null;
        // Arguments after the callbacks are key/value pairs. An array value posts its key once per
        // element, a null element posts an empty value, and a pair whose value is null is dropped,
        // so "gone" never reaches the server.
        var request = new JsonController<JsonBase>(server.Address + "general/GetGeneralList", j => answer = j, null,
            "a", 1, "list", new object[] { 2, null, new[] { 3 } }, "gone", null);
        Assert.True(EngineHost.RunUntil(() => request.IsComplete));
        Assert.NotNull(answer);
        Assert.Equal(JsonConnectionStatus.Success, request.CurrentStatus);
        Assert.Equal(new[] { "a=1", "list=2", "list=", "list=3" }, Last("GetGeneralList").Fields.Select(f => f.Key + "=" + f.Value));

        // "b" has no value, so the request fails without being sent, and the endpoint's count
        // stays at one.
        var odd = new JsonController<JsonBase>(server.Address + "general/GetGeneralList", null, null, "a", 1, "b");
        EngineHost.Step(3);
        Assert.Equal(JsonConnectionStatus.Failure, odd.CurrentStatus);
        Assert.Equal(1, Calls("GetGeneralList"));
    }

    [Fact]
    public void JsonController_FailsOnTimeoutNonJsonTransportErrorEofFalseAndServerError()
    {
        // Binding to port 0 makes the OS pick a free port, which is noted and then handed to the
        // HttpListener.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using (var stub = new HttpListener())
        {
            stub.Prefixes.Add("http://127.0.0.1:" + port + "/");
            stub.Start();
            // The accept loop runs in the background and handles each request on its own task.
            // "/slow" waits 2 seconds, "/eof" answers JSON with eof false, and every other path
            // answers plain text.
            Task.Run(() =>
            {
                while (stub.IsListening)
                {
                    var context = stub.GetContext();
                    Task.Run(() =>
                    {
                        string path = context.Request.Url.AbsolutePath;
                        if (path == "/slow") Thread.Sleep(2000);
                        var body = Encoding.UTF8.GetBytes(path == "/eof" ? "{\"eof\":false,\"error\":\"\"}" : "not json");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    });
                }
            });
            string stubAddress = "http://127.0.0.1:" + port + "/";
            // A 0.3 second limit against a 2 second delay gives TimeOut, non-JSON text gives
            // JsonLack, and eof false gives Failure.
            Assert.Equal(JsonConnectionStatus.TimeOut, Fails(stubAddress + "slow", 0.3f));
            Assert.Equal(JsonConnectionStatus.JsonLack, Fails(stubAddress + "text"));
            Assert.Equal(JsonConnectionStatus.Failure, Fails(stubAddress + "eof"));
        }

        // The server's error (no such user) through the game's own Login.
        bool failed = false;
        // With no success callback, only the failure callback can report the server's error
        // answer.
        var login = new User().Login(null, () => failed = true);
        Assert.True(EngineHost.RunUntil(() => login.IsComplete));
        Assert.True(failed);
        Assert.Equal(JsonConnectionStatus.Failure, login.CurrentStatus);

        server.Stop();
        // Once the server is stopped, the transport error is reported as WWWError.
        Assert.Equal(JsonConnectionStatus.WWWError, Fails(server.Address + "user/Login"));
    }

    static JsonConnectionStatus Fails(string url, float timeLimit = 5)
    {
        bool failed = false, succeeded = false;
        // Posts a single pair with the given time limit and requires that only the failure
        // callback ran before it returns the status.
        var request = new JsonController<JsonBase>(url, timeLimit, j => succeeded = true, () => failed = true, "k", "v");
        Assert.True(EngineHost.RunUntil(() => request.IsComplete));
        Assert.True(failed && !succeeded);
        return request.CurrentStatus;
    }

    static IncentiveDto Entry(int id, int spot, string language = null, string start = null, string end = null,
        int firstView = 0, int interval = 0, bool active = true)
    {
        // Every text carries the entry's id, so tests can tell which entry was chosen. By default
        // an entry is active, with no language, period or view limits.
        return new IncentiveDto { id = id, spot = spot, active = active, language = language, start = start, end = end,
            firstView = firstView, interval = interval, last = true, title = "Title" + id, message = "Message" + id,
            textOk = "Yes" + id, textNg = "No" + id, url = "https://example.com/" + id };
    }

    class Probe : IIncentiveEvent
    {
        /// <summary>
        /// Records, in order, every judge result passed to this listener.
        /// </summary>
        public List<bool> Judges = new List<bool>();

        public void OnJudge(bool judge, IncentiveController incentiveController)
        {
            Judges.Add(judge);
        }
    }

    [Fact]
    public void Incentive_JudgeAppliesActiveLanguagePeriodFirstViewsLastAndIntervalPerSpot_AndTellsListeners()
    {
        // Each entry sits on its own spot, so each spot checks one rule. Spot 1 is inactive, spot
        // 3 starts tomorrow and spot 4 ended yesterday. Under this test's language setting,
        // "english" fails while "!english" passes.
        server.Data["incentiveList"] = JArray.FromObject(new[]
        {
            Entry(1, 1, active: false),
            Entry(2, 2, language: "english"),
            Entry(3, 3, start: DateTime.Now.AddDays(1).ToString("s")),
            Entry(4, 4, end: DateTime.Now.AddDays(-1).ToString("s")),
            Entry(5, 5, language: "!english", start: DateTime.Now.AddDays(-1).ToString("s"), firstView: 1, interval: 2),
            Entry(6, 6, interval: -1),
            Entry(7, 7, start: "", end: "not a date"),
        });
        IncentiveJson fetched = null;
        var incentive = new Incentive(j => fetched = j);
        Assert.True(EngineHost.RunUntil(() => fetched != null));
        Assert.Equal(7, incentive.IncentiveDtoList.Count);

        var probe = new Probe();
        IncentiveDto dto;
        Func<int, bool> judge = spot => incentive.Judge(spot, out dto, new List<IIncentiveEvent> { probe });
        Assert.Equal(new[] { false, false, false, false }, new[] { 1, 2, 3, 4 }.Select(judge));
        // Spot 5, called five times: the first call is false because of firstView 1, the second is
        // true, calls three and four are held back by interval 2, and the fifth is true.
        Assert.Equal(new[] { false, true, false, false, true }, Enumerable.Range(0, 5).Select(i => judge(5)));
        // An interval of -1 shows the entry once and then never again.
        Assert.Equal(new[] { true, false }, new[] { 6, 6 }.Select(judge));
        // 4 + 5 + 2 = 11 judgements, each reported to the listener; the last two are spot 6's true
        // and false.
        Assert.Equal(11, probe.Judges.Count);
        Assert.Equal(new[] { true, false }, probe.Judges.Skip(9));

        // Entry index 4 is the spot 5 entry; after Last it no longer shows.
        incentive.Last(incentive.IncentiveDtoList[4]);
        Assert.Equal(new[] { false, false }, new[] { 5, 5 }.Select(judge));
        // An empty or unreadable start or end is no bound.
        Assert.True(judge(7));
    }

    [Fact]
    public void IncentiveManager2_OpensDialogWithEntryTexts_YesMarksLastAndOpensUrl_NoCloses_SampleYesMarksToo()
    {
        server.Data["incentiveList"] = JArray.FromObject(new[] { Entry(7, 0) });
        IncentiveManager2 manager = null;
        IncentiveSample sample = null;
        MessageWindow dialog = null;
        var labels = new UILabel[4];
        EngineHost.Build(() =>
        {
            dialog = Window("Incentive Window");
            for (int i = 0; i < labels.Length; i++) labels[i] = new GameObject("Label" + i).AddComponent<UILabel>();
            var holder = new GameObject("Sample");
            holder.SetActive(false);
            sample = holder.AddComponent<IncentiveSample>();
            // The manager is wired through private fields inside Build, then judges its single
            // spot 0 entry and opens the dialog by itself.
            manager = new GameObject("Incentive").AddComponent<IncentiveManager2>();
            EngineHost.Set(manager, "incentiveDialog", dialog);
            EngineHost.Set(manager, "titleText", labels[0]);
            EngineHost.Set(manager, "messageText", labels[1]);
            EngineHost.Set(manager, "yesButtonText", labels[2]);
            EngineHost.Set(manager, "noButtonText", labels[3]);
            EngineHost.Set(manager, "incentiveEventList", new List<IncentiveEventBase> { sample });
        });
        Assert.True(EngineHost.RunUntil(() => dialog.openFlag));
        Assert.Equal(new[] { "Title7", "Message7", "Yes7", "No7" }, labels.Select(l => l.text));
        EngineHost.RunSeconds(1);
        // No closes the dialog without opening the link and without marking the entry, so Judge
        // still passes afterwards.
        manager.No();
        Assert.False(dialog.openFlag);
        Assert.Empty(EngineHost.OpenedUrls);

        Assert.True(manager.Judge());
        // Yes on the sample listener marks the entry too.
        sample.Yes();
        Assert.False(manager.Judge());

        // Clearing PlayerPrefs forgets the mark, so the entry shows again.
        PlayerPrefs.DeleteAll();
        Assert.True(manager.Judge());
        manager.Yes();
        Assert.Equal(new[] { "https://example.com/7" }, EngineHost.OpenedUrls);
        Assert.False(manager.Judge());
    }

    [Fact]
    public void GeneralController_OpensUpdateWindowForNewerVersionAndSetsExitLinkInLanguage()
    {
        // Row 1 carries the version, texts and titles in two languages; row 2 carries the exit
        // link label and a link per language. Language setting 1 picks the second of each pair.
        server.Data["generalList"] = JArray.Parse(@"[
            {id:1, string1:'1.0.10', string2:'ja text', string3:'en text', string4:'ja title', string5:'en title', int1:1, int4:1},
            {id:2, string1:'Apps', string2:'More apps', string3:'https://ja', string4:'https://en', int1:1}]");
        SaveData.SettingLanguage = 1;
        // "1.0.10" must count as newer than "1.0.9", even though as plain strings it sorts before
        // it.
        Application.version = "1.0.9";
        Scenes.BuildMainManager();
        var general = GameObject.Find("MainManager").GetComponent<GeneralController>();
        Assert.True(EngineHost.RunUntil(() => general.window.openFlag));
        Assert.Equal("en text", general.textLabel.text);
        Assert.Equal("en title", general.titleLabel.text);
        Assert.False(general.lateButton.activeSelf);
        Assert.Equal(-90f, general.yesButton.transform.localPosition.y);
        Assert.Equal("https://en", general.exitWindow.openURL);
        Assert.Equal("More apps", general.exitWindow.buttonLabel.text);
        Assert.True(general.exitWindow.button.activeSelf);

        EngineHost.RunSeconds(1);
        general.window.Close();
        EngineHost.RunSeconds(1);
        // Neither an equal version nor this row opens the update window again.
        general.DataSet("1.0.9", "a", "b", "c", "d", 1, 0, 0);
        general.DataSet("2.0", "a", "b", "c", "d", 0, 0, 0);
        Assert.False(general.window.openFlag);
    }

    [Fact]
    public void Referrer_SentOnceAndRemovedAfterSuccess_KeptAfterFailure_NothingWithoutOne()
    {
        UserJson registered = null;
        // Registering directly gives a real generateId to send referrers for.
        new User().Register(j => registered = j);
        Assert.True(EngineHost.RunUntil(() => registered != null));
        string id = registered.user.generateId;
        var referrer = new Referrer();

        // Without a stored referrer, no RegisterUser call is made.
        referrer.SendReferrerTypeUser(id);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(0, Calls("RegisterUser"));

        EngineHost.Referrer = "campaign";
        // An unknown id makes the send fail, and the referrer is kept for a later try.
        referrer.SendReferrerTypeUser("nobody");
        Assert.True(EngineHost.RunUntil(() => Calls("RegisterUser") == 1));
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("campaign", EngineHost.Referrer);

        // A successful send clears the referrer and stores it on the user.
        referrer.SendReferrerTypeUser(id);
        Assert.True(EngineHost.RunUntil(() => EngineHost.Referrer == null));
        Assert.Equal("campaign", server.Users[0].referrerType);

        // After a success, a new referrer is not sent, so the count stays at two.
        EngineHost.Referrer = "again";
        referrer.SendReferrerTypeUser(id);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(2, Calls("RegisterUser"));
    }
}
