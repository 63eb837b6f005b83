using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// The Player's typed commands play the game's start as on a device: the Start scene loads the
    /// Title, a tap on login reaches the server stand-in, and the Lobby's header shows the coins with
    /// the day's login bonus.
    /// </summary>
    [Fact]
    public void PlayerCommandsGoFromStartThroughTitleLoginToTheLobbyWithThePlayersCoins()
    {
        var dir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        var output = new StringWriter();
        using (var server = new GameServer.Server(Path.Combine(dir, "server")).Start())
        {
            Program.Output = output;
            try
            {
                TestDevice.Reset(Path.Combine(dir, "device"));
                Program.Start(Path.Combine(dir, "device"));
                Assert.True(Program.Run("wait 2"));
                Assert.Equal("Title", Application.loadedLevelName);

                Assert.True(Program.Run("send Title Login"));
                Assert.True(Program.Run("wait 3"));
                Assert.Equal("Lobby", Application.loadedLevelName);
                Assert.Contains(server.Log, c => c.Endpoint == "GameLogin" && c["generate_id"] == MainManager.User.GenerateId);
                Assert.Contains(server.Users, u => u.generateId == MainManager.User.GenerateId);

                Assert.True(Program.Run("show Header"));
                Assert.Contains("Coin Label \"" + string.Format("{0:#,0}", 3000 + ConstantData.LoginBonusTable[0]) + "\"", output.ToString());
                Assert.Empty(EngineHost.Errors);
                Assert.False(Program.Run("quit"));
            }
            finally
            {
                Program.Output = Console.Out;
            }
        }
    }

    /// <summary>
    /// Plays on a new device with the server stand-in; the Player prints into output.
    /// </summary>
    static void Play(Action<GameServer.Server, string, StringWriter> play)
    {
        var dir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        var output = new StringWriter();
        var stdin = Console.In;
        using (var server = new GameServer.Server(Path.Combine(dir, "server")).Start())
        {
            Program.Output = output;
            try
            {
                TestDevice.Reset(Path.Combine(dir, "device"));
                Program.Start(Path.Combine(dir, "device"));
                play(server, Path.Combine(dir, "device"), output);
            }
            finally
            {
                Program.Output = Console.Out;
                Console.SetIn(stdin);
            }
        }
    }

    /// <summary>
    /// Standard input as a user types it: a line a tenth of a second.
    /// </summary>
    class TypedInput : StringReader
    {
        public TypedInput(string text) : base(text) { }

        public override string ReadLine()
        {
            Thread.Sleep(100);
            return base.ReadLine();
        }
    }

    /// <summary>
    /// The Player's standard input: the Start scene is built at the first command that runs the
    /// game, so a referrer and the network given first are what MainManager.Awake finds.
    /// </summary>
    [Fact]
    public void CommandsBeforeTheFirstWaitSetUpTheDeviceTheGameStartsOn()
    {
        Play((server, device, output) =>
        {
            Assert.True(Program.Run("wait 2"));
            Assert.False(Program.Run("quit"));
            Assert.DoesNotContain(server.Log, c => c.Endpoint == "RegisterUser");

            TestDevice.Reset(device);
            Console.SetIn(new TypedInput("referrer ad\nwait 1\nquit\n"));
            Assert.Equal(0, Program.Main(new[] { "--data", device }));
            Assert.Contains(server.Log, c => c.Endpoint == "RegisterUser" && c["referrerType"] == "ad" && c["generateId"] == MainManager.User.GenerateId);

            int products = server.Log.Count(c => c.Endpoint == "GetProductList");
            TestDevice.Reset(device);
            Console.SetIn(new TypedInput("network off\nwait 1\nquit\n"));
            Assert.Equal(0, Program.Main(new[] { "--data", device }));
            Assert.Equal(products, server.Log.Count(c => c.Endpoint == "GetProductList"));
        });
    }

    /// <summary>
    /// Between pause and resume no frame steps the game: the offline timers stand still, and the
    /// time away (about 2 s, in whole seconds) is taken off once, on resume, which cancels the notifications the
    /// pause scheduled.
    /// </summary>
    [Fact]
    public void PauseStopsTheFramesUntilResume()
    {
        Play((server, device, output) =>
        {
            Assert.True(Program.Run("wait 1"));
            SaveData.instance.data.collectTime = 100;
            float time = Time.time;
            Assert.True(Program.Run("pause"));
            Assert.True(Program.Run("wait 2"));
            Assert.Equal(100, SaveData.instance.data.collectTime);
            Assert.Equal(time, Time.time);
            Assert.True(Program.Run("resume"));
            Assert.InRange(SaveData.instance.data.collectTime, 97f, 99f);
            Assert.Contains("Notification cancelled #2", output.ToString());
            Assert.True(Program.Run("wait 1"));
            Assert.True(Time.time > time);
        });
    }

    /// <summary>
    /// Without a connection a request ends at once with an error: the login opens the No
    /// Connection window, whose OK button goes back to the Title.
    /// </summary>
    [Fact]
    public void LoginWithoutNetworkOpensNoConnectionWindowWhoseOkReturnsToTheTitle()
    {
        Play((server, device, output) =>
        {
            Assert.True(Program.Run("wait 2"));
            Assert.True(Program.Run("network off"));
            Assert.True(Program.Run("send Title Login"));
            Assert.True(Program.Run("wait 1"));
            Assert.Equal("Title", Application.loadedLevelName);
            Assert.DoesNotContain(server.Log, c => c.Endpoint == "GameLogin");
            Assert.NotNull(GameObject.Find("No Connection Window/Window"));

            Assert.True(Program.Run("network on"));
            Assert.True(Program.Run("send \"OK Button\" OnClick"));
            Assert.True(Program.Run("wait 2"));
            Assert.Null(GameObject.Find("No Connection Window/Window"));
            Assert.True(Program.Run("send Title Login"));
            Assert.True(Program.Run("wait 3"));
            Assert.Equal("Lobby", Application.loadedLevelName);
            Assert.Empty(EngineHost.Errors);
        });
    }

    /// <summary>
    /// The scene parts the game's code expects: the Update Window keeps the server's text; the
    /// shop's video button pays the video reward; the roulette's video button plays a video whose
    /// reward builds the wheel, and its start button spins it; a tap's effect plays once.
    /// </summary>
    [Fact]
    public void ScenePartsShowServerTextsAndTheirButtonsReachTheGame()
    {
        Play((server, device, output) =>
        {
            Application.version = "0.9.0";
            Assert.True(Program.Run("wait 2"));
            Assert.True(Program.Run("show \"Update Window\""));
            Assert.Contains("Text \"新しいバージョンがあります。\"", output.ToString());
            Assert.True(Program.Run("send \"Update Window\" Close"));
            EngineHost.RunSeconds(1f);
            Assert.True(Program.Run("send Title Login"));
            EngineHost.RunSeconds(3f);
            Assert.Equal("Lobby", Application.loadedLevelName);

            int credit = SaveData.instance.data.credit;
            Assert.True(Program.Run("send Shop OpenOrConnect"));
            EngineHost.RunSeconds(1f);
            Assert.True(Program.Run("send \"Shop Video Button\" OnClick"));
            EngineHost.RunSeconds(1f);
            Assert.True(Program.Run("send \"Shop Video Get Window\" Close"));
            EngineHost.RunSeconds(1f);
            Assert.Equal(credit + 100, SaveData.instance.data.credit);

            RouletteManager.RouletteBonusCount = 4;
            RouletteManager.RouletteTimer = 0;
            Assert.True(Program.Run("send \"Roulette Video Window\" Open"));
            EngineHost.RunSeconds(1f);
            Assert.True(Program.Run("send \"Roulette Video Window/Window/Video Button\" OnClick"));
            EngineHost.RunSeconds(3f);
            var roulette = GameObject.Find("Roulette").GetComponent<RouletteManager>();
            Assert.False(roulette.loginWindow.openFlag);
            Assert.Equal(18, roulette.targetList.Count);
            Assert.True(Program.Run("send \"Roulette Start Button\" OnClick"));
            Assert.True(roulette.rouletteFlag);
            Assert.Equal(3, RouletteManager.RouletteBonusCount);

            Assert.True(Program.Run("touch 10 10 began"));
            EngineHost.RunSeconds(0.2f);
            Assert.True(Program.Run("touch 10 10 ended"));
            EngineHost.RunSeconds(0.2f);
            Assert.NotNull(GameObject.Find("Touch Effect/Touch"));
            EngineHost.RunSeconds(1.5f);
            Assert.Null(GameObject.Find("Touch Effect/Touch"));
            Assert.Empty(EngineHost.Errors);
        });
    }

    /// <summary>
    /// Slot3's bonus is bonus spins (the branch of SlotGameCallbacks that counts them down); the
    /// winning symbols breathe, and a hidden symbol comes back with its first sprite.
    /// </summary>
    [Fact]
    public void Slot3PlaysBonusSpinsAndWinningSymbolsBreathe()
    {
        Play((server, device, output) =>
        {
            Assert.True(Program.Run("wait 2"));
            Assert.True(Program.Run("send Title Login"));
            EngineHost.RunSeconds(3f);
            EngineHost.Set(Leveling.instance, "levelCurrent", ConstantData.ReleaseStep[3]);
            Assert.True(Program.Run("send Lobby SelectSlot 3"));
            EngineHost.RunSeconds(3f);
            Assert.Equal("Slot3", Application.loadedLevelName);
            var slot = GameObject.Find("SlotManager").GetComponent<Slot>();
            // Two cherries then plums on every line: each line wins a little.
            for (int i = 0; i < slot.symbolFrequencies.Count; i++)
                for (int reel = 0; reel < slot.numberOfReels; reel++)
                    slot.symbolFrequencies[i].freq[reel] = slot.symbolPrefabs[i].name == (reel < 2 ? "Cherry" : "Plum") ? 1 : 0;
            slot.bonusGameNumber = 2;

            Assert.True(Program.Run("send \"Spin Button\" SpinTap"));
            EngineHost.RunSeconds(4f);
            Assert.Equal(1, slot.bonusGameNumber);
            Assert.NotNull(GameObject.Find("Slot UI/Bonus Display"));
            var symbol = slot.reels[0].symbols[0];
            Assert.NotEqual(Vector3.one, symbol.transform.localScale);

            var renderer = symbol.GetComponent<SpriteRenderer>();
            var first = renderer.sprite;
            renderer.sprite = new Sprite();
            symbol.SetActive(false);
            symbol.SetActive(true);
            Assert.Same(first, renderer.sprite);
            Assert.Empty(EngineHost.Errors);
        });
    }

    /// <summary>
    /// The interstitials loaded at start stay ready: every display on either network shows one.
    /// </summary>
    [Fact]
    public void LoadedInterstitialsShowOnEveryDisplay()
    {
        Play((server, device, output) =>
        {
            Assert.True(Program.Run("wait 2"));
            ServerDate.InterstitialProbability = 100;
            ServerDate.InterstitialAppLovin = 100;
            foreach (int admob in new[] { 100, 0 })
            {
                ServerDate.InterstitialAdmob = admob;
                MainManager.instance.DisplayInterstitial();
                EngineHost.RunSeconds(0.2f);
                MainManager.instance.DisplayInterstitial();
            }
            EngineHost.RunSeconds(0.2f);
            Assert.Equal(2, EngineHost.Log.Count(l => l == "AdMob interstitial interstitial: show"));
            Assert.Equal(2, EngineHost.Log.Count(l => l == "AppLovin: show interstitial"));
        });
    }
}
