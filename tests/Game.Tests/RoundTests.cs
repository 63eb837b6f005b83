// The slot's music, stored free spins and effect flag, the level-up video's
// coins, the roulette's wheels, draw and payout, and a card round that always ends.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a fresh device, then drives scenes frame by frame through EngineHost and checks
/// game state, saved credits and on-screen labels.
/// </summary>
public class RoundTests
{
	// Player's symbols: 3 Cherry, 4 Lemon, 6 FreeSpin (scatter), 7 Bonus.
	const int Cherry = 3, Lemon = 4, Scatter = 6, Bonus = 7;
	static Slot slot;

	static void Device()
	{
		// A new GUID-named temp folder per call keeps one test's saved data from being read by the
		// next.
		TestDevice.Reset(Path.Combine(Path.GetTempPath(), "round-" + Guid.NewGuid().ToString("N")));
		EngineHost.Output = null;
		Scenes.RegisterAll();
		EngineHost.Build(() => Scenes.BuildMainManager());
	}

	static void Open(int slotId = 0)
	{
		EngineHost.LoadScene("Slot" + slotId);
		EngineHost.Step(2);
		slot = GameObject.Find("SlotManager").GetComponent<Slot>();
	}

	// Every position of reel r shows symbol[r].
	static void Force(params int[] symbol)
	{
		// Each symbol's weight on reel r is 1 when it is symbol[r] and 0 otherwise, so
		// Force(3,4,4,4,4) leaves only Cherry on reel 0 and only Lemon on the others; symbol needs
		// one entry per reel.
		for (int i = 0; i < slot.symbolFrequencies.Count; i++)
			for (int r = 0; r < slot.numberOfReels; r++) slot.symbolFrequencies[i].freq[r] = symbol[r] == i ? 1 : 0;
	}

	// Taps spin and runs until its win effects are over.
	static void Play(params int[] symbol)
	{
		Force(symbol);
		GameObject.Find("Spin Button").SendMessage("SpinTap");
		// Waiting only for the spin to stop is not enough, because win effects can still be
		// playing; the spin is over only when both have ended.
		Assert.True(EngineHost.RunUntil(() => slot.state != SlotState.spinning && slot.refs.wins.playingstate != SlotWins.PlayingState.playwins, 30));
	}

	static T Field<T>(object target, string name)
	{
		// The cast throws when T does not match the field's actual type.
		return (T)EngineHost.Get(target, name);
	}

	[Fact]
	public void Slot_EntryClearsCarriedEffectFlag_NoMusicWithBgmOff_FreeSpinsWonInBonusSpinsAreAdded()
	{
		Device();
		SaveData.SettingBGM = false;
		// Left set by a slot that was left while a win effect played.
		SlotEffect.effectPlayFlag = true;
		Open();
		EngineHost.Step(5);
		Assert.Empty(EngineHost.Errors);
		Assert.False(MainManager.instance.mainBGM.isPlaying);

		// Free spins won during bonus spins are stored, then added on a later spin with a scatter.
		slot.bonusGameType = Slot.BonusGameType.Spin;
		// Four Bonus symbols on the first reels start the bonus, which plays as spins because of
		// the type set above.
		Play(Bonus, Bonus, Bonus, Bonus, Lemon);
		Play(Scatter, Scatter, Scatter, Lemon, Lemon);
		// Free spins won inside the bonus are held back, so the count stays at zero.
		Assert.Equal(0, slot.freeSpinNumber);
		Play(Scatter, Lemon, Lemon, Lemon, Lemon);
		// A single scatter on a later spin adds the stored win, which the test expects to be entry
		// 2 of freeSpinAddNumberList.
		Assert.Equal(slot.freeSpinAddNumberList[2], slot.freeSpinNumber);
		Assert.False(MainManager.instance.mainBGM.isPlaying);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void LevelUp_VideoRewardThenGo_LobbyShowsTheSlotsCredits()
	{
		string dir = Path.Combine(Path.GetTempPath(), "round-server-" + Guid.NewGuid().ToString("N"));
		using (new GameServer.Server(dir).Start())
		{
			Device();
			Open();
			// XP sits 50 below the threshold in LevelTable[4], so the winning spin below is
			// expected to level up.
			SaveData.instance.data.currentXP = ConstantData.LevelTable[4] - 50;
			Leveling.instance.ComputeLevelRetry();
			Play(Cherry, Lemon, Lemon, Lemon, Lemon);
			// The expected balance is the balance after the spin plus the reward for that level.
			int credits = slot.refs.credits.credits + ConstantData.LevelUpRewardTable[4];
			Leveling.instance.OnClick();
			Assert.True(EngineHost.RunUntil(() => slot.refs.credits.credits == credits, 5));
			EngineHost.RunSeconds(1);
			Field<MessageWindow>(Leveling.instance, "levelUpWindow").Close();
			Assert.True(EngineHost.RunUntil(() => Field<MessageWindow>(Leveling.instance, "newMachineWindow").openFlag, 3));
			Leveling.instance.GoLobby();
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("Header") != null, 10));
			EngineHost.Step();
			// The label uses a thousands separator, so 12345 is expected as "12,345".
			Assert.Equal(string.Format("{0:#,0}", credits), GameObject.Find("Header/Coin Label").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void Roulette_FourSpinsEachGetAWheelOfPrizes_DrawnAcrossThem_PaidOnceIntoTheHeader()
	{
		Device();
		EngineHost.LoadScene("Lobby");
		EngineHost.Step();
		var roulette = GameObject.Find("Roulette").GetComponent<RouletteManager>();
		var coin = GameObject.Find("Header/Coin Label").GetComponent<UILabel>();
		// A zero timer and a count of four allow four roulette spins in a row.
		RouletteManager.RouletteTimer = 0;
		RouletteManager.RouletteBonusCount = 4;
		int last = 0;
		for (int spin = 1; spin <= 4; spin++)
		{
			int credit = SaveData.instance.data.credit;
			roulette.gameObject.SendMessage("UnityAdsResult");
			Assert.Equal(18, roulette.targetList.Count);
			Assert.True(EngineHost.RunUntil(() => roulette.rouletteOkFlag, 5));
			// 18 draws a wheel, 72 in all: the last of 18 equal prizes comes up about 4 times.
			for (int i = 0; i < 18; i++)
			{
				roulette.gameObject.SendMessage("CatStart");
				// The draws with prizeNo 17 are counted across all wheels.
				last += roulette.prizeNo == 17 ? 1 : 0;
			}
			// The count is lowered after each spin, so the last pass leaves zero.
			RouletteManager.RouletteBonusCount = 4 - spin;
			Assert.True(EngineHost.RunUntil(() => roulette.getItemWindow.openFlag, 20));
			// The payout is 1000 per step of targetNo, so targetNo 2 pays 3000.
			int paid = credit + 1000 * (roulette.targetNo + 1);
			Assert.Equal(paid, SaveData.instance.data.credit);
			Assert.Equal(string.Format("{0:#,0}", paid), coin.text);
			EngineHost.RunSeconds(1);
			roulette.getItemWindow.Close();
			Assert.True(EngineHost.RunUntil(() => !roulette.fillterPanelObject.activeSelf, 3));
			// Credits still match after the window closes, so the prize was paid only once.
			Assert.Equal(paid, SaveData.instance.data.credit);
		}
		// About 4 of the 72 draws should be prize 17, and the bound of 18 fails only if that prize
		// comes up far too often.
		Assert.True(last < 18);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void CardRound_LastCardOfADealIsNextUnlessEnd_EndsInTheLastTier()
	{
		Device();
		Open();
		Force(Bonus, Bonus, Bonus, Lemon, Lemon);
		GameObject.Find("Spin Button").SendMessage("SpinTap");
		var controller = Field<BonusGameController>(slot.GetComponent<SlotGameCallbacks>(), "bonusController");
		var game = (BonusCardGame)Field<BonusGameBase>(controller, "bonusGame");
		var cards = Field<List<Card>>(game, "cardList");
		// No card's roll gives Next or End: the last card of each deal decides.
		for (int tier = 1; tier <= 5; tier++) EngineHost.Set(game, "hierarchyNext" + tier + "Probability", new int[5]);
		EngineHost.Set(game, "hierarchyEndProbability", new int[6]);
		for (int tier = 0; tier < 6; tier++)
			for (int i = 0; i < 5; i++)
			{
				// A click only counts once the game is back in Stay.
				Assert.True(EngineHost.RunUntil(() => game.mode == BonusGameBase.Mode.Stay, 10));
				cards[i].OnClick();
				EngineHost.RunSeconds(1.3f);
				if (i < 4) continue;
				// The fifth card moves the round to the next tier, except in the sixth tier, where
				// it ends the round.
				Assert.Equal(tier == 5 ? BonusCardGame.Type.End : BonusCardGame.Type.Next, cards[i].type);
				EngineHost.RunSeconds(2);
			}
		// Ending the round opens the result window.
		Assert.True(Field<MessageWindow>(game, "resultWindow").openFlag);
		Assert.Empty(EngineHost.Errors);
	}
}
