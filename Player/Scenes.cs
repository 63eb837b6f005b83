// The game's scenes, built in code as the Unity scenes would hold them: each scene's GameObjects,
// their components and serialized references (private [SerializeField] fields through
// EngineHost.Set), windows with their finish methods, labels and sprites as NGUI widgets with plain
// names. Art is a blank placeholder (sprite names only); sounds and animations are the engine's.
// Scene names and slot ids: "Start", "Title", "Lobby", "Slot0".."Slot3" (Slot + MainManager.slot_id).
using System;
using System.Collections.Generic;
using Cross;
using UnityEngine;

/// <summary>
/// Builds every scene as a tree of GameObjects in code, with each builder returning an active root.
/// BuildStart and BuildMainManager make the objects that persist across scenes, and the Lobby and
/// slot builders make one scene each. The private helpers add a widget or component and return it,
/// so a builder can nest calls and keep the references it will later hand to Wire or to a
/// component's public fields.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The bonus game of each slot scene; the index is the slot id. Null: the bonus is bonus spins.
    /// </summary>
    public static readonly Type[] BonusGames = { typeof(BonusCardGame), typeof(BonusPyramid), typeof(BonusSelect16Item), null };

    /// <summary>
    /// Registers one factory per scene name. Nothing is built here; each lambda runs BuildX only
    /// when the host asks for that scene. The number of slot scenes comes from BonusGames.Length,
    /// so its four entries give "Slot0" to "Slot3".
    /// </summary>
    public static void RegisterAll()
    {
        EngineHost.RegisterScene("Start", () => BuildStart());
        EngineHost.RegisterScene("Title", () => BuildTitle());
        EngineHost.RegisterScene("Lobby", () => BuildLobby());
        for (int id = 0; id < BonusGames.Length; id++)
        {
            // The copy is needed because every lambda would otherwise capture the single loop
            // variable `id` and see its final value. Without it, all four slot factories would
            // call BuildSlot(4) and index past the end of BonusGames.
            int slotId = id;
            EngineHost.RegisterScene("Slot" + slotId, () => BuildSlot(slotId));
        }
    }

    #region Building blocks

    // A scene root, built inactive so that every reference is set before the first Awake (also
    // when a test builds it outside EngineHost.Build).
    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Adds a named child under parent. With active false, only this object's own active flag is
    /// cleared, so it stays hidden even after the scene root is switched on. Children built under a
    /// hidden object are active themselves and appear when that object is shown.
    /// </summary>
    static GameObject Go(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        // Objects built with the default true keep their active flag. They still get no Awake
        // until the inactive root is activated at the end of each builder.
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>
    /// A plain NGUI label with literal text. The default "" gives an empty label for code to fill
    /// later.
    /// </summary>
    static UILabel Label(GameObject parent, string name, string text = "")
    {
        var label = Go(parent, name).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    // A label whose text comes from the Localization table (UILocalizeCustom with its key).
    static UILabel Text(GameObject parent, string name, string key)
    {
        var label = Label(parent, name);
        label.gameObject.AddComponent<UILocalizeCustom>().key = key;
        return label;
    }

    /// <summary>
    /// An NGUI sprite that only names its sprite. The default "" leaves the name empty until code
    /// sets it, as the lobby icons do.
    /// </summary>
    static UISprite Sprite(GameObject parent, string name, string spriteName = "")
    {
        var sprite = Go(parent, name).AddComponent<UISprite>();
        sprite.spriteName = spriteName;
        return sprite;
    }

    // A button: a sprite with a collider and a label.
    static GameObject Button(GameObject parent, string name, string key = null)
    {
        // Every button uses the "bt_1" sprite. The BoxCollider gives NGUI something to hit for
        // taps, and UIButton sits beside it. Callers read the sprite back with
        // GetComponent<UISprite>() and the collider with GetComponent<BoxCollider>().
        var sprite = Sprite(parent, name, "bt_1");
        sprite.gameObject.AddComponent<BoxCollider>();
        sprite.gameObject.AddComponent<UIButton>();
        // A child "Label" is only added when a key is given. Callers that need their own label
        // (roulette, setting rows, auto-spin buttons) pass no key and add "Label" themselves, so
        // the button never ends up with two.
        if (key != null) Text(sprite.gameObject, "Label", key);
        return sprite.gameObject;
    }

    static AudioSource Audio(GameObject parent, string name)
    {
        return Go(parent, name).AddComponent<AudioSource>();
    }

    /// <summary>
    /// The animator's object always starts hidden, whatever the state, so an effect shows only when
    /// its code activates it. A null state leaves the animator's state unset.
    /// </summary>
    static Animator Animation(GameObject parent, string name, string state = null)
    {
        var animator = Go(parent, name, false).AddComponent<Animator>();
        if (state != null) EngineHost.SetAnimatorState(animator, state);
        return animator;
    }

    // A popup: the MessageWindow on an always active holder and its content in "Window", hidden
    // until opened.
    static MessageWindow Window(GameObject parent, string name, out GameObject body, string textKey = null)
    {
        // The holder stays active so its MessageWindow can run and open the window. Only the
        // "Window" body starts hidden, and every caller puts the window's content inside it
        // through the out parameter.
        var holder = Go(parent, name);
        var window = holder.AddComponent<MessageWindow>();
        body = Go(holder, "Window", false);
        window.window = body;
        window.openTweenType = MessageWindow.TweenType.Scale;
        window.closeTweenType = MessageWindow.TweenType.Scale;
        // Assigning an empty list means the tween code gets an empty list instead of null.
        window.tweenInvisibleObjects = new List<GameObject>();
        // With a key the text comes from the Localization table. Without one the "Text" label is
        // blank so code can set it, as the update and incentive dialogs do by reusing textMesh.
        window.textMesh = textKey != null ? Text(body, "Text", textKey) : Label(body, "Text");
        return window;
    }

    /// <summary>
    /// Overload for windows whose body needs nothing more than the text, such as the shared
    /// "Connect Error Window". The body is built and then dropped.
    /// </summary>
    static MessageWindow Window(GameObject parent, string name, string textKey = null)
    {
        GameObject body;
        return Window(parent, name, out body, textKey);
    }

    static void OnOpened(MessageWindow window, Component target, string method)
    {
        // Only the component's GameObject and the method name are stored. The call is resolved by
        // name on that object, so any component on it with that method may answer, not just
        // `target`.
        window.openFinishMethodList.Add(new CallMethod(target.gameObject, method));
    }

    static void OnClosed(MessageWindow window, Component target, string method)
    {
        window.closeFinishMethodList.Add(new CallMethod(target.gameObject, method));
    }

    // A button's On Click (NGUI's UIButton.onClick) wired to another object, as the scene holds it.
    static void OnClick(GameObject button, Action action)
    {
        // The Action is stored on a ClickAction added to the button's own object. The tap reaches
        // that component through NGUI's OnClick message.
        button.AddComponent<ClickAction>().action = action;
    }

    // Sets serialized fields by name, as the scene file would: name, value, name, value...
    static void Wire(object target, params object[] fields)
    {
        // Reads fields in pairs: each even entry must be a string field name and the next entry
        // its value. An odd count throws IndexOutOfRangeException on the last name, and a
        // non-string name throws InvalidCastException. Values are passed as object, so ints and
        // lists are boxed, as in "category", 1.
        for (int i = 0; i < fields.Length; i += 2) EngineHost.Set(target, (string)fields[i], fields[i + 1]);
    }

    #endregion

    #region Start

    /// <summary>
    /// Start: StartManager, which loads the Title, and the kept MainManager object.
    /// </summary>
    public static GameObject BuildStart()
    {
        // The Start scene root and MainManager are separate top-level objects. BuildMainManager is
        // not parented under "Start Parent", so the two are activated independently.
        var root = Root("Start Parent");
        root.AddComponent<StartManager>();
        BuildMainManager();
        // Activated only after MainManager exists and is active, so StartManager's first Awake
        // finds it.
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// The object that lives through every scene (SceneManager2 keeps it): managers, sounds, the
    /// fade, and the windows any scene may open.
    /// </summary>
    public static GameObject BuildMainManager()
    {
        // Root builds MainManager inactive. The many references below, including the Wire calls,
        // are all set before any of its components wake, which happens on the SetActive at the
        // end.
        var mm = Root("MainManager");
        mm.AddComponent<SaveData>();

        var scene = mm.AddComponent<SceneManager2>();
        var fade = Go(mm, "Fade");
        // The fade is the UIPanel on "Fade", and the black sprite beneath it is what the panel
        // shows. The loading object reuses the Label33 text that the purchase filter also shows.
        scene.fadeSprite = fade.AddComponent<UIPanel>();
        Sprite(fade, "Fade Sprite", "black");
        scene.loading = Go(mm, "Loading");
        Text(scene.loading, "Label", LocalizeEnum.Label33);
        scene.fadeTime = 0.5f;

        mm.AddComponent<TimeManager>();
        var main = mm.AddComponent<MainManager>();
        main.mainBGM = Audio(mm, "BGM");
        var se = Go(mm, "SE");
        // Adds one AudioSource per SoundType name, all under "SE". Enum.GetNames returns the names
        // ordered by their values, so soundList follows the enum's value order and each source is
        // named after its member.
        foreach (string sound in Enum.GetNames(typeof(MainManager.SoundType))) main.soundList.Add(Audio(se, sound));

        // The purchase filter starts hidden, to be shown by MainManager through the private field
        // set in the Wire below.
        var fillter = Go(mm, "Purchase Fillter", false);
        Text(fillter, "Label", LocalizeEnum.Label33);

        GameObject body;
        var buySuccess = Window(mm, "Buy Success Window", out body);
        Sprite(body, "Icon", "coin_icon");
        Button(body, "Close Button", LocalizeEnum.Label10);

        var recover = Window(mm, "Coin Recover Window", out body);
        // CoinRecoverWindow shares the holder with its MessageWindow and gets that window back
        // through `window`. The offer ("Offer") and the success state ("Success", hidden) are
        // siblings in the body.
        var coinRecover = recover.gameObject.AddComponent<CoinRecoverWindow>();
        coinRecover.window = recover;
        coinRecover.sprite = Sprite(body, "Slot Icon", "lobby_icon_1");
        coinRecover.getSubObject = Go(body, "Offer");
        coinRecover.getCoinLabel = Label(coinRecover.getSubObject, "Get Coin");
        coinRecover.priceLabel = Label(coinRecover.getSubObject, "Price");
        var recoverBuy = Button(coinRecover.getSubObject, "Recover Buy Button");
        // The billing controller sits on the recover buy button, so that button's tap and the
        // purchase flow share one object.
        coinRecover.billingController = recoverBuy.AddComponent<Cross.Android.BillingControllerCustom>();
        coinRecover.getSucssesObject = Go(body, "Success", false);
        Text(coinRecover.getSucssesObject, "Label", LocalizeEnum.Label27);
        Button(body, "Close Button", LocalizeEnum.Label10);

        var noConnection = Window(mm, "No Connection Window", out body, LocalizeEnum.Label18);
        // main.ConnectionClose is bound to this MainManager instance when the Action is made, so
        // the OK tap always reaches the object built here.
        OnClick(Button(body, "OK Button", LocalizeEnum.Label10), main.ConnectionClose);
        var exit = Window(mm, "Exit Window", out body, LocalizeEnum.Label7);
        var exitLink = Button(body, "Exit Link Button");
        // The link button starts hidden. ExitWindow is placed on it, with the yes and no buttons
        // as siblings in the exit window's body.
        exitLink.SetActive(false);
        var exitWindow = exitLink.AddComponent<ExitWindow>();
        exitWindow.button = exitLink;
        exitWindow.buttonLabel = Label(exitLink, "Link Label");
        exitWindow.yesbutton = Button(body, "Yes Button", LocalizeEnum.Label8);
        exitWindow.nobutton = Button(body, "No Button", LocalizeEnum.Label9);

        // These are private serialized fields of MainManager. Each name must match the field
        // exactly, because EngineHost.Set finds it by name.
        Wire(main, "purchaseFillter", fillter, "buySuccsesWindow", buySuccess, "coinRecoberyWindow", coinRecover,
            "noConnectionWindow", noConnection, "applicationExitWindow", exit);

        var leveling = mm.AddComponent<Leveling>();
        var levelUp = Window(mm, "Level Up Window", out body, LocalizeEnum.Label15);
        var levelNum = Label(body, "Level Num");
        var levelCoin = Label(body, "Get Coin");
        var levelVideo = Button(body, "Reward Video Button", LocalizeEnum.Label22);
        Button(body, "Close Button", LocalizeEnum.Label10);
        // The level-up window's close calls CloseLevelUpWindow on the whole MainManager object
        // (leveling's GameObject is mm), after its close tween finishes.
        OnClosed(levelUp, leveling, "CloseLevelUpWindow");
        var newMachine = Window(mm, "New Machine Window", out body);
        var newMachineIcon = Sprite(body, "New Machine Icon");
        Button(body, "Go Button");
        Wire(leveling, "levelUpWindow", levelUp, "levelNumLabel", levelNum, "getCoinNumLabel", levelCoin,
            "newMachineWindow", newMachine, "newMachineIcon", newMachineIcon, "rewardVideoButton", levelVideo);

        mm.AddComponent<NotificationController>();
        mm.AddComponent<Cross.Android.Notification>();
        // The ad unit ids are plain strings set into private fields of the interstitial and video
        // components.
        Wire(mm.AddComponent<GoogleMobileShowInterstitial>(), "interStitialId", "interstitial");
        var video = mm.AddComponent<AdmobVideoMediationManager>();
        Wire(video, "rewardVideoId", "reward-video");
        // Kept as a public field so that other scenes can reach the video through
        // MainManager.instance, as the roulette video button does.
        main.admobvideomediation = video;

        var general = mm.AddComponent<GeneralController>();
        general.exitWindow = exitWindow;
        general.window = Window(mm, "Update Window", out body);
        general.titleLabel = Label(body, "Title");
        // The update dialog's text label is the same UILabel as its window's textMesh, not a
        // second label.
        general.textLabel = general.window.textMesh;
        general.yesButton = Button(body, "Update Button", LocalizeEnum.Label20);
        general.lateButton = Button(body, "Late Button", LocalizeEnum.Label10);

        // Activation wakes every component on MainManager at once, with all references already in
        // place.
        mm.SetActive(true);
        return mm;
    }

    #endregion

    #region Title

    public static GameObject BuildTitle()
    {
        var root = Root("Title Parent");
        // Title lives on a child "Title", while the logo, login button and load panel sit beside
        // it under the root. Only loadPanel is wired to it.
        var title = Go(root, "Title").AddComponent<Title>();
        var logo = Sprite(root, "Logo");
        // The logo's image, not text, comes from the localization key Image1, so the sprite name
        // starts empty.
        logo.gameObject.AddComponent<UILocalizeCustom>().key = LocalizeEnum.Image1;
        Button(root, "Login Button", LocalizeEnum.Label32);
        // The load panel starts hidden until Title shows it.
        var loadPanel = Go(root, "Load Panel", false);
        Text(loadPanel, "Label", LocalizeEnum.Label33);
        Wire(title, "loadPanel", loadPanel);
        root.SetActive(true);
        return root;
    }

    #endregion

    #region Lobby

    public static GameObject BuildLobby()
    {
        var root = Root("Lobby Parent");
        var header = Go(root, "Header");
        // Header receives only the coin label. The shop, bank and setting buttons carry no click
        // wiring here.
        Wire(header.AddComponent<Header>(), "coinLabel", Label(header, "Coin Label"));
        Sprite(header, "Coin Icon", "coin_icon");
        Button(header, "Shop Button", LocalizeEnum.Shop1);
        Button(header, "Bank Button", LocalizeEnum.Label21);
        Button(header, "Setting Button", LocalizeEnum.Label1);

        var lobby = Go(root, "Lobby");
        lobby.AddComponent<LobbyManager>();
        // One lobby button per slot scene, named "Slot{id} Button". BuildMachineLocks later looks
        // these up by exactly that name, so the names must stay in step.
        for (int id = 0; id < BonusGames.Length; id++)
        {
            var icon = Button(lobby, "Slot" + id + " Button");
            // The icon sprite is chosen by ConstantData.ReleaseNo at the slot id, so if
            // ReleaseNo[1] held 3, slot 1 would show "lobby_icon_3".
            icon.GetComponent<UISprite>().spriteName = "lobby_icon_" + ConstantData.ReleaseNo[id];
        }

        // One connect error window under the lobby root is shared by the shop, the bank and both
        // sales.
        var connectError = Window(root, "Connect Error Window", LocalizeEnum.Label18);
        BuildVideoReward(root);
        BuildShop(root, connectError);
        BuildChargeBank(root, connectError);
        BuildRoulette(root);
        BuildSetting(root);
        BuildTouchEffect(root);
        BuildIncentive(root);
        // Must come after the slot buttons above exist, because it finds them by name under
        // `lobby`.
        BuildMachineLocks(lobby);
        BuildLoginBonus(root);
        // Two independent sales, each with its own SaleManager, button and window, differing only
        // in category (1 or 2).
        BuildSale(root, 1, connectError);
        BuildSale(root, 2, connectError);
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// The machine list: the lobby's "Slot{id} Button" icons side by side, one per
    /// ConstantData.ReleaseStep entry, each with its lock, and the frame of the centred machine.
    /// </summary>
    static void BuildMachineLocks(GameObject lobby)
    {
        var buttons = new List<GameObject>();
        var locks = new List<GameObject>();
        for (int id = 0; id < ConstantData.ReleaseStep.Length; id++)
        {
            // Find returns the child named "Slot{id} Button" directly under lobby, which the
            // BuildLobby loop created.
            var icon = lobby.transform.Find("Slot" + id + " Button").gameObject;
            // Icons sit 300 units apart along x, so id 0 is at 0 and id 2 at 600.
            icon.transform.localPosition = new Vector3(300 * id, 0, 0);
            buttons.Add(icon);
            // Each lock is a child sprite of its icon, so it moves with the icon.
            locks.Add(Sprite(icon, "Lock", "lobby_lock").gameObject);
        }
        // slotButtonList and lockList are parallel: index i in each belongs to the same machine.
        Wire(lobby.GetComponent<LobbyManager>(), "slotButtonList", buttons, "lockList", locks,
            "centerFrame", Sprite(lobby, "Center Frame", "lobby_center_frame").gameObject);
    }

    /// <summary>
    /// The login bonus window: a day entry per day of ConstantData.LoginBonusTable.
    /// </summary>
    static void BuildLoginBonus(GameObject parent)
    {
        var go = Go(parent, "Login Bonus");
        var bonus = go.AddComponent<LoginBonus>();
        GameObject body;
        // The window hangs under the "Login Bonus" object, which also holds LoginBonus. The window
        // is wired to it as its private `window` field.
        var window = Window(go, "Login Bonus Window", out body, LocalizeEnum.Label16);
        var icons = new List<LoginBonusIcon>();
        for (int i = 0; i < ConstantData.LoginBonusTable.Length; i++)
        {
            // Days are named from 1, so entry i = 0 is "Day 1". The count follows the length of
            // ConstantData.LoginBonusTable.
            var icon = Go(body, "Day " + (i + 1)).AddComponent<LoginBonusIcon>();
            icon.dayLabel = Label(icon.gameObject, "Day");
            icon.coinicon = Sprite(icon.gameObject, "Coin Icon", "coin_icon");
            icon.coinNumLabel = Label(icon.gameObject, "Coin");
            icon.coinEffect = Sprite(icon.gameObject, "Coin Effect", "login_bonus_effect");
            icon.check = Sprite(icon.gameObject, "Check", "login_bonus_check");
            icon.getFrame = Sprite(icon.gameObject, "Get Frame", "login_bonus_frame");
            // Each day gets its own hidden animator child. Effect, check and frame sprites are all
            // visible when built.
            icon.animation = Animation(icon.gameObject, "Animation");
            icons.Add(icon);
        }
        Button(body, "Close Button", LocalizeEnum.Label10);
        // iconList order matches the table order, with index i for day i + 1.
        Wire(bonus, "window", window, "iconList", icons);
    }

    /// <summary>
    /// A sale of category 1 or 2: its lobby button with the time left (OpenOrConnect) and its window
    /// with the sale's banner and buy button.
    /// </summary>
    static void BuildSale(GameObject parent, int category, MessageWindow connectError)
    {
        // Every sale object is named by category, so "Sale1" and "Sale2" stay distinct siblings
        // under the lobby root.
        var sale = Go(parent, "Sale" + category).AddComponent<SaleManager>();
        var button = Button(sale.gameObject, "Sale" + category + " Button");
        GameObject body;
        var window = Window(sale.gameObject, "Sale" + category + " Window", out body, LocalizeEnum.Shop2);
        var banner = Sprite(body, "Banner");
        var buy = Button(body, "Sale" + category + " Buy Button", LocalizeEnum.Shop6);
        Button(body, "Close Button", LocalizeEnum.Label10);
        // The timer label sits on the sale's lobby button. The billing controller sits on the buy
        // button inside the window.
        Wire(sale, "category", category, "button", button, "timer", Label(button, "Timer"), "window", window,
            "banner", banner, "billingController", buy.AddComponent<Cross.Android.BillingControllerCustom>());
        sale.errorwindow = connectError;
    }

    /// <summary>
    /// The shop: six coin packs, largest first (casino_slot_coin_6 .. _1), and a video button.
    /// Used by the Lobby and by each slot (its shop window opens when the coins run out).
    /// </summary>
    static ShopManager BuildShop(GameObject parent, MessageWindow connectError)
    {
        // The three arrays are parallel and run largest pack first. Index 0 is ¥8,800 for
        // 1,100,000 coins at +114%, and index 5 is ¥120 for 7,000 coins with no bonus text.
        string[] prices = { "¥8,800", "¥4,700", "¥2,000", "¥960", "¥480", "¥120" };
        string[] coins = { "1,100,000", "400,000", "155,000", "64,000", "29,500", "7,000" };
        string[] bonus = { "+114%", "+46%", "+33%", "+14%", "+5%", "" };
        var shop = Go(parent, "Shop").AddComponent<ShopManager>();
        GameObject body;
        shop.window = Window(shop.gameObject, "Shop Window", out body, LocalizeEnum.Shop2);
        shop.errorwindow = connectError;
        shop.itemList = new List<ShopItem>();
        // The fixed 6 matches the three arrays' lengths and the six casino_slot_coin products.
        for (int i = 0; i < 6; i++)
        {
            var button = Button(body, "Shop Item " + (i + 1));
            var item = button.AddComponent<ShopItem>();
            item.coinLabel = Label(button, "Coin", coins[i]);
            item.percentLabel = Label(button, "Percent", bonus[i]);
            item.priceLabel = Label(button, "Price", prices[i]);
            // The product is found by name, counting down as i rises: i = 0 gives
            // casino_slot_coin_6 and i = 5 gives casino_slot_coin_1. Enum.Parse throws
            // ArgumentException if a name is not a member of BillingProductId.
            button.AddComponent<Cross.Android.BillingControllerCustom>().BillingProductId =
                (Cross.Android.BillingProductId)Enum.Parse(typeof(Cross.Android.BillingProductId), "casino_slot_coin_" + (6 - i));
            shop.itemList.Add(item);
        }
        shop.rewardButton = Button(body, "Shop Video Button", LocalizeEnum.Label22);
        shop.rewardButtonSprite = shop.rewardButton.GetComponent<UISprite>();
        shop.rewardButtonColider = shop.rewardButton.GetComponent<BoxCollider>();
        Button(body, "Close Button", LocalizeEnum.Label10);
        // The video reward in the shop is a UnityAdsButton on the shop's video button. Its
        // `window` is the shop window itself.
        var reward = shop.rewardButton.AddComponent<UnityAdsButton>();
        var getItem = Go(shop.rewardButton, "Get Item");
        var getWindow = Window(shop.gameObject, "Shop Video Get Window", out body, LocalizeEnum.Label27);
        // Opening the get window calls PlaySound, and closing it calls CloseFinish, both on the
        // video button's object where UnityAdsButton sits.
        OnOpened(getWindow, reward, "PlaySound");
        OnClosed(getWindow, reward, "CloseFinish");
        Button(body, "Close Button", LocalizeEnum.Label10);
        Wire(reward, "getItemObject", getItem, "getcoinLabel", Label(getItem, "Coin"), "window", shop.window, "getWindow", getWindow);
        // BuildSlot uses the returned manager to wire its shop window into SlotGameCallbacks. The
        // lobby ignores it.
        return shop;
    }

    static void BuildChargeBank(GameObject parent, MessageWindow connectError)
    {
        // The bank's coin and timer labels sit in the window body. Its price label and billing
        // controller sit on the buy button.
        var bank = Go(parent, "Charge Bank").AddComponent<ChargeBankManager>();
        GameObject body;
        var window = Window(bank.gameObject, "Charge Window", out body, LocalizeEnum.Label21);
        var buy = Button(body, "Bank Buy Button");
        Wire(bank, "window", window, "coinLabel", Label(body, "Coin"), "priceLabel", Label(buy, "Price"),
            "billingController", buy.AddComponent<Cross.Android.BillingControllerCustom>(), "timer", Label(body, "Timer"));
        bank.errorwindow = connectError;
        // The close button is added after the wiring, since nothing refers to it.
        Button(body, "Close Button", LocalizeEnum.Label10);
    }

    /// <summary>
    /// The roulette: its lobby button, the wheel (a target template the manager clones per prize),
    /// and its windows; closing the prize window ends the wheel (EndAnime).
    /// </summary>
    static void BuildRoulette(GameObject parent)
    {
        var go = Go(parent, "Roulette");
        var roulette = go.AddComponent<RouletteManager>();
        var button = Button(go, "Roulette Button");
        roulette.rouletteButtonObject = button;
        roulette.rouletteButtonSprite = button.GetComponent<UISprite>();
        roulette.rouletteButtonLabel = Label(button, "Label");
        // The first-time timer starts hidden. Its window is the "Roulette Timer Window" below.
        roulette.FirstRouletTimeobj = Go(go, "First Timer", false);

        var panel = Go(go, "Roulette Panel", false);
        // The whole wheel panel starts hidden and is given to the manager as activeFalseObject,
        // the object it shows and hides.
        roulette.activeFalseObject = panel;
        roulette.board = Go(panel, "Board");
        // The single Target is a hidden template: the manager's targetBase, with frame, item
        // sprite and count.
        var target = Go(roulette.board, "Target", false).AddComponent<RouletteTarget>();
        target.frameSprite = Sprite(target.gameObject, "Frame", "roulette_frame");
        target.itemObject = Go(target.gameObject, "Item");
        target.itemSprite = Sprite(target.itemObject, "Item Sprite", "coin_icon");
        target.itemNum = Label(target.itemObject, "Item Num");
        roulette.targetBase = target;
        roulette.finger = Sprite(panel, "Finger", "roulette_finger");
        roulette.baloon = Go(panel, "Baloon");
        roulette.baloonLabel = Label(roulette.baloon, "Label");
        var start = Button(panel, "Roulette Start Button", LocalizeEnum.Label30);
        roulette.startButtonCollider = start.GetComponent<BoxCollider>();
        // SendMessage calls CatStart on every component of the roulette object that has it.
        OnClick(start, () => roulette.SendMessage("CatStart"));
        roulette.lastObj = Go(panel, "Last", false);
        roulette.fillterPanelObject = Go(go, "Roulette Fillter", false);

        GameObject body;
        roulette.getItemWindow = Window(go, "Roulette Get Window", out body, LocalizeEnum.Label27);
        roulette.getItemSprite = Sprite(body, "Item Sprite", "coin_icon");
        roulette.getItemNumLabel = Label(body, "Item Num");
        // Closing the prize window calls EndAnime on the roulette object after the close tween.
        OnClosed(roulette.getItemWindow, roulette, "EndAnime");
        roulette.getItemWindowfirst = Window(go, "Roulette Get First Window", out body, LocalizeEnum.Label27);
        roulette.getItemSpritefirst = Sprite(body, "Item Sprite", "coin_icon");
        roulette.getItemNumLabelfirst = Label(body, "Item Num");
        roulette.loginWindow = Window(go, "Roulette Video Window", out body, LocalizeEnum.Label25);
        OnClick(Button(body, "Video Button", LocalizeEnum.Label22), () =>
        {
            // The result callback is set before Show, so when the video ends UnityAdsResult is
            // sent to the roulette object. The lambda reads MainManager.instance at tap time, not
            // at build time.
            MainManager.instance.admobvideomediation.SetAction(() => roulette.SendMessage("UnityAdsResult"));
            MainManager.instance.admobvideomediation.Show();
        });
        // The timer window needs no extra content, so the overload without a body is used.
        roulette.FirstRouletTimerWindow = Window(go, "Roulette Timer Window", LocalizeEnum.Label25);
    }

    static void BuildSetting(GameObject parent)
    {
        GameObject body;
        var window = Window(parent, "Setting Window", out body, LocalizeEnum.Label1);
        // Setting shares the holder with the window's MessageWindow. Its rows are built in the
        // body below.
        var setting = window.gameObject.AddComponent<Setting>();
        // The four rows, in this order, are BGM, sound effects, notifications and language, as the
        // Wire below reads buttons[0] to buttons[3].
        string[] keys = { LocalizeEnum.Label2, LocalizeEnum.Label3, LocalizeEnum.Label4, LocalizeEnum.Label5 };
        var buttons = new List<GameObject>();
        foreach (string key in keys)
        {
            // Each row is named after its localization key and shows that key's text beside its
            // button.
            var row = Go(body, "Setting " + key);
            Text(row, "Name", key);
            buttons.Add(Button(row, "Button"));
        }
        Text(body, "User ID", LocalizeEnum.Label6);
        // The first three buttons get their own label, and the language button only its sprite.
        // The register id label sits in the body, below the localized "User ID" caption.
        Wire(setting, "bgmButtonSprite", buttons[0].GetComponent<UISprite>(), "bgmButtonLabel", Label(buttons[0], "Label"),
            "seButtonSprite", buttons[1].GetComponent<UISprite>(), "seButtonLabel", Label(buttons[1], "Label"),
            "notifictionButtonSprite", buttons[2].GetComponent<UISprite>(), "notifictionButtonLabel", Label(buttons[2], "Label"),
            "languageButtonSprite", buttons[3].GetComponent<UISprite>(), "registerIdLabel", Label(body, "Register ID"));
        Button(body, "Close Button", LocalizeEnum.Label10);
    }

    /// <summary>
    /// The video reward: its lobby button opens the offer window; the reward opens the get window,
    /// whose closing pays the coins (CloseFinish).
    /// </summary>
    static UnityAdsButton BuildVideoReward(GameObject parent)
    {
        var go = Go(parent, "Video Reward");
        // UnityAdsButton sits on "Video Reward" beside its lobby button. The offer window and the
        // get window are siblings under it.
        var reward = go.AddComponent<UnityAdsButton>();
        var button = Button(go, "Video Button", LocalizeEnum.Label23);
        GameObject body;
        var window = Window(go, "Video Window", out body, LocalizeEnum.Label22);
        var getItem = Go(body, "Get Item");
        var coin = Label(getItem, "Coin");
        Button(body, "Play Button", LocalizeEnum.Label22);
        var getWindow = Window(go, "Video Get Window", out body, LocalizeEnum.Label27);
        // As in the shop: opening the get window plays a sound, and its close runs CloseFinish on
        // this object.
        OnOpened(getWindow, reward, "PlaySound");
        OnClosed(getWindow, reward, "CloseFinish");
        Button(body, "Close Button", LocalizeEnum.Label10);
        // The play button in the offer window carries no wiring here.
        Wire(reward, "buttonObject", button, "getItemObject", getItem, "getcoinLabel", coin, "window", window, "getWindow", getWindow);
        return reward;
    }

    static void BuildTouchEffect(GameObject parent)
    {
        var go = Go(parent, "Touch Effect");
        var touch = go.AddComponent<TouchParticle>();
        // The touch effect draws through its own camera. Its visible parts sit under "Touch",
        // which starts hidden and is the object the component activates.
        touch.touchCamera = Go(go, "Touch Camera").AddComponent<Camera>();
        touch.activeFalse = Go(go, "Touch", false);
        touch.move = Go(touch.activeFalse, "Touch Move");
        touch.sprite = Sprite(touch.move, "Touch Sprite", "touch_ring");
        touch.tweenScale = touch.sprite.gameObject.AddComponent<TweenScale>();
        // The ring scales up from half size over 0.3 s, then the tween sends EndTween to the
        // "Touch Effect" object, where TouchParticle lives.
        touch.tweenScale.from = Vector3.one * 0.5f;
        touch.tweenScale.duration = 0.3f;
        touch.tweenScale.eventReceiver = go;
        touch.tweenScale.callWhenFinished = "EndTween";
        touch.particle = Go(touch.move, "Particle").AddComponent<ParticleSystem>();
        // The tap particle plays once for 1 s. A second ParticleSystem, "Particle Base", waits
        // under the hidden object.
        touch.particle.loop = false;
        touch.particle.duration = 1f;
        touch.particleBase = Go(touch.activeFalse, "Particle Base").AddComponent<ParticleSystem>();
    }

    static void BuildIncentive(GameObject parent)
    {
        var go = Go(parent, "Incentive");
        var incentive = go.AddComponent<IncentiveManager2>();
        GameObject body;
        var dialog = Window(go, "Incentive Window", out body);
        // The incentive message is the dialog's own textMesh. The yes and no buttons are built
        // without keys, so the labels made here are their only text.
        Wire(incentive, "incentiveDialog", dialog, "titleText", Label(body, "Title"), "messageText", dialog.textMesh,
            "yesButtonText", Label(Button(body, "Yes Button"), "Label"), "noButtonText", Label(Button(body, "No Button"), "Label"));
    }

    #endregion

    #region Slot

    /// <summary>
    /// Symbols: name, weight on every reel, pay per line bet for 1..5 matches. The last two are the
    /// scatter (free spins) and the bonus symbol (the bonus game), counted by reel.
    /// </summary>
    static readonly string[] SymbolNames = { "Jackpot", "Seven", "Bell", "Cherry", "Lemon", "Plum", "FreeSpin", "Bonus" };
    /// <summary>
    /// Each weight is copied to every reel, so Lemon has 8 on each of the five reels. The weights
    /// sum to 36.
    /// </summary>
    static readonly int[] SymbolWeights = { 2, 3, 5, 6, 8, 8, 2, 2 };
    /// <summary>
    /// Index n holds the pay for n + 1 matches. Cherry pays 5 for two, and Jackpot 100 for three
    /// and 2000 for five. The last two rows stay zero, since those symbols are counted by reel.
    /// </summary>
    static readonly int[][] SymbolPays =
    {
        new[] { 0, 0, 100, 500, 2000 }, new[] { 0, 0, 60, 250, 1000 }, new[] { 0, 0, 30, 100, 400 },
        new[] { 0, 5, 15, 50, 200 }, new[] { 0, 0, 12, 30, 100 }, new[] { 0, 0, 10, 25, 80 },
        new[] { 0, 0, 0, 0, 0 }, new[] { 0, 0, 0, 0, 0 },
    };

    /// <summary>
    /// The 20 lines: the visible row (0 top) crossed on each of the five reels.
    /// </summary>
    static readonly string[] Lines =
    {
        "11111", "00000", "22222", "01210", "21012", "00122", "22100", "10001", "12221", "10121",
        "12101", "01110", "21112", "01010", "21212", "11011", "11211", "00200", "22022", "02020",
    };

    public static GameObject BuildSlot(int slotId)
    {
        // SlotManager holds Slot, SlotCredits and SlotGameCallbacks on one object, so Wire targets
        // and CallMethod lookups on it share a GameObject.
        var root = Root("Slot" + slotId + " Parent");
        var manager = Go(root, "SlotManager");
        var slot = manager.AddComponent<Slot>();
        var credits = manager.AddComponent<SlotCredits>();
        var callbacks = manager.AddComponent<SlotGameCallbacks>();

        // Symbols are prefabs under a hidden holder. Each is also hidden itself, so a copy stays
        // hidden until the slot shows it.
        var symbols = Go(root, "Symbols", false);
        for (int i = 0; i < SymbolNames.Length; i++)
        {
            // The sprite name is the symbol name in lower case, so "FreeSpin" gives
            // "symbol_freespin".
            var symbol = Sprite(symbols, SymbolNames[i], "symbol_" + SymbolNames[i].ToLowerInvariant());
            symbol.gameObject.SetActive(false);
            symbol.gameObject.AddComponent<Animator>();
            var breath = symbol.gameObject.AddComponent<BreathMove>();
            breath.sclMoveRadius = new Vector3(0.1f, 0.1f, 0);
            breath.sclMoveSpeed = new Vector3(2, 2, 0);
            symbol.gameObject.AddComponent<SlotSymbol>().breathmove = breath;
            // The SpriteRenderer gets a new Sprite that carries only the UISprite's name.
            symbol.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite { name = symbol.spriteName };
            symbol.gameObject.AddComponent<ResetAnimationSprite>();
            // symbolPrefabs, symbolFrequencies and symbolPays are appended in step, so index i in
            // each is symbol i. scatterSymbol and bonusSymbol rely on that order.
            slot.symbolPrefabs.Add(symbol.gameObject);
            // The wrapper is sized by the slot's numberOfReels, and every reel gets the same
            // weight for this symbol.
            var frequency = new FrequencyWrapper(slot.numberOfReels);
            for (int reel = 0; reel < slot.numberOfReels; reel++) frequency.freq[reel] = SymbolWeights[i];
            slot.symbolFrequencies.Add(frequency);
            // True only for FreeSpin (6) and Bonus (7). For them the anticipate flags are set on
            // reels 1 to 3 of 0 to 4, so the first and last reels never anticipate.
            bool counted = i >= SymbolNames.Length - 2;
            slot.symbolPays.Add(new PaysWrapper
            {
                pays = new List<int>(SymbolPays[i]),
                anticipate = new List<bool> { false, counted, counted, counted, false },
            });
        }
        // With eight names, FreeSpin is index 6 (scatter) and Bonus index 7 (bonus).
        slot.scatterSymbol = SymbolNames.Length - 2;
        slot.bonusSymbol = SymbolNames.Length - 1;
        slot.freeSpin = true;
        slot.freeSpinAddNumberList = new List<int> { 0, 0, 5, 10, 15 };
        slot.bonusGame = true;
        // Slot 3 has no bonus game type, so its bonus is Spin. Every other slot uses Pusher, with
        // the game built from BonusGames below.
        slot.bonusGameType = BonusGames[slotId] == null ? Slot.BonusGameType.Spin : Slot.BonusGameType.Pusher;
        slot.bonusGameAddNumberList = new List<int> { 0, 0, 2, 4, 8 };
        var lineObjects = Go(root, "Lines");
        foreach (string line in Lines)
        {
            var positions = new List<int>();
            // Subtracting '0' turns each digit into its row, so "01210" gives [0, 1, 2, 1, 0].
            foreach (char row in line) positions.Add(row - '0');
            slot.lines.Add(new LinesWrapper { positions = positions, lineColor = Color.white });
            var lineObject = Sprite(lineObjects, "Line " + slot.lines.Count, "line_5x3_" + slot.lines.Count).gameObject;
            // Line sprites start hidden, and lineObjects keeps them in the same order as
            // slot.lines.
            lineObject.SetActive(false);
            slot.refs.lines.lineObjects.Add(lineObject);
        }
        // Six bets, from 1 to 50, all allowed.
        foreach (int bet in new[] { 1, 2, 5, 10, 20, 50 }) credits.bets.Add(new aSlot.BetsWrapper { value = bet, canBet = true });
        credits.currentBet = 2;

        var ui = Go(root, "Slot UI");
        Text(ui, "Bet Name", LocalizeEnum.Label28);
        var betText = Label(ui, "Bet");
        var logoWin = Sprite(ui, "Logo Win", "logo_win");
        var winText = Label(ui, "Win");
        // The bonus text starts hidden. It is passed as the only entry of bonusDisplayList.
        var bonusDisplay = Go(ui, "Bonus Display", false);
        Text(bonusDisplay, "Label", LocalizeEnum.Label24);
        var spinButton = BuildSpinButton(ui);
        var effect = BuildSlotEffect(ui);
        // Slot 3 gets no bonus controller, and the Wire below then sets bonusController to null.
        var bonus = BonusGames[slotId] == null ? null : BuildBonusGame(ui, slot, BonusGames[slotId]);
        // Each slot builds its own shop and its own connect error window under the slot UI,
        // separate from the lobby's.
        var shop = BuildShop(ui, Window(ui, "Connect Error Window", LocalizeEnum.Label18));
        BuildHelp(ui, slot);

        Wire(callbacks, "winText", winText, "betText", betText, "logoWin", logoWin, "effect", effect,
            "bonusController", bonus, "spinButton", spinButton, "lineSE", Audio(manager, "Line SE"),
            "shopWindow", shop.window, "bonusDisplayList", new List<GameObject> { bonusDisplay });
        callbacks.bonusBGM = Audio(manager, "Bonus BGM");
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// The spin button (SpinTap; held: the auto-spin menu) with its counters and the auto-spin menu
    /// (AutoSpin50/100/200/Bonus), which rests below the screen at y -210.
    /// </summary>
    static SpinButton BuildSpinButton(GameObject parent)
    {
        // The spin button is a normal button with the Label30 text. The auto window is a sibling
        // under the slot UI, not a child of the button.
        var go = Button(parent, "Spin Button", LocalizeEnum.Label30);
        var spin = go.AddComponent<SpinButton>();
        var auto = Go(parent, "Auto Window");
        // The auto-spin menu is not hidden. It waits at y -210.
        auto.transform.localPosition = new Vector3(0, -210, 0);
        foreach (string count in new[] { "50", "100", "200", "Bonus" })
        {
            // Keyless buttons, so the label made here is each one's only text, reading 50, 100,
            // 200 or Bonus.
            Label(Button(auto, "Auto " + count), "Label", count);
        }
        // Sprite fields take sprite names as strings. The button, collider and sprite come from
        // the Button helper's object.
        Wire(spin, "enabledSprite", "bt_spin", "disabledSprite", "bt_spin_off", "autoSprite", "bt_auto", "stopSprite", "bt_stop",
            "freeSpinSprite", "bt_freespin", "freeSpinAutoSprite", "bt_freespin_auto", "BonusSpinSprite", "bt_bonusspin",
            "BonusSpinAutoSprite", "bt_bonusspin_auto", "autoSpinNum", Label(go, "Auto Spin Num"), "autoWindow", auto,
            "button", go.GetComponent<UIButton>(), "buttonColider", go.GetComponent<BoxCollider>(),
            "buttonSprite", go.GetComponent<UISprite>());
        spin.freeSpinNum = Label(go, "Free Spin Num");
        return spin;
    }

    /// <summary>
    /// The win effects: each an animation (hidden until played) with its count label; the payout
    /// effects start in their "Effect Win" state and close through the "Effect Close" trigger.
    /// </summary>
    static SlotEffect BuildSlotEffect(GameObject parent)
    {
        var go = Go(parent, "Slot Effect");
        var effect = go.AddComponent<SlotEffect>();
        // Every effect object starts hidden through Animation. Only the payout ones start in
        // "Effect Win", and the others pass no state.
        var fiveKind = Animation(go, "5 Kind");
        var freeSpin = Animation(go, "Free Spin");
        var freeSpinWin = Animation(go, "Free Spin Win", "Effect Win");
        var bigWin = Animation(go, "Big Win", "Effect Win");
        var megaWin = Animation(go, "Mega Win", "Effect Win");
        var bonusSpin = Animation(go, "Bonus Spin", null);
        var bonusWin = Animation(go, "Bonus Game Win", "Effect Win");
        // Each count label is a child of its effect, so it shows and hides with that animation.
        Wire(effect, "ef_5kind", fiveKind, "ef_FreeSpin", freeSpin, "ef_FreeSpinNumLabel", Label(freeSpin.gameObject, "Num"),
            "ef_FreeSpinWin", freeSpinWin, "ef_FreeSpinWinLabel", Label(freeSpinWin.gameObject, "Coin"),
            "ef_BigWin", bigWin, "ef_BigWinLabel", Label(bigWin.gameObject, "Coin"),
            "ef_MegaWin", megaWin, "ef_MegaWinLabel", Label(megaWin.gameObject, "Coin"),
            "ef_BonusSpinGame", bonusSpin, "ef_BonusGamgeNumLabel", Label(bonusSpin.gameObject, "Num"),
            "ef_BonusGameWin", bonusWin, "ef_BonusGameWinLabel", Label(bonusWin.gameObject, "Coin"));
        return effect;
    }

    /// <summary>
    /// The bonus game controller with its intro animation and the slot's bonus game, whose result
    /// window counts up on opening (OpenFinish) and pays out from its close button (End).
    /// </summary>
    static BonusGameController BuildBonusGame(GameObject parent, Slot slot, Type gameType)
    {
        // The whole bonus game starts hidden. The game object inside is hidden too, named after
        // its type, such as "BonusPyramid".
        var go = Go(parent, "Bonus Game", false);
        var controller = go.AddComponent<BonusGameController>();
        var intro = Animation(go, "Bonus Intro");
        // AddComponent(Type) returns Component, and the cast requires gameType to derive from
        // BonusGameBase.
        var game = (BonusGameBase)Go(go, gameType.Name, false).AddComponent(gameType);
        var coinParent = Go(game.gameObject, "Coin Parent");
        var coinPosition = Go(coinParent, "Coin Position");
        var getCoin = Label(coinPosition, "Get Coin");
        var magnificationParent = Go(game.gameObject, "Magnification Parent");
        var getMagnification = Label(magnificationParent, "Get Magnification");
        GameObject body;
        var result = Window(game.gameObject, "Result Window", out body, LocalizeEnum.Label27);
        // Opening the result window calls OpenFinish on the game's object.
        OnOpened(result, game, "OpenFinish");
        var coinWindow = Go(body, "Coin Window");
        // The magnification window and its effect start hidden, while the coin window is shown.
        var magnificationWindow = Go(body, "Magnification Window", false);
        var magnificationScale = Go(magnificationWindow, "Magnification Scale");
        var magnificationEffect = Go(magnificationWindow, "Magnification Effect", false);
        var close = Button(body, "Result Close Button", LocalizeEnum.Label10);
        // The game gets the Slot built in BuildSlot, its controller and every result-window part
        // through private fields.
        Wire(game, "getCoin", getCoin, "getCoinPosition", coinPosition, "getMagnification", getMagnification,
            "discription", Label(game.gameObject, "Discription"), "slot", slot, "contoroller", controller,
            "resultWindow", result, "coinWindowParent", coinWindow, "coinParent", coinParent,
            "magnificationWindowParent", magnificationWindow, "magnificationParent", magnificationParent,
            "magnificationEffect", magnificationEffect, "magnificationScale", magnificationScale, "closeButton", close);
        // Type checks pick the layout. Anything that is neither cards nor a pyramid is cast to
        // BonusSelect16Item.
        if (game is BonusCardGame) BuildCards((BonusCardGame)game);
        else if (game is BonusPyramid) BuildPyramid((BonusPyramid)game);
        else BuildSelect16((BonusSelect16Item)game);
        Wire(controller, "bonusGameEffect", intro, "bonusGame", game);
        return controller;
    }

    /// <summary>
    /// Five cards dealt in a row (tap: OnClick).
    /// </summary>
    static void BuildCards(BonusCardGame game)
    {
        // One coin font and one magnification font, under a hidden holder, are shared by all five
        // cards.
        var fonts = Go(game.gameObject, "Fonts", false);
        var coinFont = Go(fonts, "Coin Font").AddComponent<UIFont>();
        var magnificationFont = Go(fonts, "Magnification Font").AddComponent<UIFont>();
        var cards = new List<Card>();
        var positions = new List<Vector3>();
        for (int i = 0; i < 5; i++)
        {
            var sprite = Sprite(game.gameObject, "Card " + (i + 1), "bonus_card");
            var card = sprite.gameObject.AddComponent<Card>();
            card.sprite = sprite;
            card.label = Label(sprite.gameObject, "Label");
            // Each card points back to the game as its manager.
            Wire(card, "manager", game, "coinFont", coinFont, "magnificationFont", magnificationFont);
            cards.Add(card);
            // Cards are 150 apart and centred: x runs -300, -150, 0, 150, 300.
            positions.Add(new Vector3(-300 + 150 * i, 0, 0));
        }
        // posList is parallel to cardList, with the position of card i at index i.
        Wire(game, "cardList", cards, "posList", positions);
    }

    /// <summary>
    /// Five rows of 6, 5, 4, 3 and 2 tiles (tap: OnClick on the current row); five prize sets, each
    /// row holding coins (x bet), a way up (Next) and an end.
    /// </summary>
    static void BuildPyramid(BonusPyramid game)
    {
        var icons = Go(game.gameObject, "Icon List");
        for (int row = 1; row <= 5; row++)
        {
            var items = new List<PyramidItem>();
            // Row r has 7 - r tiles, so the rows hold 6, 5, 4, 3 and 2.
            for (int i = 1; i <= 7 - row; i++)
            {
                var go = Go(icons, "Pyramid " + row + "-" + i);
                // Each row is centred and sits 150 higher than the one below. In row 1, tile 1 is
                // at x -375 and tile 6 at 375; row 5 holds -75 and 75 at y 600.
                go.transform.localPosition = new Vector3(-75 * (6 - row) + 150 * (i - 1), 150 * (row - 1), 0);
                var item = go.AddComponent<PyramidItem>();
                var icon = Sprite(go, "Icon", "bonus_icon");
                var labelAnimation = Go(go, "Num Label Animation", false);
                var next = Go(go, "Next Animation", false);
                Sprite(next, "Next", "bonus_icon_next");
                // The tile's Animator and AnimatedAlpha sit on the tile object itself. The number
                // label lives inside the hidden "Num Label Animation".
                Wire(item, "manager", game, "icon", icon, "iconbackeffect", Sprite(go, "Icon Back Effect", "bonus_icon_back"),
                    "effectback", Sprite(go, "Effect Back", "bonus_icon_effect"), "numLabel", Label(labelAnimation, "Num"),
                    "iconAnimation", go.AddComponent<Animator>(), "numlabelAnimation", labelAnimation, "nextAnimation", next,
                    "effectAnimation", Go(go, "Effect Animation", false), "animealpha", go.AddComponent<AnimatedAlpha>());
                items.Add(item);
            }
            // The field for each row is "targetList" plus the row number, from targetList1 to
            // targetList5.
            Wire(game, "targetList" + row, items);
        }
        // One string per row, with a token per tile: C is coins times the number after it, N goes
        // up (Next), and E ends. The token counts, 6 down to 2, match the tiles per row.
        string[] rows = { "C0.5 C0.5 C1 N N E", "C1 C1.5 N N E", "C1.5 C2 N E", "C3 N E", "C5 C10" };
        for (int set = 1; set <= 5; set++)
        {
            // Each set scales all coin values: k is 1, 1.5, 2, 2.5 and 3 for sets 1 to 5. In set
            // 3, "C1.5" becomes 3.
            float k = 1 + 0.5f * (set - 1);
            var prizes = new BonusPyramid.TargetList();
            for (int row = 0; row < rows.Length; row++)
            {
                string[] tiles = rows[row].Split(' ');
                for (int i = 0; i < tiles.Length; i++)
                {
                    var target = new BonusPyramid.Target();
                    // Only the first letter decides. Any token not starting with C or N becomes
                    // End.
                    target.type = tiles[i][0] == 'C' ? BonusPyramid.Type.Coin : tiles[i][0] == 'N' ? BonusPyramid.Type.Next : BonusPyramid.Type.End;
                    // InvariantCulture makes "0.5" parse with a dot in any locale. Next and End
                    // tiles keep the default num.
                    if (target.type == BonusPyramid.Type.Coin) target.num = k * float.Parse(tiles[i].Substring(1), System.Globalization.CultureInfo.InvariantCulture);
                    // Each prize goes into a field named by row and tile, such as "target2_3" for
                    // row 2, tile 3.
                    EngineHost.Set(prizes, "target" + (row + 1) + "_" + (i + 1), target);
                }
            }
            Wire(game, "compensationSet" + set, prizes);
        }
        Wire(game, "iconList", icons);
    }

    /// <summary>
    /// Sixteen hidden items (tap: OnClick; three touches, more from touch-ups); five prize sets.
    /// </summary>
    static void BuildSelect16(BonusSelect16Item game)
    {
        var items = new List<SelectItem>();
        for (int i = 0; i < 16; i++)
        {
            var go = Go(game.gameObject, "Select " + (i + 1));
            // A 4x4 grid, 150 apart, filled row by row from the top left. i = 5 is column 1 and
            // row 1, at (-75, 75).
            go.transform.localPosition = new Vector3(-225 + 150 * (i % 4), 225 - 150 * (i / 4), 0);
            var item = go.AddComponent<SelectItem>();
            Wire(item, "manager", game, "icon", Sprite(go, "Icon", "bonus_select"), "numLabel", Label(go, "Num"));
            items.Add(item);
        }
        Wire(game, "itemList", items);
        for (int set = 1; set <= 5; set++)
        {
            var prizes = new List<BonusSelect16Item.Target>();
            for (int i = 0; i < 16; i++)
            {
                var target = new BonusSelect16Item.Target();
                // Set n puts n TouchUp items first, then two Magnification items, then Coins, in
                // fixed list order. In set 2, items 0 and 1 are TouchUp, item 2 is x1, item 3 is
                // x2, and item 4 is coins 0.5 * (1 + 8 % 6) = 1.5. Coin values range from 0.5 to
                // 3.
                if (i < set) { target.type = BonusSelect16Item.Type.TouchUp; target.num = 1; }
                else if (i < set + 2) { target.type = BonusSelect16Item.Type.Magnification; target.num = 1 + (i + set) % 2; }
                else { target.type = BonusSelect16Item.Type.Coin; target.num = 0.5f * (1 + (i * set) % 6); }
                prizes.Add(target);
            }
            Wire(game, "compensationSet" + set, prizes);
        }
    }

    /// <summary>
    /// The help window: a pays page and a paylines page (PayLine clones its template per line).
    /// </summary>
    static void BuildHelp(GameObject parent, Slot slot)
    {
        GameObject body;
        var window = Window(parent, "Help Window", out body, LocalizeEnum.Label11);
        var help = window.gameObject.AddComponent<HelpWindow>();
        var pays = Go(body, "Page 1");
        // Only the six paying symbols get a row. FreeSpin and Bonus are left out.
        for (int i = 0; i < SymbolNames.Length - 2; i++)
        {
            // The pays label lists the five values with spaces, so Cherry reads "0 5 15 50 200".
            Label(Sprite(pays, SymbolNames[i], "symbol_" + SymbolNames[i].ToLowerInvariant()).gameObject, "Pays",
                string.Join(" ", Array.ConvertAll(SymbolPays[i], p => p.ToString())));
        }
        // The paylines page starts hidden, and pageList puts the pays page first.
        var lines = Go(body, "Page 2", false);
        Text(lines, "Title", LocalizeEnum.Label12);
        var payline = lines.AddComponent<PayLine>();
        // PayLine's template is one line sprite with a number label, given as paylineBase.
        var template = Sprite(lines, "Payline Base", "line_5x3_1");
        var paylineBase = template.gameObject.AddComponent<PayLineBase>();
        paylineBase.sprite = template;
        paylineBase.numLabel = Label(template.gameObject, "Num");
        var atlases = Go(lines, "Atlases", false);
        var numbers = new List<int>();
        // paylineList holds 1 to 20, one per entry in Lines.
        for (int i = 1; i <= Lines.Length; i++) numbers.Add(i);
        Wire(payline, "slot", slot, "paylineBase", paylineBase, "payline3_3", Go(atlases, "Payline 3x3").AddComponent<UIAtlas>(),
            "payline5_3", Go(atlases, "Payline 5x3").AddComponent<UIAtlas>(), "payline5_4", Go(atlases, "Payline 5x4").AddComponent<UIAtlas>(),
            "paylineList", numbers);
        Button(body, "Next Button", LocalizeEnum.Label13);
        Button(body, "Back Button", LocalizeEnum.Label14);
        Button(body, "Close Button", LocalizeEnum.Label10);
        Wire(help, "pageList", new List<GameObject> { pays, lines }, "payline", payline);
    }

    #endregion
}

/// <summary>
/// A button whose tap (OnClick) calls what the scene wired to it.
/// </summary>
public class ClickAction : MonoBehaviour
{
    public Action action;

    /// <summary>
    /// NGUI sends OnClick to the tapped collider's object. This calls the wired Action, and an
    /// Action left null throws NullReferenceException.
    /// </summary>
    void OnClick()
    {
        action();
    }
}
