// Auto-spin counts, card modes, the limited sale's id, leaving a slot and the pyramid's amounts.
// Scenes come from the Player's builders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Slot-scene tests that build the scene through SlotTests.Open and then rig the reel weights so
/// every spin loses, which makes the credit arithmetic exact. The static fields hold the current
/// scene's slot, callbacks and spin button, so every test must call Open before using them. Bonus
/// rounds are started through the callbacks' private controller and played by sending OnClick to
/// cards and tiles. The limited-sale test starts its own Server and storage instead.
/// </summary>
public class SlipTests
{
	// Player's symbols: 3 Cherry, 4 Lemon; Lemon Cherry Lemon... wins nothing. Bet: 5 x 20 lines.
	const int Cherry = 3, Lemon = 4, Bet = 100;
	static Slot slot;
	static SlotGameCallbacks callbacks;
	static SpinButton button;

	static void Open(int slotId)
	{
		SlotTests.Open(slotId);
		slot = GameObject.Find("SlotManager").GetComponent<Slot>();
		callbacks = slot.GetComponent<SlotGameCallbacks>();
		button = GameObject.Find("Spin Button").GetComponent<SpinButton>();
		// Each reel keeps a single symbol with weight 1, Lemon on even reels and Cherry on odd
		// reels, and every other symbol gets weight 0.
		for (int i = 0; i < slot.symbolFrequencies.Count; i++)
			for (int r = 0; r < slot.numberOfReels; r++) slot.symbolFrequencies[i].freq[r] = i == (r % 2 == 0 ? Lemon : Cherry) ? 1 : 0;
	}

	static T Field<T>(object target, string name)
	{
		return (T)EngineHost.Get(target, name);
	}

	static T StartBonus<T>(int bet) where T : BonusGameBase
	{
		var controller = Field<BonusGameController>(callbacks, "bonusController");
		// The game is fetched before the round starts. The end callback does nothing, and the
		// round only counts as ready once it reaches Stay.
		var game = (T)Field<BonusGameBase>(controller, "bonusGame");
		controller.StartBonusGame(bet, () => { });
		Assert.True(EngineHost.RunUntil(() => game.mode == BonusGameBase.Mode.Stay, 5));
		return game;
	}

	[Fact]
	public void AutoSpin50PlaysAndLogsFiftySpins_NoneWhileAWindowBlocks()
	{
		Open(0);
		slot.refs.credits.credits = 10000;
		// Level 10: the next level is 10,000 XP away, so no level-up window stops the 50 spins.
		SaveData.instance.data.currentXP = ConstantData.LevelTable[9];
		Leveling.instance.ComputeLevelRetry();
		float spinTime = slot.spinTime;
		button.AutoSpin50();
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.True(EngineHost.RunUntil(() => button.autoSpinCount == 40, 60));
		// The shop opens with 40 spins left and holds auto-spin for three seconds. After it closes
		// all 50 spins still run: 10000 - 50 x 100 = 5000.
		var shop = Field<MessageWindow>(callbacks, "shopWindow");
		shop.Open();
		EngineHost.RunSeconds(3);
		shop.Close();
		Assert.True(EngineHost.RunUntil(() => !button.autoSpin, 100));
		EngineHost.RunSeconds(5);
		Assert.Equal(10000 - 50 * Bet, slot.refs.credits.credits);
		Assert.Equal(50, callbacks.total_auto_spin_count);
		// Run out, auto-spin gives back the reels' own timing and the screen's sleep.
		Assert.Equal(spinTime, slot.spinTime);
		Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);

		// A tap stops it the same way.
		button.AutoSpin100();
		EngineHost.RunSeconds(1);
		// The tap comes one second into a 100-spin run.
		button.SpinTap();
		Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
	}

	[Fact]
	public void CardRound_NextKeepsTheDealAndEndTheResult_TapsWaitForThem()
	{
		Open(0);
		var game = StartBonus<BonusCardGame>(Bet);
		var cards = Field<List<Card>>(game, "cardList");
		// A fixed seed makes the deal repeat, and the loop is capped at 30 taps.
		EngineHost.Seed(21);
		int blocked = 0;
		for (int taps = 0; taps < 30 && game.mode != BonusGameBase.Mode.Result; taps++)
		{
			Assert.True(EngineHost.RunUntil(() => game.mode == BonusGameBase.Mode.Stay, 5));
			var card = cards.First(c => c.sprite.spriteName == "bonus_card");
			card.gameObject.SendMessage("OnClick");
			Assert.True(EngineHost.RunUntil(() => game.mode != BonusGameBase.Mode.Open, 5));
			// The tapped card's type decides the expected mode: Next deals again, End shows the
			// result, and any other card waits.
			var mode = card.type == BonusCardGame.Type.Next ? BonusGameBase.Mode.Deal
				: card.type == BonusCardGame.Type.End ? BonusGameBase.Mode.Result : BonusGameBase.Mode.Stay;
			Assert.Equal(mode, game.mode);
			var other = cards.FirstOrDefault(c => c.sprite.spriteName == "bonus_card");
			if (mode == BonusGameBase.Mode.Stay || other == null) continue;
			// A tap during the deal or behind the result draws nothing.
			other.gameObject.SendMessage("OnClick");
			Assert.Equal(mode, game.mode);
			blocked++;
		}
		Assert.Equal(BonusGameBase.Mode.Result, game.mode);
		// More than one blocked tap shows that the guard was hit during both deals and the result.
		Assert.True(blocked > 1);
	}

	[Fact]
	public void PyramidRound_TilesShowWhatTheyPay_OnlyPicksPay()
	{
		Open(1);
		// A bet of 25 makes amounts off the tens: 25 x 0.5 = 12 is paid as 10.
		var game = StartBonus<BonusPyramid>(25);
		var rows = Enumerable.Range(1, 5).Select(r => Field<List<PyramidItem>>(game, "targetList" + r)).ToList();
		// Every coin tile's label shows its own num.
		foreach (var tile in rows.SelectMany(r => r).Where(t => t.type == BonusPyramid.Type.Coin))
			Assert.Equal(tile.num.ToString(), Field<UILabel>(tile, "numLabel").text);

		int start = slot.refs.credits.credits;
		var picked = rows[0].First(t => t.type == BonusPyramid.Type.Coin);
		picked.gameObject.SendMessage("OnClick");
		Assert.True(EngineHost.RunUntil(() => picked.openFlag && game.mode == BonusGameBase.Mode.Stay, 5));
		// After a coin pick, tapping Next moves to step 1 and turns over the whole first row.
		rows[0].First(t => t.type == BonusPyramid.Type.Next).gameObject.SendMessage("OnClick");
		Assert.True(EngineHost.RunUntil(() => game.steps == 1, 5));
		Assert.All(rows[0], t => Assert.True(t.openFlag));
		EngineHost.RunSeconds(1);
		rows[1].First(t => t.type == BonusPyramid.Type.End).gameObject.SendMessage("OnClick");
		var result = Field<MessageWindow>(game, "resultWindow");
		Assert.True(EngineHost.RunUntil(() => result.openFlag, 5));
		EngineHost.RunSeconds(2);
		game.End();
		// Only the picked coin is paid; hitting End in the second row adds nothing.
		Assert.Equal(start + picked.num, slot.refs.credits.credits);
	}

	[Fact]
	public void TitleLogin_LimitedSaleOpensOnceForItsSaleId()
	{
		// This class has no fixture, so the test makes its own storage and server.
		string dir = Path.Combine(Path.GetTempPath(), "slip-" + Guid.NewGuid().ToString("N"));
		TestDevice.Reset(Path.Combine(dir, "app"));
		using (var server = new GameServer.Server(Path.Combine(dir, "server")).Start())
		{
			Scenes.RegisterAll();
			EngineHost.LoadScene("Start");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Title" && SaveData.RegisterId != ""));
			for (int login = 0; login < 2; login++)
			{
				EngineHost.Step(2);
				GameObject.Find("Title").GetComponent<Title>().Login();
				Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Lobby"));
				// The stand-in's limited sale: category id 2, sale id 34.
				Assert.Equal(login == 0, LoginBonus.saleCategory2OpenFlag);
				Assert.Equal(34, SaveData.instance.data.saleCategory2SaleID);
				// The flag is cleared by hand, so the second login shows that the same sale id 34
				// does not open the sale again.
				LoginBonus.saleCategory2OpenFlag = false;
				EngineHost.RunSeconds(1);
				SceneManager2.instance.Load("Title");
				Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Title"));
			}
		}
	}

	[Fact]
	public void SlotEscapePastTheSpendThreshold_LeavesWhenTheStoreDidNotStart()
	{
		Open(0);
		slot.refs.credits.credits = 10000;
		slot.refs.credits.currentBet = 5;
		// Seven spins at a bet of 5 per line over 20 lines spend 700 credits.
		for (int i = 0; i < 7; i++)
		{
			button.SpinTap();
			Assert.True(EngineHost.RunUntil(() => slot.state == SlotState.ready, 10));
		}
		// The store has not started, so Escape goes straight back to the Lobby.
		Assert.NotEqual(JALNEDOR.Purchase.PurchaseManager.InitializeStatus.Complete, JALNEDOR.Purchase.PurchaseManager.IsInitialized);
		EngineHost.QueueKey(KeyCode.Escape);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Lobby", 10));
	}
}
