// Message windows (iTween), help and paylines, localized labels, settings, exit window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cross;
using UnityEngine;
using Xunit;

/// <summary>
/// Records the parameter of each Finished message, so a test can check which finish methods ran and
/// in what order.
/// </summary>
public class NguiReceiver : MonoBehaviour
{
	public List<string> calls = new List<string>();
	void Finished(string param) { calls.Add(param); }
}

public class NguiTests
{
	static void Fresh()
	{
		TestDevice.Reset(Path.Combine(Path.GetTempPath(), "ngui-" + Guid.NewGuid().ToString("N")));
	}

	static GameObject Child(string name, GameObject parent)
	{
		var go = new GameObject(name);
		// A null parent leaves the object at the root.
		if (parent != null) go.transform.SetParent(parent.transform);
		return go;
	}

	[Fact]
	public void MessageWindow_OpensAndClosesWithEachTween_CallsFinishMethods_HidesCompanions_AutoCloses()
	{
		foreach (MessageWindow.TweenType type in Enum.GetValues(typeof(MessageWindow.TweenType)))
		{
			// Each tween type gets a fresh device and new objects, so one type's run cannot affect
			// the next.
			Fresh();
			var root = Child("Window Root", null);
			var window = Child("Window", root);
			// The rest pose is position (10, 20) with scale 1, and every open must end there.
			window.transform.localPosition = new Vector3(10, 20, 0);
			window.SetActive(false);
			var companion = Child("Companion", root);
			// The receiver is outside the window root, so Finished reaches it only through the
			// CallMethod entries.
			var receiver = Child("Receiver", null).AddComponent<NguiReceiver>();
			var mw = root.AddComponent<MessageWindow>();
			mw.window = window;
			mw.openTweenType = mw.closeTweenType = type;
			mw.tweenInvisibleObjects = new List<GameObject> { companion };
			mw.openFinishMethodList.Add(new CallMethod(receiver.gameObject, "Finished", "opened"));
			mw.closeFinishMethodList.Add(new CallMethod(receiver.gameObject, "Finished", "closed"));
			// After 0.3 seconds the window is still open. Past 0.5 it closes itself, calls the
			// close method and hides the companion.
			mw.autoCloseTime = 0.5f;
			EngineHost.Step();

			mw.Open();
			Assert.True(window.activeSelf);
			// With None the window opens at once and the open method has already run. With any
			// tween an iTween is running, the companion is hidden, the window starts off its rest
			// pose or squashed, and the open method waits for the tween to end.
			if (type != MessageWindow.TweenType.None)
			{
				Assert.NotNull(window.GetComponent<iTween>());
				Assert.False(companion.activeSelf);
				Assert.Empty(receiver.calls);
				Assert.True(window.transform.localPosition.x != 10 || window.transform.localPosition.y != 20
					|| window.transform.localScale.y < 0.5f, type.ToString());
				Assert.True(EngineHost.RunUntil(() => window.GetComponent<iTween>() == null, 2), type.ToString());
			}
			Assert.Equal(new[] { "opened" }, receiver.calls);
			Assert.True(companion.activeSelf);
			Assert.Equal(10f, window.transform.localPosition.x, 3);
			Assert.Equal(20f, window.transform.localPosition.y, 3);
			Assert.Equal(1f, window.transform.localScale.y, 3);

			EngineHost.RunSeconds(0.3f);
			Assert.True(window.activeSelf);
			Assert.True(EngineHost.RunUntil(() => !window.activeSelf, 2), type.ToString());
			Assert.Equal(new[] { "opened", "closed" }, receiver.calls);
			Assert.False(companion.activeSelf);
			Assert.False(mw.openFlag);

			// Opened again without a tween, it stands in its rest pose, whatever the close did.
			mw.openTweenType = MessageWindow.TweenType.None;
			mw.Open();
			Assert.Equal(new Vector3(10, 20, 0), window.transform.localPosition);
			Assert.Equal(1f, window.transform.localScale.y, 3);
		}
	}

	/// <summary>
	/// Builds a Slot with the given reel count and height and an indent of 1, plus a PayLine that
	/// clones the Block template once per entry in paylineList (1, 7, 12). The Slot object is
	/// inactive, so its own Start does not run.
	/// </summary>
	static PayLine BuildPayLine(GameObject parent, int reels, int reelHeight, List<UIAtlas> atlases, out GameObject template)
	{
		var slotObject = Child("SlotManager", null);
		slotObject.SetActive(false);
		var slot = slotObject.AddComponent<Slot>();
		slot.numberOfReels = reels;
		slot.reelHeight = reelHeight;
		slot.reelIndent = 1;
		var grid = Child("Grid", parent);
		template = Child("Block", grid);
		var line = template.AddComponent<PayLineBase>();
		line.sprite = Child("Line", template).AddComponent<UISprite>();
		line.numLabel = Child("Num", template).AddComponent<UILabel>();
		var payline = Child("PayLine", parent).AddComponent<PayLine>();
		EngineHost.Set(payline, "slot", slot);
		EngineHost.Set(payline, "paylineBase", line);
		EngineHost.Set(payline, "payline3_3", atlases[0]);
		EngineHost.Set(payline, "payline5_3", atlases[1]);
		EngineHost.Set(payline, "payline5_4", atlases[2]);
		EngineHost.Set(payline, "paylineList", new List<int> { 1, 7, 12 });
		return payline;
	}

	[Fact]
	public void Help_PagesWrapAround_PayLineClonesOneDiagramPerLineWithSizeAndAtlas()
	{
		Fresh();
		var atlases = Enumerable.Range(0, 3).Select(i => Child("Atlas" + i, null).AddComponent<UIAtlas>()).ToList();
		var help = Child("Help Window", null);
		var pages = Enumerable.Range(0, 3).Select(i => Child("Page" + i, help)).ToList();
		var helpWindow = help.AddComponent<HelpWindow>();
		EngineHost.Set(helpWindow, "pageList", pages);
		// This first payline is built inside the help window, whose start-up makes its lines.
		// Later sizes call InitLine directly.
		EngineHost.Set(helpWindow, "payline", BuildPayLine(help, 5, 5, atlases, out GameObject template));
		EngineHost.Step();

		// Gives the index of the one active page.
		Func<int> shown = () => pages.FindIndex(p => p.activeSelf);
		// Three pages wrap: Next goes from 0 to 1, two more Nexts reach 0 through 2, and Back from
		// 0 goes to 2.
		helpWindow.NextPage(); Assert.Equal(1, shown());
		helpWindow.NextPage(); helpWindow.NextPage(); Assert.Equal(0, shown());
		helpWindow.BackPage(); Assert.Equal(2, shown());
		Assert.Equal(1, pages.Count(p => p.activeSelf));

		// With indent 1, reel height 5 picks the 3-row diagrams and height 6 the 4-row ones. 5 by
		// 3 uses the second atlas, 3 by 3 the first and 5 by 4 the third.
		var sizes = new[] { (reels: 5, height: 5, name: "5x3", atlas: 1), (reels: 3, height: 5, name: "3x3", atlas: 0),
			(reels: 5, height: 6, name: "5x4", atlas: 2) };
		for (int s = 0; s < sizes.Length; s++)
		{
			if (s > 0) BuildPayLine(null, sizes[s].reels, sizes[s].height, atlases, out template).InitLine();
			// Only clones under the same grid as this size's template count. They are numbered 1
			// to 3 and use sprites named line_<size>_<id>, while the template itself stays hidden.
			var lines = UnityEngine.Object.FindObjectsOfType<PayLineBase>()
				.Where(p => p.transform.parent == template.transform.parent).OrderBy(p => p.numLabel.text).ToList();
			Assert.Equal(new[] { "1", "2", "3" }, lines.Select(p => p.numLabel.text));
			Assert.Equal(new[] { 1, 7, 12 }.Select(id => "line_" + sizes[s].name + "_" + id), lines.Select(p => p.sprite.spriteName));
			Assert.All(lines, p => Assert.Same(atlases[sizes[s].atlas], p.sprite.atlas));
			Assert.False(template.activeSelf);
		}
	}

	[Fact]
	public void Localize_SetsTextOrSpriteFromKey_OnStartAndOnLocalize_SwitchingFonts()
	{
		Fresh();
		var root = Child("Lobby Parent", null);
		var label = Child("Title", root).AddComponent<UILabel>();
		// This label has a key and two fonts, and the Japanese font is used while the language is
		// Japanese.
		var localize = label.gameObject.AddComponent<UILocalizeCustom>();
		localize.key = "tx7";
		localize.japaneseFont = new Font();
		localize.notJapaneseFont = new Font();
		// No key is set here, so the label's own text, tx10, serves as the key.
		var keyAsText = Child("Close", root).AddComponent<UILabel>();
		keyAsText.text = "tx10";
		keyAsText.gameObject.AddComponent<UILocalizeCustom>();
		var button = Child("Logo Button", root).AddComponent<UIButton>();
		var sprite = button.gameObject.AddComponent<UISprite>();
		// On a button's sprite, the localized sprite name also becomes the button's normal sprite.
		sprite.gameObject.AddComponent<UILocalizeCustom>().key = "im1";
		EngineHost.Step();

		Assert.Equal("ゲームを終了しますか？", label.text);
		Assert.Same(localize.japaneseFont, label.trueTypeFont);
		Assert.Equal("閉じる", keyAsText.text);
		Assert.Equal("title_logo_jp", sprite.spriteName);
		Assert.Equal("title_logo_jp", button.normalSprite);

		// After switching to English, OnLocalize must be broadcast for the labels to update. The
		// font then swaps to the non-Japanese one.
		LocalizationCustom.SetLanguage("English", LocalizationCustom.LocalizeType.Normal);
		root.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		Assert.Equal("Quit the game?", label.text);
		Assert.Same(localize.notJapaneseFont, label.trueTypeFont);
		Assert.Equal("Close", keyAsText.text);
		Assert.Equal("title_logo_en", button.normalSprite);
	}

	[Fact]
	public void Settings_ToggleBgmSeNotificationAndLanguage_LanguageReachesSceneAndMainManager()
	{
		Fresh();
		UILabel sceneLabel = null, mainLabel = null;
		Setting setting = null;
		var sprites = new UISprite[4];
		var labels = new UILabel[4];
		AudioSource bgm = null;
		EngineHost.RegisterScene("Lobby", () =>
		{
			var main = Child("MainManager", null);
			main.AddComponent<SaveData>();
			var holder = Child("Holder", main);
			holder.SetActive(false);
			// MainManager sits on an inactive holder, so it is made the instance by hand.
			MainManager.instance = holder.AddComponent<MainManager>();
			bgm = MainManager.instance.mainBGM = Child("BGM", main).AddComponent<AudioSource>();
			mainLabel = Child("Label", main).AddComponent<UILabel>();
			mainLabel.gameObject.AddComponent<UILocalizeCustom>().key = "tx1";
			var root = Child("Lobby Parent", null);
			sceneLabel = Child("Label", Child("Setting Window", root)).AddComponent<UILabel>();
			sceneLabel.gameObject.AddComponent<UILocalizeCustom>().key = "tx5";
			setting = root.AddComponent<Setting>();
			var names = new[] { "bgm", "se", "notifiction", "language" };
			for (int i = 0; i < 4; i++)
			{
				sprites[i] = Child(names[i], root).AddComponent<UISprite>();
				EngineHost.Set(setting, names[i] + "ButtonSprite", sprites[i]);
				// The language button has a sprite but no label.
				if (i == 3) continue;
				labels[i] = sprites[i].gameObject.AddComponent<UILabel>();
				EngineHost.Set(setting, names[i] + "ButtonLabel", labels[i]);
			}
			EngineHost.Set(setting, "registerIdLabel", Child("Id", root).AddComponent<UILabel>());
		});
		EngineHost.LoadScene("Lobby");
		EngineHost.Step();

		// At start all three toggles show bt_1 and ON, language 0 shows the Japanese icon, and the
		// BGM plays.
		Assert.True(bgm.isPlaying);
		Assert.Equal(new[] { "bt_1", "bt_1", "bt_1", "setting_icon_jp" }, sprites.Select(s => s.spriteName));
		Assert.Equal(new[] { "ON", "ON", "ON" }, labels.Take(3).Select(l => l.text));
		Assert.Equal("設定", mainLabel.text);

		// Each toggle flips its setting and switches to bt_3 and OFF, and BGM stops. Toggling BGM
		// again restarts it.
		setting.ChangeBGM();
		setting.ChangeSE();
		setting.ChangeNotifiction();
		Assert.False(bgm.isPlaying);
		Assert.Equal(new[] { "bt_3", "bt_3", "bt_3" }, sprites.Take(3).Select(s => s.spriteName));
		Assert.Equal(new[] { "OFF", "OFF", "OFF" }, labels.Take(3).Select(l => l.text));
		Assert.False(SaveData.SettingBGM || SaveData.instance.data.settingSE || SaveData.SettingNotification);
		setting.ChangeBGM();
		Assert.True(bgm.isPlaying);

		// Changing the language sets index 1, swaps the icon and relocalizes labels both in the
		// scene and under the MainManager. A second change returns to Japanese.
		setting.ChangeLanguage();
		Assert.Equal(1, SaveData.SettingLanguage);
		Assert.Equal("setting_icon_en", sprites[3].spriteName);
		Assert.Equal("Language", sceneLabel.text);
		Assert.Equal("Settings", mainLabel.text);
		setting.ChangeLanguage();
		Assert.Equal("言語", sceneLabel.text);
	}

	[Fact]
	public void ExitWindow_SetShowsOrHidesLinkAndMovesButtons_OpenOpensUrl()
	{
		Fresh();
		var exit = Child("Exit Window", null).AddComponent<ExitWindow>();
		exit.yesbutton = Child("Yes", exit.gameObject);
		exit.nobutton = Child("No", exit.gameObject);
		exit.button = Child("Link", exit.gameObject);
		exit.buttonLabel = exit.button.AddComponent<UILabel>();

		// With a link shown, its label is set and Yes and No move out to -135 and 135. Open opens
		// the given URL.
		exit.Set(true, "More games", "http://127.0.0.1/more");
		Assert.True(exit.button.activeSelf);
		Assert.Equal("More games", exit.buttonLabel.text);
		Assert.Equal(-135f, exit.yesbutton.transform.localPosition.x);
		Assert.Equal(135f, exit.nobutton.transform.localPosition.x);
		exit.Open();
		Assert.Equal("http://127.0.0.1/more", EngineHost.OpenedUrls.Last());

		// Without a link the button is hidden, and Yes and No sit at -100 and 100.
		exit.Set(false, "", "");
		Assert.False(exit.button.activeSelf);
		Assert.Equal(-100f, exit.yesbutton.transform.localPosition.x);
		Assert.Equal(100f, exit.nobutton.transform.localPosition.x);
	}
}
