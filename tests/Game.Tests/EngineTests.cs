// Start-up and scene changes, save data, offline timers, player id, local notifications,
// runtime permissions, visual components, rate and quit: the game's code on the engine stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cross.Android;
using JALNEDOR;
using UnityEngine;
using Xunit;

public class EngineTests
{
	/// <summary>
	/// Gives each test its own temporary folder and clears captured output before resetting the
	/// device onto it. The returned path lets a test reset onto the same folder again to act out a
	/// restart.
	/// </summary>
	static string Fresh()
	{
		string dir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
		EngineHost.Output = null;
		TestDevice.Reset(dir);
		return dir;
	}

	static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		T c = go.AddComponent<T>();
		// Fields come in name/value pairs, so an odd count throws on fields[i + 1]. Each pair is
		// written by name, which also reaches private serialized fields.
		for (int i = 0; i < fields.Length; i += 2) EngineHost.Set(c, (string)fields[i], fields[i + 1]);
		return c;
	}

	static GameObject Child(string name, GameObject parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	static SaveData NewSaveData(GameObject go = null)
	{
		// With no object given, a new one named SaveData is made. Passing an object lets other
		// components sit beside SaveData on the same MainManager.
		return (go ?? new GameObject("SaveData")).AddComponent<SaveData>();
	}

	[Fact]
	public void StartUp_StartManagerLoadsTitle_FadesOutSwitchesFadesIn_IgnoresSecondLoad_KeepsDontDestroyOnLoad()
	{
		Fresh();
		GameObject loading = null;
		UIPanel fade = null;
		SceneManager2 scenes = null;
		// The Start scene builds the MainManager, with its Loading child and fade panel, before
		// the StartManager, so a scene manager is in place when StartManager runs.
		EngineHost.RegisterScene("Start", () =>
		{
			var main = new GameObject("MainManager");
			loading = Child("Loading", main);
			fade = loading.AddComponent<UIPanel>();
			scenes = Add<SceneManager2>(main, "loading", loading, "fadeSprite", fade, "fadeTime", 0.5f);
			new GameObject("StartManager").AddComponent<StartManager>();
		});
		EngineHost.RegisterScene("Title", () => new GameObject("TitleRoot"));
		EngineHost.LoadScene("Start");

		// Two frames let the StartManager begin its load, which shows the Loading panel.
		EngineHost.Step(2);
		Assert.True(loading.activeSelf);
		// A load is already in flight, so this request for Lobby is dropped. One frame later the
		// scene is still Start and the fade has gone only part way, with alpha between 0.5 and
		// 0.99.
		scenes.Load("Lobby");
		EngineHost.Step();
		Assert.Equal("Start", Application.loadedLevelName);
		Assert.InRange(fade.alpha, 0.5f, 0.99f);

		// Two seconds of frames cover the 0.5 second fade-out and the switch. StartManager
		// belonged to the old scene and is gone, while MainManager and the same SceneManager2
		// instance survive the load.
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Title", 2));
		Assert.Null(GameObject.Find("StartManager"));
		Assert.NotNull(GameObject.Find("TitleRoot"));
		Assert.True(SceneManager2.instance == scenes && GameObject.Find("MainManager") != null);

		// After the switch the panel fades back in until alpha is under 0.01 and Loading is
		// hidden. Two more seconds prove no further load was queued.
		Assert.True(EngineHost.RunUntil(() => !loading.activeSelf, 2));
		Assert.True(fade.alpha < 0.01f);
		EngineHost.RunSeconds(2);
		Assert.Equal("Title", Application.loadedLevelName);

		// Back at the Start scene, its second manager object goes with its loading panel.
		var kept = scenes;
		kept.Load("Start");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Start", 2));
		// One frame lets the new MainManager copy remove itself, so the first instance stays and
		// exactly one MainManager transform exists.
		EngineHost.Step();
		Assert.Same(kept, SceneManager2.instance);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "MainManager");
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SaveData_FirstStartGivesDefaults_SaveThenNewStartLoadsSameValues()
	{
		string dir = Fresh();
		// No keys are stored yet, so every field takes its default: 3000 credit, 7000 bank and
		// sound effects on.
		SaveData first = NewSaveData();
		Assert.Equal(3000, first.data.credit);
		Assert.Equal(7000f, first.data.betBank);
		Assert.True(first.data.settingSE);

		first.data.credit = 1234;
		first.data.betBank = 8000.5f;
		first.data.collectTime = 42.5f;
		first.data.settingSE = false;
		first.data.saleCategory2SaleID = 7;
		first.Save();

		// Resetting onto the same folder keeps the stored values but drops the running objects, so
		// the second SaveData must read everything back from storage.
		TestDevice.Reset(dir);
		SaveData next = NewSaveData();
		Assert.Equal(1234, next.data.credit);
		Assert.Equal(8000.5f, next.data.betBank);
		Assert.Equal(42.5f, next.data.collectTime);
		Assert.False(next.data.settingSE);
		Assert.Equal(7, next.data.saleCategory2SaleID);
	}

	[Fact]
	public void SaveData_UnparsableStoredNumbers_FallBackToDefaults()
	{
		Fresh();
		// Credit holds text that is not a number and the connect time an empty string. Loading
		// must fall back to 3000 and 0 instead of failing.
		PlayerPrefs.SetString("CreditSaveKey", "lots");
		PlayerPrefs.SetString("ConnectTimeKey", "");
		SaveData save = NewSaveData();
		Assert.Equal(3000, save.data.credit);
		Assert.Equal(0f, save.data.collectTime);
	}

	[Fact]
	public void TimeManager_TakesOfflineSecondsOffTimers_StoresLogoutOnPauseAndQuit_ResetsBankByLevel()
	{
		Fresh();
		var main = new GameObject("MainManager");
		SaveData save = null;
		TimeManager timer = null;
		EngineHost.Build(() =>
		{
			save = NewSaveData(main);
			timer = main.AddComponent<TimeManager>();
			main.AddComponent<Leveling>();
		});
		save.data.collectTime = 100;
		save.data.bankResetTime = 5000;
		save.data.saleCategory1Time = 30;
		long logout = new DateTime(2024, 5, 1, 12, 0, 0).Ticks;
		SaveData.logOutTime = logout;

		// Login is 60 seconds after the stored logout, so InitTimer takes 60 from each timer:
		// collect 100 becomes 40 and bank reset 5000 becomes 4940. The sale timer of 30 stops at 0
		// rather than going negative, and the login becomes the new logout time.
		long login = logout + TimeSpan.FromSeconds(60).Ticks;
		timer.InitTimer(login);
		Assert.Equal(40f, save.data.collectTime);
		Assert.Equal(4940f, save.data.bankResetTime);
		Assert.Equal(0f, save.data.saleCategory1Time);
		Assert.Equal(login, SaveData.logOutTime);

		// Pausing stamps the logout time within ten seconds of the login, so the time manager
		// counts from the login it was given rather than from the wall clock.
		EngineHost.Pause(true);
		Assert.InRange(SaveData.logOutTime, login, login + TimeSpan.FromSeconds(10).Ticks);
		// Cleared first so the check below proves ApplicationQuit writes the logout time itself.
		SaveData.logOutTime = 0;
		timer.ApplicationQuit();
		Assert.InRange(SaveData.logOutTime, login, login + TimeSpan.FromSeconds(10).Ticks);
		EngineHost.Pause(false);

		// XP equal to LevelTable[44] reads as level 45, so entry n holds the XP that starts level
		// n + 1.
		save.data.currentXP = ConstantData.LevelTable[44];
		EngineHost.Step();
		Assert.Equal(45, Leveling.instance.GetLevel());
		// With 0.05 seconds left, three frames run the bank reset timer out. It stops at 0 and the
		// bank is refilled to 14000 at level 45, while the collect timer counts down a little from
		// 40.
		save.data.bankResetTime = 0.05f;
		save.data.betBank = 1;
		EngineHost.Step(3);
		Assert.Equal(0f, save.data.bankResetTime);
		Assert.Equal(14000f, save.data.betBank);
		Assert.InRange(save.data.collectTime, 39.8f, 39.95f);
	}

	[Fact]
	public void User_GenerateId_WrittenToExternalFileAndPlayerPrefs_ReadFromFileFirstThenPlayerPrefs()
	{
		string dir = Fresh();
		// With neither the file nor the stored key present, the id reads as an empty string.
		var user = new User();
		Assert.Equal("", user.GenerateId);

		user.GenerateId = "gen-123";
		// The id file sits under the device's sdcard folder, inside folders named by company name
		// and bundle identifier.
		string file = Path.Combine(dir, "sdcard", Application.companyName, Application.bundleIdentifier, "GenerateId.txt");
		Assert.Equal("gen-123", File.ReadAllText(file));
		Assert.Equal("gen-123", PlayerPrefs.GetString("JALNEDOR.User.UserManager.GenerateIdKey", ""));

		// The file wins over the stored key when both exist. Once the file is deleted, the getter
		// falls back to the PlayerPrefs copy.
		File.WriteAllText(file, "from-file");
		Assert.Equal("from-file", user.GenerateId);
		File.Delete(file);
		Assert.Equal("gen-123", user.GenerateId);
	}

	[Fact]
	public void Notifications_ScheduledOnPauseInSettingLanguage_CancelledOnStartAndResume_UseAndInitDelays()
	{
		Fresh();
		var main = new GameObject("MainManager");
		SaveData save = null;
		Notification notification = null;
		EngineHost.Build(() =>
		{
			save = NewSaveData(main);
			notification = main.AddComponent<Notification>();
			main.AddComponent<NotificationController>();
		});
		// This notification is left over from an earlier run, and starting the controller cancels
		// all scheduled notifications.
		EngineHost.Notifications.Add(new AndroidNotification { id = 3, when = long.MaxValue });
		EngineHost.Step();
		Assert.Empty(EngineHost.Notifications);

		save.data.collectTime = 600;
		save.data.bankResetTime = 90000;
		// Pausing schedules ids 0 to 5. Id 0 fires when the 600 second collect timer ends (600000
		// ms), id 1 after an hour and id 5 after three days, each with up to five seconds of
		// slack.
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		EngineHost.Pause(true);
		var byId = EngineHost.Notifications.ToDictionary(n => n.id);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, byId.Keys.OrderBy(i => i));
		Assert.InRange(byId[0].when - now, 600000, 605000);
		Assert.InRange(byId[1].when - now, 3600000, 3605000);
		Assert.InRange(byId[5].when - now, 259200000, 259205000);
		// Language 0 gives the Japanese text. Resuming clears the list, and with language 1 the
		// next pause gives id 0 its English text.
		Assert.Equal("フリーコインがもらえます！今すぐ獲得しよう!!", byId[0].text);

		EngineHost.Pause(false);
		Assert.Empty(EngineHost.Notifications);
		SaveData.SettingLanguage = 1;
		EngineHost.Pause(true);
		Assert.Equal("Collect your Free coin bonus Now!.", EngineHost.Notifications.Single(n => n.id == 0).text);

		// Delay "2" of type Hour schedules id 9 two hours (7200000 ms) ahead on the next pause.
		var own = new Notification.Parameter(9, "t", "Casino Slots", "x", 0) { delay = "2", delayType = Notification.Parameter.DelayType.Hour };
		EngineHost.Set(notification, "usParameter", new List<Notification.Parameter> { own });
		now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		EngineHost.Pause(true);
		Assert.InRange(EngineHost.Notifications.Single(n => n.id == 9).when - now, 7200000, 7205000);

		// Turning notifications off also removes id 9 from the scheduled list.
		Notification.Use = false;
		Assert.False(Notification.Use);
		Assert.DoesNotContain(EngineHost.Notifications, n => n.id == 9);
		// A delay that is not a number leaves when unchanged after Init.
		own.delay = "soon";
		long before = own.when;
		own.Init();
		Assert.Equal(before, own.when);
	}

	class PermissionListener : IRequestPermissionsEvent
	{
		/// <summary>
		/// Each callback keeps the list it was given and counts calls, so a test can check that
		/// exactly one answer came and which permissions it named.
		/// </summary>
		public List<Permission> success, failure;
		public int calls;
		public void Success(List<Permission> permissions) { success = permissions; calls++; }
		public void Failure(List<Permission> permissions) { failure = permissions; calls++; }
	}

	[Fact]
	public void RuntimePermissions_SendsEachPermissionOnce_AnswerReachesSuccessOrFailure()
	{
		Fresh();
		var granted = new PermissionListener();
		// The answer arrives on the next frame, not during the request.
		RuntimePermissions.RequestPermissions(granted, false, "", "", "", Permission.WriteExternalStorage);
		Assert.Equal(0, granted.calls);
		EngineHost.Step();
		Assert.Equal(new[] { Permission.WriteExternalStorage }, granted.success);

		// Only read access is denied. Write is named twice, yet the log lists each permission once
		// with Android's grant codes, 0 for granted and -1 for denied, and the single callback
		// names only the denied read permission.
		EngineHost.DeniedPermissions.Add("android.permission.READ_EXTERNAL_STORAGE");
		var denied = new PermissionListener();
		RuntimePermissions.RequestPermissions(denied, true, "Storage", "Needed", "OK",
			Permission.WriteExternalStorage, Permission.ReadExternalStorage, Permission.WriteExternalStorage);
		EngineHost.Step();
		Assert.Equal(1, denied.calls);
		Assert.Equal(new[] { Permission.ReadExternalStorage }, denied.failure);
		Assert.Contains(EngineHost.Log, line => line.EndsWith(
			": android.permission.WRITE_EXTERNAL_STORAGE,0;android.permission.READ_EXTERNAL_STORAGE,-1"));

		// Write is already granted, so this listener gets one call that is not Success, and the
		// first listener is not called again.
		var already = new PermissionListener();
		RuntimePermissions.RequestPermissions(already, false, "", "", "", Permission.WriteExternalStorage);
		EngineHost.Step();
		Assert.Equal(1, already.calls);
		Assert.Null(already.success);
		Assert.Equal(1, granted.calls);
	}

	[Fact]
	public void Visuals_TouchParticleFollowsTouchInLobby_BreathMoveSwingsAndRestores_TargetUpright_SpriteRestored()
	{
		Fresh();
		EngineHost.LoadScene("Lobby");
		var cam = new GameObject("Camera").AddComponent<Camera>();
		// An orthographic size of half the screen height makes one world unit per pixel, so the
		// moved position equals the touch's pixel offset from the screen centre.
		cam.orthographicSize = Screen.height / 2f;
		var effect = new GameObject("TouchEffect");
		var shown = Child("ActiveFalse", effect);
		var move = Child("Move", shown);
		var particle = Child("Particle", move).AddComponent<ParticleSystem>();
		var trail = Child("Trail", shown).AddComponent<ParticleSystem>();
		var touch = Add<TouchParticle>(effect, "touchCamera", cam, "activeFalse", shown, "move", move,
			"sprite", Child("Sprite", move).AddComponent<UISprite>(), "tweenScale", move.AddComponent<TweenScale>(),
			"particle", particle, "particleBase", trail);

		// Scale swings by 0.1 at speed 2 on x and y, and rotation by 10 degrees at speed 1 on z.
		var breath = Add<BreathMove>(new GameObject("Breath"), "sclMoveRadius", new Vector3(0.1f, 0.1f, 0),
			"sclMoveSpeed", new Vector3(2, 2, 0), "rotMoveRadius", new Vector3(0, 0, 10), "rotMoveSpeed", new Vector3(0, 0, 1));
		var board = new GameObject("Board");
		// The board is turned 90 degrees about z, and the target must keep its item upright at
		// zero world angles.
		board.transform.localEulerAngles = new Vector3(0, 0, 90);
		var target = Add<RouletteTarget>(Child("Target", board), "itemObject", Child("Item", board));
		var animated = new GameObject("Animated");
		var renderer = animated.AddComponent<SpriteRenderer>();
		Sprite first = new Sprite(), second = new Sprite();
		renderer.sprite = first;
		// The sprite is swapped later and the object disabled, and the first sprite must come
		// back.
		animated.AddComponent<ResetAnimationSprite>();
		EngineHost.Step();

		EngineHost.QueueTouch(new Vector3(460, 540, 0), TouchPhase.Began);
		EngineHost.Step();
		// Began shows the effect and plays both particle systems, and the trail is renamed
		// Particle_0. Ended stops the trail.
		Assert.Equal(new Vector3(100, -100, 0), move.transform.position);
		Assert.True(shown.activeSelf && particle.isPlaying && trail.isPlaying);
		Assert.Equal("Particle_0", trail.name);
		EngineHost.QueueTouch(new Vector3(460, 540, 0), TouchPhase.Ended);
		EngineHost.Step();
		Assert.False(trail.isPlaying);

		breath.StartMove();
		// Half a second of motion moves scale off one and rotation to between 1 and 10 degrees.
		// EndMove puts both back at once.
		EngineHost.RunSeconds(0.5f);
		Assert.NotEqual(Vector3.one, breath.transform.localScale);
		Assert.InRange(breath.transform.localEulerAngles.z, 1f, 10f);
		breath.EndMove();
		Assert.Equal(Vector3.one, breath.transform.localScale);
		Assert.Equal(Vector3.zero, breath.transform.localEulerAngles);

		Assert.Equal(Vector3.zero, target.itemObject.transform.eulerAngles);
		renderer.sprite = second;
		animated.SetActive(false);
		Assert.Same(first, renderer.sprite);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void MainManager_RateMarksFlagAndOpensStore_ApplicationQuitStoresLogoutAndQuits()
	{
		Fresh();
		new User().GenerateId = "gen-1";
		SaveData.RegisterId = "pub-1";
		var main = new GameObject("MainManager");
		MainManager manager = null;
		TimeManager timer = null;
		EngineHost.Build(() =>
		{
			NewSaveData(main);
			timer = main.AddComponent<TimeManager>();
			manager = main.AddComponent<MainManager>();
		});
		Assert.Same(manager, MainManager.instance);
		// A second copy of the object goes without setting the game up again.
		var user = MainManager.User;
		EngineHost.Build(() => new GameObject("MainManager").AddComponent<MainManager>());
		Assert.Same(manager, MainManager.instance);
		Assert.Same(user, MainManager.User);

		// Rate sets the rate flag and opens the store page exactly once.
		manager.Rate();
		Assert.True(SaveData.RateFlag);
		Assert.Equal(new[] { "market://details?id=com.obveza.casinoslotsfree" }, EngineHost.OpenedUrls);

		// InitTimer sets the time base that ApplicationQuit stamps as logout, within ten seconds
		// of it, before quitting is requested.
		long login = new DateTime(2024, 5, 1).Ticks;
		timer.InitTimer(login);
		manager.ApplicationQuit();
		Assert.InRange(SaveData.logOutTime, login, login + TimeSpan.FromSeconds(10).Ticks);
		Assert.True(EngineHost.QuitRequested);
	}
}
