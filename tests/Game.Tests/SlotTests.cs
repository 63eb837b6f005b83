// The slot engine stand-in played through the game: spins, auto-spin, free and bonus
// spins with their effects, level-ups and leaving a slot. Scenes come from the Player's builders;
// reel outcomes are forced through the symbols' FrequencyWrapper weights.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SlotTests
{
	// Player's symbols: 0 Jackpot, 3 Cherry, 4 Lemon, 6 FreeSpin (scatter), 7 Bonus. Bet: 5 x 20 lines.
	const int Jackpot = 0, Cherry = 3, Lemon = 4, Scatter = 6, Bonus = 7, Bet = 100;
	/// <summary>
	/// Open sets these and every helper reads them, so Open must run before Force, Settled, Play or
	/// any use of these fields. A later Open replaces them.
	/// </summary>
	static Slot slot;
	static SlotGameCallbacks callbacks;
	static SpinButton button;
	static SlotCredits credits;

	internal static void Open(int slotId = 0)
	{
		// Each call gets a new empty device folder, so saved credits, XP and bet bank start from
		// the game's defaults rather than from what an earlier call left.
		TestDevice.Reset(Path.Combine(Path.GetTempPath(), "slot-" + Guid.NewGuid().ToString("N")));
		EngineHost.Output = null;
		Scenes.RegisterAll();
		// The main manager is built before the slot scene loads. The scene is stepped twice before
		// the slot's objects are looked up by name.
		EngineHost.Build(() => Scenes.BuildMainManager());
		EngineHost.LoadScene("Slot" + slotId);
		EngineHost.Step(2);
		slot = GameObject.Find("SlotManager").GetComponent<Slot>();
		callbacks = slot.GetComponent<SlotGameCallbacks>();
		// Taken from the slot's refs, so when a test sets credits.credits it changes the same
		// SlotCredits the slot charges and pays.
		credits = slot.refs.credits;
		button = GameObject.Find("Spin Button").GetComponent<SpinButton>();
	}

	/// <summary>
	/// Every position of reel r shows symbol[r].
	/// </summary>
	static void Force(params int[] symbol)
	{
		// Gives the chosen symbol a weight of 1 and every other symbol 0, reel by reel, so reel r
		// can only draw symbol[r]. For example, Force(Cherry, Cherry, Lemon, Lemon, Lemon) leaves
		// reels 0 and 1 all cherries. symbol needs one entry per reel, or the indexing throws.
		for (int i = 0; i < slot.symbolFrequencies.Count; i++)
			for (int r = 0; r < slot.numberOfReels; r++) slot.symbolFrequencies[i].freq[r] = symbol[r] == i ? 1 : 0;
	}

	static bool Settled()
	{
		// A spin counts as over only once the reels have left spinning and the win display has
		// left playwins.
		return slot.state != SlotState.spinning && slot.refs.wins.playingstate != SlotWins.PlayingState.playwins;
	}

	/// <summary>
	/// Taps the spin button and runs until the spin's win effects are over.
	/// </summary>
	static void Play()
	{
		button.SpinTap();
		// The test fails instead of hanging when the spin does not settle within RunUntil's limit
		// of 30.
		Assert.True(EngineHost.RunUntil(Settled, 30));
	}

	static T Field<T>(object target, string name)
	{
		// Reads a non-public member by name. The cast throws if the member holds another type.
		return (T)EngineHost.Get(target, name);
	}

	[Fact]
	public void SlotSpinTapPaysLinesAwardsXpAndSavesOrOpensShop()
	{
		Open();
		// Read before the spin so the bank's growth can be checked: 8% of a 100 bet adds 8.
		float bank = SaveData.instance.data.betBank;
		Force(Cherry, Cherry, Lemon, Lemon, Lemon);
		button.SpinTap();
		// The bet leaves the credits at the tap, before any reel stops: 3000 - 100 = 2900.
		Assert.Equal(3000 - Bet, credits.credits);
		Assert.Equal(bank + Bet * 0.08f, SaveData.instance.data.betBank, 3);
		Assert.True(EngineHost.RunUntil(() => slot.state == SlotState.playingwins, 5));
		// 20 lines of two cherries: 5 x 5 each.
		Assert.Equal(3000 - Bet + 500, credits.credits);
		Assert.Equal("500", Field<UILabel>(callbacks, "winText").text);
		// XP grows by the credits bet, 100 here.
		Assert.Equal(Bet, SaveData.instance.data.currentXP);
		// The saved credit already holds the paid win: 2900 + 500 = 3400.
		Assert.Equal(3400, SaveData.instance.data.credit);
		Assert.True(EngineHost.RunUntil(() => slot.refs.lines.displayedLine == 1, 5));
		Assert.True(EngineHost.RunUntil(() => slot.state == SlotState.ready, 30));

		// A tap while the reels spin lands them at once.
		button.SpinTap();
		// One step lets the spin start, so the second tap stops the reels rather than starting a
		// new spin.
		EngineHost.Step();
		button.SpinTap();
		Assert.Equal(SlotState.playingwins, slot.state);
		// 3400 - 100 + 500 = 3800: the stopped spin pays the same forced lines.
		Assert.Equal(3800, credits.credits);
		Assert.True(EngineHost.RunUntil(Settled, 5));

		// One credit short of the bet, so the tap charges nothing and opens the shop window
		// instead.
		credits.credits = Bet - 1;
		button.SpinTap();
		Assert.Equal(Bet - 1, credits.credits);
		Assert.True(Field<MessageWindow>(callbacks, "shopWindow").openFlag);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SlotAutoSpinCountsDownFasterWaitsForWindowsAndEffectsAndStops()
	{
		Open();
		float spinTime = slot.spinTime, inc = slot.spinTimeIncPerReel;
		var menu = Field<GameObject>(button, "autoWindow");
		// Holding the button 0.8 seconds before release slides the auto-spin menu up to y 0.
		button.OnRD();
		EngineHost.RunSeconds(0.8f);
		button.OnRU();
		EngineHost.RunSeconds(0.3f);
		Assert.Equal(0f, menu.transform.localPosition.y, 1);
		Force(Cherry, Cherry, Cherry, Lemon, Lemon);
		// Auto-spin shrinks both spin times to 80%; a tap that stops auto-spin restores them
		// below.
		button.AutoSpin50();
		Assert.Equal(spinTime * 0.8f, slot.spinTime, 4);
		Assert.Equal(inc * 0.8f, slot.spinTimeIncPerReel, 4);
		// Each spin is a big win: no spin while its effect plays.
		Assert.True(EngineHost.RunUntil(() => SlotEffect.effectPlayFlag, 5));
		// After the first auto spin the menu is back down at -210, and one of the 50 spins is
		// used.
		Assert.Equal(-210f, menu.transform.localPosition.y, 1);
		Assert.Equal(49, button.autoSpinCount);
		Assert.True(EngineHost.RunUntil(() => !SlotEffect.effectPlayFlag, 10));
		// The count stays at 49 through the whole effect, which shows that auto-spin waits for it.
		Assert.Equal(49, button.autoSpinCount);
		// A lone cherry keeps the effects short, so three more spins run, from 49 down to 46.
		Force(Cherry, Lemon, Lemon, Lemon, Lemon);
		Assert.True(EngineHost.RunUntil(() => button.autoSpinCount == 46, 30));

		var shop = Field<MessageWindow>(callbacks, "shopWindow");
		// Auto-spin pauses while the shop window is open. The first 3 seconds let a running spin
		// end, then 6 more show no change in the count; closing the window lets it resume within
		// 5.
		shop.Open();
		EngineHost.RunSeconds(3);
		int left = button.autoSpinCount;
		EngineHost.RunSeconds(6);
		Assert.Equal(left, button.autoSpinCount);
		shop.Close();
		Assert.True(EngineHost.RunUntil(() => button.autoSpinCount < left, 5));

		button.SpinTap();
		Assert.False(button.autoSpin);
		Assert.Equal(spinTime, slot.spinTime);
		Assert.Equal(inc, slot.spinTimeIncPerReel);
		Assert.True(EngineHost.RunUntil(() => slot.state == SlotState.ready, 10));
		// After the stop, no further spin charges credits over 5 seconds.
		int credit = credits.credits;
		EngineHost.RunSeconds(5);
		Assert.Equal(credit, credits.credits);

		// AutoSpinBonus runs until a bonus starts.
		Force(Bonus, Bonus, Bonus, Lemon, Lemon);
		button.AutoSpinBonus();
		// autoSpin turns false first, and the Bonus Game object is looked for afterwards.
		Assert.True(EngineHost.RunUntil(() => !button.autoSpin, 10));
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("Bonus Game") != null, 5));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SlotFreeAndBonusSpinRoundsArePaidOnceThroughTheCountUp()
	{
		Open();
		// Holds the labels on which the free and bonus round totals count up.
		var effect = Field<SlotEffect>(callbacks, "effect");
		Force(Scatter, Scatter, Scatter, Lemon, Lemon);
		Play();
		// Three scatters set the free-spin count to entry 2 of freeSpinAddNumberList. Only this
		// trigger spin is charged, leaving 2900.
		Assert.Equal(slot.freeSpinAddNumberList[2], slot.freeSpinNumber);
		int paid = 3000 - Bet;
		Assert.Equal(paid, credits.credits);
		Force(Cherry, Cherry, Lemon, Lemon, Lemon);
		// Plays all but the last free spin. None of them charges the bet or pays yet, so credits
		// stay at 2900 and one spin remains.
		for (int i = 1; i < slot.freeSpinAddNumberList[2]; i++) Play();
		Assert.Equal(1, slot.freeSpinNumber);
		Assert.Equal(paid, credits.credits);
		// The last free spin counts the round's total up to "c2,500" on the label while the
		// credits stay unchanged. The 2500 lands only once the spin settles, and the count drops
		// to 0.
		button.SpinTap();
		Assert.True(EngineHost.RunUntil(() => Field<UILabel>(effect, "ef_FreeSpinWinLabel").text == "c2,500", 10));
		Assert.Equal(paid, credits.credits);
		Assert.True(EngineHost.RunUntil(Settled, 10));
		Assert.Equal(paid + 2500, credits.credits);
		Assert.Equal(0, slot.freeSpinNumber);

		// A Spin-type slot's bonus symbols give bonus spins, paid the same way.
		slot.bonusGameType = Slot.BonusGameType.Spin;
		Force(Bonus, Bonus, Bonus, Lemon, Lemon);
		// Only the trigger spin is charged a bet. The two bonus spins that follow are free, and
		// their 1000 is paid once at the end.
		Play();
		Assert.Equal(slot.bonusGameAddNumberList[2], slot.bonusGameNumber);
		Force(Cherry, Cherry, Lemon, Lemon, Lemon);
		Play();
		Play();
		Assert.Equal(0, slot.bonusGameNumber);
		Assert.Equal("c1,000", Field<UILabel>(effect, "ef_BonusGameWinLabel").text);
		// 2900 + 2500 - 100 + 1000.
		Assert.Equal(paid + 2500 - Bet + 1000, credits.credits);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SlotWinEffectsCountUpCloseAndJackpotLineIsKeptFirstAndPusherStartsBonusGame()
	{
		Open();
		var effect = Field<SlotEffect>(callbacks, "effect");
		// The mega and big win animators; their activeSelf and state names show which effect is
		// running.
		var mega = Field<Animator>(effect, "ef_MegaWin");
		var big = Field<Animator>(effect, "ef_BigWin");
		// Five cherries on every line: 5-of-a-kind, then a mega win that closes by itself.
		Force(Cherry, Cherry, Cherry, Cherry, Cherry);
		button.SpinTap();
		// The 5-of-a-kind effect shows before the mega win does.
		Assert.True(EngineHost.RunUntil(() => Field<Animator>(effect, "ef_5kind").gameObject.activeSelf, 5));
		Assert.True(EngineHost.RunUntil(() => mega.gameObject.activeSelf, 5));
		// Twenty lines of five cherries count up to 20,000.
		Assert.True(EngineHost.RunUntil(() => Field<UILabel>(effect, "ef_MegaWinLabel").text == "c20,000", 5));
		// 0.9 seconds in, the mega effect is still in its win state. It closes by itself, with no
		// click.
		EngineHost.RunSeconds(0.9f);
		Assert.True(mega.GetCurrentAnimatorStateInfo(0).IsName("Effect Win"));
		Assert.True(EngineHost.RunUntil(Settled, 5));
		Assert.False(mega.gameObject.activeSelf);

		// Three cherries: a big win (1500 > 10 x bet), closed by a click.
		Force(Cherry, Cherry, Cherry, Lemon, Lemon);
		button.SpinTap();
		Assert.True(EngineHost.RunUntil(() => Field<UILabel>(effect, "ef_BigWinLabel").text == "c1,500", 10));
		// One queued mouse click over two steps moves the big win into its close state.
		EngineHost.QueueMouse();
		EngineHost.Step(2);
		Assert.True(big.GetCurrentAnimatorStateInfo(0).IsName("Effect Close"));
		Assert.True(EngineHost.RunUntil(Settled, 5));

		// Jackpot or cherry anywhere: whenever a later line has five jackpots, it is shown first.
		for (int i = 0; i < slot.symbolFrequencies.Count; i++)
			for (int r = 0; r < slot.numberOfReels; r++) slot.symbolFrequencies[i].freq[r] = i == Jackpot || i == Cherry ? 1 : 0;
		// The wins are shown from this list, and it is read after each spin.
		var results = slot.refs.compute.lineResultData;
		bool moved = false;
		// Spins at random until a spin has five jackpots on one line and some lower-numbered line
		// also wins, with up to 60 tries. Every spin with a five-jackpot line must have that line
		// at index 0.
		for (int spin = 0; spin < 60 && !moved; spin++)
		{
			Play();
			int jackpot = results.FindIndex(w => w.setName == "Jackpot" && w.matches == 5);
			moved = jackpot >= 0 && results.Exists(w => w.lineNumber < results[jackpot].lineNumber);
			if (jackpot >= 0) Assert.Equal(0, jackpot);
		}
		Assert.True(moved);
		// After the reordering, no win entry appears twice in the list.
		Assert.Equal(results.Count, new System.Collections.Generic.HashSet<SlotWinData>(results).Count);

		// A Pusher-type slot's three bonus symbols start the bonus game at bet x bonusGameAddNumberList[2].
		Force(Bonus, Bonus, Bonus, Lemon, Lemon);
		button.SpinTap();
		// The bonus game is reached through the controller's private bonusGame.
		var game = Field<BonusGameBase>(Field<BonusGameController>(callbacks, "bonusController"), "bonusGame");
		Assert.True(EngineHost.RunUntil(() => game.gameObject.activeInHierarchy, 10));
		// With Bet 100, the bonus game's bet is 100 times entry 2 of bonusGameAddNumberList.
		Assert.Equal(Bet * slot.bonusGameAddNumberList[2], game.bet);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SlotLevelUpOpensRewardThenNewMachineWindowWhoseGoLobbyCentersIt()
	{
		Open();
		// XP sits 50 below the level-5 threshold, so one 100-credit spin crosses it.
		// ComputeLevelRetry first brings the level in line with the new XP.
		SaveData.instance.data.currentXP = ConstantData.LevelTable[4] - 50;
		Leveling.instance.ComputeLevelRetry();
		var levelUp = Field<MessageWindow>(Leveling.instance, "levelUpWindow");
		var newMachine = Field<MessageWindow>(Leveling.instance, "newMachineWindow");
		Force(Cherry, Lemon, Lemon, Lemon, Lemon);
		Play();
		Assert.Equal(5, Leveling.instance.GetLevel());
		Assert.True(levelUp.openFlag);
		Assert.Equal("5", Field<UILabel>(Leveling.instance, "levelNumLabel").text);
		Assert.Equal("500", Field<UILabel>(Leveling.instance, "getCoinNumLabel").text);
		// 2900 plus LevelUpRewardTable[4], which the reward label shows as 500.
		Assert.Equal(3000 - Bet + ConstantData.LevelUpRewardTable[4], credits.credits);
		EngineHost.RunSeconds(1);
		// Once the level-up window closes, the new machine window opens within 3.
		levelUp.Close();
		Assert.True(EngineHost.RunUntil(() => newMachine.openFlag, 3));
		Assert.Equal("lobby_icon_" + ConstantData.ReleaseNo[1], Field<UISprite>(Leveling.instance, "newMachineIcon").spriteName);
		Leveling.instance.GoLobby();
		// GoLobby sets the lobby's centered slot to 2 before the Lobby scene loads.
		Assert.Equal(2, LobbyManager.centerSlotNum);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Lobby", 10));
	}

	[Fact]
	public void SlotEscapeSavesOffersAdThenCoinRecoveryOrLogsAndGoesToLobby()
	{
		string dir = Path.Combine(Path.GetTempPath(), "slot-server-" + Guid.NewGuid().ToString("N"));
		// The server keeps its data in its own temp folder and is disposed when the using block
		// ends.
		using (var server = new GameServer.Server(dir).Start())
		{
			Open();
			// Both are set to 100 so the ad is shown on leaving.
			ServerDate.InterstitialProbability = 100;
			ServerDate.InterstitialAdmob = 100;
			credits.credits = 10000;
			credits.currentBet = 5;
			Force(Cherry, Lemon, Lemon, Lemon, Lemon);
			// Seven spins build the coins-used total that the server later receives as 7000.
			for (int i = 0; i < 7; i++) Play();
			credits.credits = 4321;
			// Escape saves the current credits at once, shows an interstitial ad and logs a recoup
			// offer. The slot scene stays loaded while the offer stands.
			EngineHost.QueueKey(KeyCode.Escape);
			EngineHost.Step();
			Assert.Equal(4321, SaveData.instance.data.credit);
			Assert.Contains(EngineHost.Log, line => line.EndsWith(": show"));
			Assert.True(EngineHost.RunUntil(() => server.Log.Exists(c => c.Endpoint == "InsertLogRecoup"), 10));
			Assert.Equal("7000", server.Log.Find(c => c.Endpoint == "InsertLogRecoup")["use_coin"]);
			EngineHost.RunSeconds(2);
			Assert.Equal("Slot0", Application.loadedLevelName);

			// With CoinReturnParcent at 0, the second Escape goes straight to the lobby and logs
			// the session with in_coin 7000.
			ServerDate.CoinReturnParcent = 0;
			EngineHost.QueueKey(KeyCode.Escape);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Lobby", 10));
			Assert.True(EngineHost.RunUntil(() => server.Log.Exists(c => c.Endpoint == "InsertLogSlot"), 10));
			Assert.Equal("7000", server.Log.Find(c => c.Endpoint == "InsertLogSlot")["in_coin"]);
		}
	}
}
