// The card, pyramid and pick bonus rounds, the roulette, and the lobby's way into a slot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cross;
using UnityEngine;
using Xunit;

public class BonusTests
{
	const int Bet = 100;
	/// <summary>
	/// Set by Game for the current test and read by Pays. These are static, so every test rebuilds
	/// them before reading them.
	/// </summary>
	static SlotCredits credits;
	static GameObject close;
	static MessageWindow result;
	/// <summary>
	/// Becomes true when the controller runs the end action passed to StartBonusGame.
	/// </summary>
	static bool ended;

	static void Fresh()
	{
		// A new temporary device folder, so saved credits and prefs start empty for each test.
		TestDevice.Reset(Path.Combine(Path.GetTempPath(), "bonus-" + Guid.NewGuid().ToString("N")));
	}

	static GameObject Go(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		// The object is parented before its active state is set, so a false active flag applies to
		// an object already in its place in the hierarchy.
		if (parent != null) go.transform.SetParent(parent.transform);
		go.SetActive(active);
		return go;
	}

	static T Add<T>(GameObject parent, bool active = true) where T : Component
	{
		// The new object is named after the component type, for example "UILabel".
		return Go(typeof(T).Name, parent, active).AddComponent<T>();
	}

	static void Wire(object target, params object[] fields)
	{
		// Takes alternating field names and values, e.g. ("slot", slot, "closeButton", close). An
		// odd count makes the last fields[i + 1] read throw.
		for (int i = 0; i < fields.Length; i += 2) EngineHost.Set(target, (string)fields[i], fields[i + 1]);
	}

	static MessageWindow Window(GameObject parent)
	{
		// The window starts inactive, with an empty tween list and a label for its text.
		var window = Add<MessageWindow>(parent, false);
		window.tweenInvisibleObjects = new List<GameObject>();
		window.textMesh = Add<UILabel>(window.gameObject);
		return window;
	}

	/// <summary>
	/// A slot ("SlotManager" with its credits), a MainManager for the sounds and a bonus game of
	/// type T under its controller, wired as a slot scene holds them; the result window's opening
	/// calls OpenFinish. The round itself starts through the controller.
	/// </summary>
	static T Game<T>(Action<T> build) where T : BonusGameBase
	{
		Fresh();
		ended = false;
		T game = null;
		BonusGameController controller = null;
		EngineHost.Build(() =>
		{
			// Kept inactive, as per the summary it is only there for the sounds.
			MainManager.instance = Add<MainManager>(null, false);
			var manager = Go("SlotManager");
			var slot = manager.AddComponent<Slot>();
			// Zero reels, so the slot builds no reels of its own.
			slot.numberOfReels = 0;
			credits = manager.AddComponent<SlotCredits>();
			controller = Add<BonusGameController>(null, false);
			// The game starts inactive under the controller. Only the controller brings it into
			// play.
			game = Add<T>(controller.gameObject, false);
			var g = game.gameObject;
			result = Window(g);
			// Registering OpenFinish here means the game gets its finish call at the moment the
			// result window opens.
			result.openFinishMethodList.Add(new CallMethod(g, "OpenFinish"));
			var coinParent = Go("Coin Parent", g);
			var coinPosition = Go("Coin Position", coinParent);
			var magnificationParent = Go("Magnification Parent", g);
			var magnificationWindow = Go("Magnification Window", result.gameObject, false);
			close = Go("Close Button", result.gameObject);
			// Private field names as the bonus game declares them, spelling included. A misspelt
			// name would leave that field unset.
			Wire(game, "getCoin", Add<UILabel>(coinPosition), "getCoinPosition", coinPosition,
				"getMagnification", Add<UILabel>(magnificationParent), "discription", Add<UILabel>(g), "slot", slot,
				"contoroller", controller, "resultWindow", result, "coinWindowParent", Go("Coin Window", result.gameObject),
				"coinParent", coinParent, "magnificationWindowParent", magnificationWindow,
				"magnificationParent", magnificationParent, "magnificationEffect", Go("Effect", magnificationWindow, false),
				"magnificationScale", Go("Scale", magnificationWindow), "closeButton", close);
			Wire(controller, "bonusGameEffect", Add<Animator>(controller.gameObject, false), "bonusGame", game);
			build(game);
		});
		// One frame lets the built objects run their startup before the round begins.
		EngineHost.Step();
		controller.StartBonusGame(Bet, () => ended = true);
		// The round is ready for taps once the game reaches Mode.Stay, within a limit of 5.
		Assert.True(EngineHost.RunUntil(() => game.mode == BonusGameBase.Mode.Stay, 5));
		return game;
	}

	/// <summary>
	/// The result window shows the coins (x the multiplier, counted up), its close button pays
	/// them to the slot, and the controller then calls its end action once.
	/// </summary>
	static void Pays(BonusGameBase game, int paid)
	{
		// Allows up to 10 for the result window to open, then 4 seconds for the coin count-up to
		// finish.
		Assert.True(EngineHost.RunUntil(() => result.openFlag, 10));
		EngineHost.RunSeconds(4);
		Assert.True(close.activeSelf);
		// The label shows "c" and the total with thousands separators, for example 1200 gives
		// "c1,200".
		Assert.Equal("c" + string.Format("{0:#,0}", (float)paid), ((UILabel)EngineHost.Get(game, "getCoin")).text);
		game.End();
		Assert.True(EngineHost.RunUntil(() => ended, 1));
		// The slot's credits must equal the payout exactly, because a fresh device starts this
		// slot at zero.
		Assert.Equal(paid, credits.credits);
		Assert.False(game.gameObject.activeSelf);
		Assert.False(result.openFlag);
		// Any error logged during the round or the payout fails the test.
		Assert.Empty(EngineHost.Errors);
	}

	static void Tap(Component c, float seconds)
	{
		// A tap is an OnClick message followed by enough game time for the flip or reveal to play
		// out.
		c.gameObject.SendMessage("OnClick");
		EngineHost.RunSeconds(seconds);
	}

	[Fact]
	public void CardRound_DealsTiers_FlipsDrawnCards_PaysCoinsTimesMultiplier()
	{
		var cards = new List<Card>();
		var game = Game<BonusCardGame>(g =>
		{
			var positions = new List<Vector3>();
			for (int i = 0; i < 5; i++)
			{
				var card = Add<Card>(g.gameObject);
				card.sprite = Add<UISprite>(card.gameObject);
				card.label = Add<UILabel>(card.gameObject);
				Wire(card, "manager", g);
				cards.Add(card);
				// Positions 150 apart on x, so card 2 is expected at x 300 once dealt.
				positions.Add(new Vector3(150 * i, 0, 0));
			}
			Wire(g, "cardList", cards, "posList", positions);
		});
		Assert.Equal(new Vector3(300, 0, 0), cards[2].transform.localPosition);
		// A fixed seed makes the draws repeat. With seed 21 the loop below meets more than one
		// Next and a multiplier above 1.
		EngineHost.Seed(21);

		int coin = 0, magnification = 0, next = 0;
		for (int taps = 0; ; taps++)
		{
			// The limit of 30 taps stops the loop if the round never draws an End card.
			Assert.True(taps < 30 && EngineHost.RunUntil(() => game.mode == BonusGameBase.Mode.Stay, 5));
			// Taps the first card still face down, whose sprite is still the card back.
			var card = cards.First(c => c.sprite.spriteName == "bonus_card");
			Tap(card, 1.3f);
			Assert.NotEqual("bonus_card", card.sprite.spriteName);
			if (card.type == BonusCardGame.Type.End) break;
			if (card.type == BonusCardGame.Type.Coin) coin += card.num;
			if (card.type == BonusCardGame.Type.Magnification) magnification += card.num;
			// A Next card moves to the next tier. After 2 seconds every card must be face down
			// again.
			if (card.type == BonusCardGame.Type.Next)
			{
				next++;
				EngineHost.RunSeconds(2);
				Assert.All(cards, c => Assert.Equal("bonus_card", c.sprite.spriteName));
			}
		}
		Assert.True(next > 1 && magnification > 1);
		// Coins below the bet count as the bet. For example, 60 coins with multiplier 3 pays
		// max(60, 100) * 3 = 300.
		Pays(game, Math.Max(coin, Bet) * magnification);
	}

	[Fact]
	public void PyramidRound_CoinsNextMovesUpAfterRestReveal_LastRowCoinEnds_Pays()
	{
		var rows = new List<PyramidItem>[5];
		GameObject icons = null;
		var game = Game<BonusPyramid>(g =>
		{
			icons = Go("Icon List", g.gameObject);
			// Row 1: one coin (x1) among five Next; rows 2-4: Next only; row 5: coins (x3).
			var prizes = new BonusPyramid.TargetList();
			for (int row = 1; row <= 5; row++)
			{
				rows[row - 1] = new List<PyramidItem>();
				// Row r holds 7 - r tiles, so the five rows hold 6, 5, 4, 3 and 2 tiles.
				for (int i = 1; i <= 7 - row; i++)
				{
					var item = Add<PyramidItem>(icons);
					var go = item.gameObject;
					Wire(item, "manager", g, "icon", Add<UISprite>(go), "iconbackeffect", Add<UISprite>(go),
						"effectback", Add<UISprite>(go), "numLabel", Add<UILabel>(go), "iconAnimation", go.AddComponent<Animator>(),
						"numlabelAnimation", Go("Num", go, false), "nextAnimation", Go("Next", go, false),
						"effectAnimation", Go("Effect", go, false), "animealpha", Add<AnimatedAlpha>(go));
					rows[row - 1].Add(item);
					var target = new BonusPyramid.Target { type = BonusPyramid.Type.Next };
					// && binds tighter than ||, so this is row 5, or the first tile of row 1.
					if (row == 5 || row == 1 && i == 1) target = new BonusPyramid.Target { type = BonusPyramid.Type.Coin, num = row == 5 ? 3 : 1 };
					// Sets the prize list field named "target<row>_<tile>", such as target1_1.
					EngineHost.Set(prizes, "target" + row + "_" + i, target);
				}
				Wire(g, "targetList" + row, rows[row - 1]);
			}
			// Every compensation set gets the same prizes, so the result does not depend on which
			// set the game picks.
			for (int set = 1; set <= 5; set++) Wire(g, "compensationSet" + set, prizes);
			Wire(g, "iconList", icons);
		});

		for (int taps = 0; taps < 12 && !result.openFlag; taps++)
		{
			// steps is the current row index, from 0 at the bottom row.
			int row = game.steps;
			// Coins first: tiles revealed after a Next do not pay.
			Tap(rows[row].OrderBy(i => i.type).First(i => !i.openFlag), 2.5f);
			// Checked only when the tap moved the game up a row, and never for the last row.
			if (row < 4 && game.steps > row)
			{
				// A Next reveals the rest of its row before the row moves up.
				Assert.All(rows[row], i => Assert.True(i.openFlag));
			}
		}
		// The round ends on the top row's coin, after four moves up, with the icon list at y -600.
		Assert.Equal(4, game.steps);
		Assert.Equal(-600f, icons.transform.localPosition.y, 1);
		// The row 1 coin (x1) plus the row 5 coin (x3) gives Bet * 4 = 400.
		Pays(game, Bet * (1 + 3));
	}

	/// <summary>A pick round whose items hold these prizes, in every compensation set.</summary>
	static BonusSelect16Item PickGame(List<SelectItem> items, BonusSelect16Item.Type[] types, int[] nums)
	{
		return Game<BonusSelect16Item>(g =>
		{
			var set = new List<BonusSelect16Item.Target>();
			for (int i = 0; i < types.Length; i++)
			{
				var item = Add<SelectItem>(g.gameObject);
				Wire(item, "manager", g, "icon", Add<UISprite>(item.gameObject), "numLabel", Add<UILabel>(item.gameObject));
				items.Add(item);
				set.Add(new BonusSelect16Item.Target { type = types[i], num = nums[i] });
			}
			Wire(g, "itemList", items);
			// The same list goes into all five compensation sets, so whichever set the game draws,
			// the items hold exactly these prizes.
			for (int s = 1; s <= 5; s++) Wire(g, "compensationSet" + s, set);
		});
	}

	[Fact]
	public void PickRound_ThreeTapsPlusTouchUp_RestRevealed_PaysTappedCoinsTimesMultiplier()
	{
		var items = new List<SelectItem>();
		// Coin values are scaled by the bet when dealt: coin 1 becomes 100 and coin 2 becomes 200.
		// The magnification value stays at 2.
		var game = PickGame(items, new[] { BonusSelect16Item.Type.TouchUp, BonusSelect16Item.Type.Magnification, BonusSelect16Item.Type.Coin,
			BonusSelect16Item.Type.Coin, BonusSelect16Item.Type.Coin, BonusSelect16Item.Type.Coin }, new[] { 1, 2, 1, 2, 5, 5 });
		Func<BonusSelect16Item.Type, int, SelectItem> find = (type, num) => items.First(i => i.type == type && i.num == num && !i.openFlag);

		Tap(find(BonusSelect16Item.Type.TouchUp, 1), 0.6f);
		// After the touch-up the round expects 3 touches left. The magnification and the first
		// coin then take it down to 1.
		Assert.Equal(3, game.touchcount);
		Tap(find(BonusSelect16Item.Type.Magnification, 2), 0.6f);
		Tap(find(BonusSelect16Item.Type.Coin, Bet), 0.6f);
		Assert.Equal(1, game.touchcount);
		// The last touch ends the round. Everything still closed is revealed, including the two
		// 500 coins that were never tapped.
		Tap(find(BonusSelect16Item.Type.Coin, 2 * Bet), 1f);
		Assert.All(items, i => Assert.True(i.openFlag));
		Assert.Equal(string.Format("{0:#,0}", 5 * Bet), items.First(i => i.num == 5 * Bet).GetComponentInChildren<UILabel>().text);
		// Only tapped coins pay: (100 + 200) * 2 = 600.
		Pays(game, (Bet + 2 * Bet) * 2);
	}

	[Fact]
	public void PickRound_EveryItemOpenWithTouchesLeft_ShowsTheResult()
	{
		var items = new List<SelectItem>();
		var game = PickGame(items, new[] { BonusSelect16Item.Type.TouchUp, BonusSelect16Item.Type.Coin, BonusSelect16Item.Type.Coin },
			new[] { 1, 1, 2 });
		// The touch-up is tapped first, then both coins. All items are open with one touch left,
		// yet the result must still show.
		foreach (var item in items.OrderBy(i => i.type == BonusSelect16Item.Type.TouchUp ? 0 : 1).ToList()) Tap(item, 0.6f);
		Assert.Equal(1, game.touchcount);
		// No multiplier was tapped, so the payout is 100 + 200 = 300.
		Pays(game, 3 * Bet);
	}

	[Fact]
	public void Roulette_BuildsDropsSpinsToWeightedPrize_Credits_WaitsWithTimerOnLastSpin()
	{
		Fresh();
		RouletteManager roulette = null;
		EngineHost.Build(() =>
		{
			Add<SaveData>(null);
			roulette = Add<RouletteManager>(null);
			var panel = Go("Panel", roulette.gameObject, false);
			roulette.board = Go("Board", panel);
			var target = Add<RouletteTarget>(roulette.board, false);
			target.frameSprite = Add<UISprite>(target.gameObject);
			target.itemObject = Go("Item", target.gameObject);
			target.itemSprite = Add<UISprite>(target.itemObject);
			target.itemNum = Add<UILabel>(target.itemObject);
			roulette.targetBase = target;
			roulette.finger = Add<UISprite>(panel);
			roulette.baloon = Go("Baloon", panel);
			roulette.baloonLabel = Add<UILabel>(roulette.baloon);
			roulette.rouletteButtonObject = Go("Button", roulette.gameObject);
			roulette.rouletteButtonSprite = Add<UISprite>(roulette.rouletteButtonObject);
			roulette.rouletteButtonLabel = Add<UILabel>(roulette.rouletteButtonObject);
			roulette.FirstRouletTimeobj = Go("First Timer", roulette.gameObject);
			roulette.activeFalseObject = panel;
			roulette.fillterPanelObject = Go("Fillter", roulette.gameObject, false);
			roulette.lastObj = Go("Last", panel, false);
			roulette.getItemNumLabel = Add<UILabel>(roulette.gameObject);
			roulette.getItemWindow = Window(roulette.gameObject);
			roulette.loginWindow = Window(roulette.gameObject);
			roulette.FirstRouletTimerWindow = Window(roulette.gameObject);
		});
		// The roulette list is static, so this entry is appended to whatever earlier code left in
		// it.
		RouletteManager.roulette_list.Add(new RouletteManager.RouletteList { r_id = 1, weight = 1, e_vol = 5 });
		RouletteManager.RouletteBonusCount = 4;
		RouletteManager.RouletteTimer = 0;
		EngineHost.Step();
		int before = SaveData.instance.data.credit;

		// UnityAdsResult builds the board of 18 targets. Prize index n pays 1000 * (n + 1), so the
		// last index, 17, shows "x18000".
		roulette.gameObject.SendMessage("UnityAdsResult");
		Assert.Equal(18, roulette.targetList.Count);
		Assert.Equal("x18000", roulette.targetList[17].itemNum.text);
		// The board must drop back to y 0 before a spin is allowed.
		Assert.True(EngineHost.RunUntil(() => roulette.rouletteOkFlag, 5));
		Assert.Equal(0f, roulette.board.transform.localPosition.y, 1);

		roulette.gameObject.SendMessage("CatStart");
		// One spin uses one of the four bonus spins.
		Assert.Equal(3, RouletteManager.RouletteBonusCount);
		float rest = roulette.finger.transform.localEulerAngles.z;
		bool flicked = false;
		// Records whether the finger ever leaves its resting angle while the wheel turns, until
		// the prize window opens.
		Assert.True(EngineHost.RunUntil(() =>
		{
			flicked |= roulette.finger.transform.localEulerAngles.z != rest;
			return roulette.getItemWindow.openFlag;
		}, 20));
		Assert.True(flicked);
		Assert.Equal(roulette.prizeNo, roulette.targetNo);
		// The prize is worked out from the index the wheel stopped on, e.g. index 4 gives 5000,
		// and is added to the saved credit.
		int prize = 1000 * (roulette.prizeNo + 1);
		Assert.Equal("x" + prize, roulette.getItemNumLabel.text);
		Assert.Equal(before + prize, SaveData.instance.data.credit);

		RouletteManager.RouletteBonusCount = 1;
		// With one spin left and 60 on the timer, TouchStart opens the timer window and not the
		// login window. RouletteTimer is static, so it goes back to 0 as soon as that call has
		// read it.
		RouletteManager.RouletteTimer = 60;
		roulette.gameObject.SendMessage("TouchStart");
		RouletteManager.RouletteTimer = 0;
		Assert.True(roulette.FirstRouletTimerWindow.openFlag);
		Assert.False(RouletteManager.FirstRouletTimer);
		Assert.False(roulette.loginWindow.openFlag);
	}

	[Fact]
	public void Lobby_SelectSlot_LoadsThatSlotScene_AndPlayStarts()
	{
		Fresh();
		Scenes.RegisterAll();
		Scenes.BuildMainManager();
		EngineHost.LoadScene("Lobby");
		EngineHost.Step();
		// Sets the level to the value ConstantData.ReleaseStep holds at index 1, the entry for
		// slot 1 that is selected next.
		EngineHost.Set(Leveling.instance, "levelCurrent", ConstantData.ReleaseStep[1]);

		GameObject.Find("Lobby").SendMessage("SelectSlot", 1);
		Assert.Equal(1, MainManager.instance.slot_id);
		// Selecting a slot first records its id on MainManager, then loads the scene named "Slot"
		// plus that id within a limit of 5.
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Slot1", 5));
		EngineHost.Step(2);
		Assert.Null(GameObject.Find("Lobby"));
		var slot = GameObject.Find("SlotManager").GetComponent<Slot>();
		int start = slot.refs.credits.credits;
		// The slot's credits start from the saved credit.
		Assert.Equal(SaveData.instance.data.credit, start);

		GameObject.Find("Spin Button").SendMessage("SpinTap");
		// Tapping spin takes the total bet straight away. The slot must then leave the spinning
		// state within 10.
		Assert.Equal(start - slot.refs.credits.totalBet(), slot.refs.credits.credits);
		Assert.True(EngineHost.RunUntil(() => slot.state != SlotState.spinning, 10));
	}
}
