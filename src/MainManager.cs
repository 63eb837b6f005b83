/*
 * Acts as the app-wide singleton that sets up the user, purchases and ads at startup, then serves
 * every scene as a shared hub for sound effects, network checks, in-app purchase results and
 * coin-recovery offers. Awake registers the user when no ids are saved, and only after that runs
 * Init, which initializes the purchase manager and preloads an AppLovin interstitial. Purchase
 * starts a buy and first re-initializes when no product list is held. The purchase manager reports
 * back through the listener methods, and OnPurchaseSeccess routes the product id to the handler
 * that grants the reward. Rewards go to the SlotCredits on a SlotManager object when one is found,
 * otherwise to the saved credit total. Coin-pack and sale amounts are scaled by a multiplier
 * chosen from the player's level.
 */
using UnityEngine;
using JALNEDOR.Esccapement;
using System;
using System.Collections.Generic;

/// <summary>
/// Only one instance is kept: the first to wake becomes the static instance and later copies
/// destroy themselves, so other code reaches it through MainManager.instance. It also receives the
/// purchase-manager callbacks, because InitPurchase registers this instance as the listener.
/// </summary>
public class MainManager : MonoBehaviour, JALNEDOR.Purchase.IPurchaseListener {

	// ユーザデータ
	public static JALNEDOR.User User { get; private set; }

	// インスタンス
	public static MainManager instance;

	// サウンド
	public AudioSource mainBGM;
	/// <summary>
	/// The ordinal of each value is used as an index into soundList. New values must go at the end,
	/// and soundList must hold the matching AudioSource at the same position. A missing or null
	/// entry just makes that sound silent.
	/// </summary>
	public enum SoundType {
		SE_betdown,
		SE_betup,
		SE_bonus_ef,
		SE_button,
		SE_chancesymbol,
		SE_countup_ef,
		SE_lvup,
		SE_reel,
		SE_spin,
		SE_time,
		SE_win_ef,
		SE_chancesymbolend,
		SE_bonusgame_coin,
		SE_loginbonus,
		SE_megawin_ef,
	};

	// 購入フィルター
	[SerializeField]
	GameObject purchaseFillter;
	/// <summary>
	/// Opened by OnPurchaseSeccess at the end of every purchase-success callback.
	/// </summary>
	[SerializeField]
	MessageWindow buySuccsesWindow;
	/// <summary>
	/// GetTotalBetGame fills in its icon, coin amount, price and product. CoinRecoberyBuySuccess
	/// switches it to its success view.
	/// </summary>
	[SerializeField]
	CoinRecoverWindow coinRecoberyWindow;
	/// <summary>
	/// Opened by the periodic reachability check in Update. ConnectionClose closes it and sends the
	/// player back to the Title scene.
	/// </summary>
	[SerializeField]
	MessageWindow noConnectionWindow;
	/// <summary>
	/// Toggled open and closed by ExitWindow.
	/// </summary>
	[SerializeField]
	MessageWindow applicationExitWindow;

    // スロットのゲームIDを保持する変数
    [HideInInspector]
    public int		slot_id;

	// 動画再生管理中枢
	public AdmobVideoMediationManager admobvideomediation;

	// ネットワーク接続判定タイマー
	float networkCheckTimer = 0f;

	/// <summary>
	/// Coin amount offered by the last recovery window. GetTotalBetGame sets it and caps it at
	/// 3300000 times the level multiplier; CoinRecoberyBuySuccess pays it out. GetTotalBetGame must
	/// therefore run before the recovery purchase completes.
	/// </summary>
	int				totalbet;

	/// <summary>
	/// 購入完了通知
	/// </summary>
	public System.Action purchaseAction = null;

	/// <summary>
	/// Product list from the last successful purchase initialization. Purchase treats null, a null
	/// list or an empty list as not initialized.
	/// </summary>
	[HideInInspector]
	public JALNEDOR.Purchase.ProductJson productJson = null;

    private GoogleMobileAds.Api.InterstitialAd interstitial;

	/// <summary>
	/// Set to true by MoveSlotLobby. Nothing in this class sets it back to false.
	/// </summary>
	public bool slotflag = false;

	// SEサウンドリスト
	public List<AudioSource> soundList = new List<AudioSource>();

	/// <summary>
	/// インスタンスの初期化
	/// </summary>
	private void InitInstance ()
	{
		// If another instance already exists, this copy is hidden and destroyed, so the static
		// reference keeps pointing at the first one.
		if (instance != null)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
			return;
		}
		instance = this;
	}

	/// <summary>
	/// Runs setup once, on the surviving instance only. A new User is created. When either the
	/// generated id or the saved register id is empty, the user is registered first, and the
	/// callback then sends the referrer, stores the public id, starts analytics and calls Init.
	/// With both ids present the same steps run at once, with Init before analytics.
	/// </summary>
	private void Awake()
	{
		InitInstance();
		// A later copy, being destroyed, sets nothing up again.
		if (instance != this) {
			return;
		}
		User = new JALNEDOR.User ();

		var referrer = new JALNEDOR.Referrer ();
		if (string.IsNullOrEmpty (User.GenerateId) || string.IsNullOrEmpty (SaveData.RegisterId)) {
			// Init runs inside the callback, so purchase setup and ad preloading wait until
			// registration has returned a generated id.
			User.Register (json => {
				referrer.SendReferrerTypeUser (json.user.generateId);
				SaveData.RegisterId = json.user.publicId;
				JALNEDOR.Firebase.Analytics.Initialize (json.user.generateId);
				Init ();
			}, null);
		} else {
			referrer.SendReferrerTypeUser (User.GenerateId);
			Init ();
			JALNEDOR.Firebase.Analytics.Initialize(User.GenerateId);
		}
	}

	/// <summary>
	/// Must run after the user has a generated id, because InitPurchase passes User.GenerateId to
	/// the purchase manager.
	/// </summary>
	void Init ()
	{
		InitPurchase (null);
		AppLovinRequestInterstitial ();
	}

	// Use this for initialization
	void Start () 
	{
	}

	/// <summary>
	/// Toggles on the window's openFlag, so a second call closes the window the first call opened.
	/// </summary>
	public void ExitWindow()
	{
		if(!applicationExitWindow.openFlag)
			applicationExitWindow.Open();
		else
			applicationExitWindow.Close();
	}

	// Update is called once per frame
	void Update () 
	{
		//ネットワーク接続判定
		networkCheckTimer += Time.deltaTime;
		// The timer accumulates frame time, so reachability is checked about once every ten
		// seconds. While the device stays unreachable, the window is opened again at each check.
		if(networkCheckTimer > 10f){
			networkCheckTimer = 0f;
			NetworkReachability network = Application.internetReachability;
			if(network == NetworkReachability.NotReachable){
				Debug.Log("ネットワークには到達不可");
				Noconnection();
			}
		}
	}
	public void Noconnection(){
		noConnectionWindow.Open();
	}
	public void ConnectionClose(){
		noConnectionWindow.Close();
		// Closing the notice always returns to the Title scene through SceneManager2.
		SceneManager2.instance.Load("Title");
	}

	/// <summary>
	/// サウンドの再生
	/// </summary>		
	public void PlaySound(SoundType soundType)
	{
		// まず普通のSEの確認
		int index = (int)soundType;
		// Out-of-range or unassigned entries are ignored silently.
		if(!CheckSoundExist(index))	return;

		// SE再生
		if(SaveData.instance.data.settingSE && !instance.soundList[index].isPlaying){
			// Plays only when the SE setting is on and the same source is not already playing, so
			// rapid repeat calls do not restart the clip.
			instance.soundList[index].Play();
		}
	}
	/// <summary>
	/// サウンドの停止
	/// </summary>		
	public void StopSound(SoundType soundType)
	{
		int index = (int)soundType;
		if(!CheckSoundExist(index)) return;
		// SE停止
		if(instance.soundList[index].isPlaying){
			// A source that is not playing is left alone.
			instance.soundList[index].Stop();
		}
	}

	/// <summary>
	/// サウンドが再生中かどうか
	/// </summary>		
	public bool CheckSoundPlay(SoundType soundType)
	{
		int index = (int)soundType;
		// A sound with no source reports as not playing.
		if(!CheckSoundExist(index))	return false;
		// 再生中か
		return instance.soundList[index].isPlaying;
	}

	/// <summary>
	/// 再生対象のサウンドがsoundListに登録されているか
	/// </summary>		
	private bool CheckSoundExist(int index)
	{
		// Guards against enum values beyond the list length, negative casts and null entries left
		// in the inspector list.
		if(index >= instance.soundList.Count ||
			index < 0 || instance.soundList[index] == null)
			return false;
		return true;
	}

	/// <summary>
	/// アプリケーションの停止
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		// Only the pause transition is handled, and only in the Lobby or Title scene; resuming
		// does nothing. The save comes first, then a logout request is created with the current
		// coin, level, experience and bank, and the float bank is truncated to int.
		if(pauseStatus)
		{
			// ゲームメインから一時停止
			if(Application.loadedLevelName == "Lobby" || Application.loadedLevelName == "Title")
			{
				// ゲーム終了状況送信
				SaveData.instance.Save();
				new JALNEDOR.Json.JsonController<SlotJson.LoginJson> (URL.GameLogOut, null, null,
					"generate_id", User.GenerateId,
					"coin", SaveData.instance.data.credit,
					"level", Leveling.instance.GetLevel(),
					"exp", SaveData.instance.data.currentXP,
					"bank", (int)SaveData.instance.data.betBank
				);
			}
		}
	}

	/// <summary>
	/// TimeManager records the quit before Application.Quit, which has no effect when running in
	/// the editor.
	/// </summary>
	public void ApplicationQuit()
	{
		// ゲーム終了時間を保存する
		TimeManager.instance.ApplicationQuit();
		Application.Quit();
	}

	/// <summary>
	/// スロット画面でゲームオーバー時に100回転でのベット額を取得する。
	/// </summary>
	/// <param name="totalbet">Totalbet.</param>
	public void GetTotalBetGame(int totalbet)
	{
		// The passed amount is stored first and may be lowered below for the top tier.
		this.totalbet = totalbet;

		// The icon name is built from the release number at slot_id, so slot_id must be set to a
		// valid index of ConstantData.ReleaseNo before this call.
		coinRecoberyWindow.sprite.spriteName = "lobby_icon_" + ConstantData.ReleaseNo[slot_id];

		// Formats with thousands separators; for example, 47199 is shown as c47,199.
		coinRecoberyWindow.getCoinLabel.text = "c" + string.Format("{0:#,0}", totalbet);

		// Default label, overwritten by whichever tier matches below.
		coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥120" : "$0.99";

		coinRecoberyWindow.getSubObject.SetActive(true);
		coinRecoberyWindow.getSucssesObject.SetActive(false);

		int price = 0;

		// The level multiplier k widens every tier bound. It stays 1 below level 20, is 1.5, 2, 3,
		// 4.5, 7 and 10 for each band up to level 150, and is 12 from 150 on. The same ladder is
		// repeated in ChargeBank, ChargeBankBuySuccess and both sale handlers.
		float k = 1f;

		if( Leveling.instance.GetLevel() >= 20 && Leveling.instance.GetLevel() < 40 ) {
			k = 1.5f;
		} else if ( Leveling.instance.GetLevel() >= 40 && Leveling.instance.GetLevel() < 60 ) {
			k = 2f;
		} else if ( Leveling.instance.GetLevel() >= 60 && Leveling.instance.GetLevel() < 80 ) {
			k = 3f;
		} else if ( Leveling.instance.GetLevel() >= 80 && Leveling.instance.GetLevel() < 100 ) {
			k = 4.5f;
		} else if ( Leveling.instance.GetLevel() >= 100 && Leveling.instance.GetLevel() < 120 ) {
			k = 7f;
		} else if ( Leveling.instance.GetLevel() >= 120 && Leveling.instance.GetLevel() < 150 ) {
			k = 10f;
		} else if ( Leveling.instance.GetLevel() >= 150 ) {
			k = 12f;
		}

		// Tiers are checked from the smallest bound up, so the first bound that totalbet does not
		// exceed picks the price and product. For example, at level 45 (k = 2) a totalbet of 50000
		// exceeds 39998 but not 94398, so the 240 price and recoup_2 are chosen.
		if( totalbet <= 19999 * k) {
			// コイン: 価格 120円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥120" : "$0.99";
			price = 120;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_1;

		} else if( totalbet <= 47199 * k) {
			// コイン: 価格 240円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥240" : "$1.99";
			price = 240;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_2;

		} else if( totalbet <= 70124 * k) {
			// コイン: 価格 480円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥480" : "$3.99";
			price = 480;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_3;

		} else if( totalbet <= 95999 * k) {
			// コイン: 価格 720円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥720" : "$5.99";
			price = 720;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_4;

		} else if( totalbet <= 148499 * k) {
			// コイン: 価格 960円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥960" : "$7.99";
			price = 960;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_5;

		} else if( totalbet <= 236599 * k) {
			// コイン: 価格 1,600 円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥1,600" : "$12.99";
			price = 1600;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_6;

		} else if( totalbet <= 346874 * k) {
			// コイン: 価格 2,000 円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥2,000" : "$16.99";
			price = 2000;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_7;

		} else if( totalbet <= 499999 * k) {
			// コイン: 価格 3,400 円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥3,400" : "$27.99";
			price = 3400;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_8;

		} else if( totalbet <= 824999 * k) {
			// コイン: 価格 4,700 円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥4,700" : "$38.99";
			price = 4700;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_9;

		} else if( totalbet <= 1209999 * k) {
			// コイン: 価格 6,800 円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥6,800" : "$54.99";
			price = 6800;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_10;
		}
		else if(totalbet <= 3300000 * k){
			// コイン: 価格 8,800 円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥8,800" : "$74.99";
			price = 8800;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_11;
		} else {
			// Above the top bound the same top product is offered, and the stored amount is capped
			// at 3300000 times k. At level 45 that is 6600000, which CoinRecoberyBuySuccess later
			// pays.
			this.totalbet = (int)(3300000 * k);
			// コイン: 価格 8,800 円
			coinRecoberyWindow.priceLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? "¥8,800" : "$74.99";
			price = 8800;
			coinRecoberyWindow.billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_recoup_11;
		}

		// 出庫数記録
		new JALNEDOR.Json.JsonController<SlotJson.LoginJson> (URL.InsertLogRecoup, null, null,
			"generate_id", User.GenerateId,
			"slot_id", slot_id,
			"buy_flag", false,
			"price", price,
			"use_coin", totalbet
		);

		// The offer is logged with buy_flag false before this check. It is therefore recorded even
		// when the window stays closed because the purchase manager has not finished initializing.
		if(JALNEDOR.Purchase.PurchaseManager.IsInitialized == JALNEDOR.Purchase.PurchaseManager.InitializeStatus.Complete) {
			coinRecoberyWindow.window.Open ();
		}
	}

	/// <summary>
	/// Loads the Lobby scene, counts one more slot end, sets slotflag through MoveSlotLobby, then
	/// closes the offer window.
	/// </summary>
	public void CoinRecoberyWindowClose()
	{
		SceneManager2.instance.Load ("Lobby");
		++SaveData.SlotEndCount;
		instance.MoveSlotLobby ();
		coinRecoberyWindow.window.Close ();
	}

	/// <summary>
	/// Bet作戦貯金ボーナス
	/// </summary>
	/// <param name="bet">Bet.</param>
	public void ChargeBank(int bet)
	{
		// Eight percent of each bet goes to the bank; for example, a bet of 1000 adds 80.
		SaveData.instance.data.betBank += bet * 0.08f;

		float k = 1f;

		if( Leveling.instance.GetLevel() >= 20 && Leveling.instance.GetLevel() < 40 ) {
			k = 1.5f;
		} else if ( Leveling.instance.GetLevel() >= 40 && Leveling.instance.GetLevel() < 60 ) {
			k = 2f;
		} else if ( Leveling.instance.GetLevel() >= 60 && Leveling.instance.GetLevel() < 80 ) {
			k = 3f;
		} else if ( Leveling.instance.GetLevel() >= 80 && Leveling.instance.GetLevel() < 100 ) {
			k = 4.5f;
		} else if ( Leveling.instance.GetLevel() >= 100 && Leveling.instance.GetLevel() < 120 ) {
			k = 7f;
		} else if ( Leveling.instance.GetLevel() >= 120 && Leveling.instance.GetLevel() < 150 ) {
			k = 10f;
		} else if ( Leveling.instance.GetLevel() >= 150 ) {
			k = 12f;
		}
		// The bank is capped at 3300000 times the level multiplier, for example 6600000 at level
		// 45.
		if(SaveData.instance.data.betBank >= 3300000 * k){
			SaveData.instance.data.betBank = 3300000 * k;
		}

		// The timer is set to 604800 only when it has run down to zero or below, so later bets do
		// not extend a running timer.
		if(SaveData.instance.data.bankResetTime <= 0f) {
			SaveData.instance.data.bankResetTime = 604800f;
		}
	}


	/// <summary>
	/// 購入システムを初期化する。
	/// </summary>
	/// <param name="action">Action.</param>
	public void InitPurchase(Action action)
	{
		// Any pending callback is replaced, so only the latest requester is notified by
		// OnInitializeSeccess.
		purchaseAction = null;
		purchaseAction = action;
		// Registers the singleton as the listener, which requires User to already hold a generated
		// id.
		JALNEDOR.Purchase.PurchaseManager.Initialize(instance, MainManager.User.GenerateId);
	}

	/// <summary>
	/// 購入完了時
	/// </summary>
	/// <param name="purchaseJson">Purchase json.</param>
    public void OnPurchaseSeccess(JALNEDOR.Purchase.PurchaseJson purchaseJson)
    {
        // value carries the price used for the billing point total and the tracking reports. It
        // stays 0 for an id no branch recognizes.
        double value = 0d;

		// アイテムを取得
		if(!BuyCheckCoin(purchaseJson.productId, ref value))
		{
			// コイン貯金
			if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_1.ToString()){
				// Coin packs are handled by BuyCheckCoin. Only when it returns false are the bank,
				// recovery, starter-sale and limited-sale ids tried, each as its own chain, and a
				// match sets value to that product's price.
				value = 120;
				ChargeBankBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_2.ToString()){
				value = 240;
				ChargeBankBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_3.ToString()){
				value = 480;
				ChargeBankBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_4.ToString()){
				value = 720;
				ChargeBankBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_5.ToString()){
				value = 960;
				ChargeBankBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_6.ToString()){
				value = 1600;
				ChargeBankBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_7.ToString()){
				value = 2000;
				ChargeBankBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_8.ToString()){
				value = 3400;
				ChargeBankBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_9.ToString()){
				value = 4700;
				ChargeBankBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_10.ToString()){
				value = 6800;
				ChargeBankBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_bank_11.ToString()){
				value = 8800;
				ChargeBankBuySuccess((int)value);
			}

			// コイン回収
			if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_1.ToString()){
				// Every recovery tier pays the same amount: the totalbet stored by the last
				// GetTotalBetGame. The tier only decides the price recorded.
				value = 120;
				CoinRecoberyBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_2.ToString()){
				value = 240;
				CoinRecoberyBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_3.ToString()){
				value = 480;
				CoinRecoberyBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_4.ToString()){
				value = 720;
				CoinRecoberyBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_5.ToString()){
				value = 960;
				CoinRecoberyBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_6.ToString()){
				value = 1600;
				CoinRecoberyBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_7.ToString()){
				value = 2000;
				CoinRecoberyBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_8.ToString()){
				value = 3400;
				CoinRecoberyBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_9.ToString()){
				value = 4700;
				CoinRecoberyBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_10.ToString()){
				value = 6800;
				CoinRecoberyBuySuccess((int)value);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_recoup_11.ToString()){
				value = 8800;
				CoinRecoberyBuySuccess((int)value);

			}
			//販売カテゴリ1
			// カテゴリ１: 価格 240 円
			if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_starter.ToString()){
				value = 240;
				SaleCategory1BuySuccess(purchaseJson.productId);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_sale_1.ToString()){
				value = 480;
				SaleCategory1BuySuccess(purchaseJson.productId);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_sale_2.ToString()){
				value = 840;
				SaleCategory1BuySuccess(purchaseJson.productId);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_sale_3.ToString()){
				value = 1400;
				SaleCategory1BuySuccess(purchaseJson.productId);

			} else if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_sale_4.ToString()	){
				value = 2400;
				SaleCategory1BuySuccess(purchaseJson.productId);
			}

			// 期間限定セール
			if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_limited_sale_1.ToString()){
				value = 120;
				SaleCategory2BuySuccess(purchaseJson.productId);
			} else
			if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_limited_sale_2.ToString()){
				value = 600;
				SaleCategory2BuySuccess(purchaseJson.productId);
			} else
			if(purchaseJson.productId == Cross.Android.BillingProductId.casino_slot_limited_sale_3.ToString()){
				value = 1200;
				SaleCategory2BuySuccess(purchaseJson.productId);
			}

			// Saved once after all chains. Coin packs are saved inside BuyCheckCoin instead.
			SaveData.instance.Save();
		}
		else {
			// For a coin pack, the shop window is closed if present. The object is looked up by
			// name again at each use.
			if(GameObject.Find("Shop Window") && GameObject.Find("Shop Window").GetComponent<MessageWindow>()) {
				GameObject.Find("Shop Window").GetComponent<MessageWindow>().Close();
			}
		}	      
		
		SaveData.BillingPoint += (int)value;

		// Runs for every success callback, whether or not the id matched: the filter is hidden,
		// the success window opens and SE_time plays.
		purchaseFillter.SetActive(false);
		buySuccsesWindow.Open();
		// 成功時のみのSEを再生
		instance.PlaySound(SoundType.SE_time);

		SaveData.billingflag = false;

        // All three tracking calls report the price with JPY as the currency. Any exception from
        // them is caught and discarded, so the purchase handling above has already finished
        // regardless.
        try {
            GoogleAnalyticsV4.instance.LogTransaction(purchaseJson.productId, purchaseJson.productId, value, 0, 0, "JPY");
			AppsFlyerCustom.Purchase((int)value);
			TapjoyUnity.Tapjoy.TrackPurchase(purchaseJson.productId, "JPY", value, null);
		}
		catch(Exception) {
		}
    }


	/// <summary>
	/// cクレジットをチャージ
	/// </summary>
	/// <param name="price">Price.</param>
	public void ChargeBankBuySuccess(int price)
	{
		// 今のベット額
		GameObject obj = GameObject.Find("SlotManager");
		// In a slot scene, the bank is added to the live SlotCredits and copied to saved data.
		// Elsewhere it goes to saved credit and the header is refreshed. A SlotManager object
		// without SlotCredits gets nothing added.
		if(obj != null){
			SlotCredits slot = obj.GetComponent<SlotCredits>();
			if(slot != null){
				slot.credits += (int)SaveData.instance.data.betBank;
				SaveData.instance.data.credit = slot.credits;
			}
		} else {
			SaveData.instance.data.credit += (int)SaveData.instance.data.betBank;
			Header.GetCoin();
		}

		// Restarts the bank timer at its full value after a bank purchase.
		SaveData.instance.data.bankResetTime = 604800f;

		// コイン貯金記録
		new JALNEDOR.Json.JsonController<SlotJson.LoginJson> (URL.InsertLogBuyBank, null, null,
			"generate_id", User.GenerateId,
			"price", price,
			"savings_amount", (int)SaveData.instance.data.betBank
		);
		float k = 1f;

		if( Leveling.instance.GetLevel() >= 20 && Leveling.instance.GetLevel() < 40 ) {
			k = 1.5f;
		} else if ( Leveling.instance.GetLevel() >= 40 && Leveling.instance.GetLevel() < 60 ) {
			k = 2f;
		} else if ( Leveling.instance.GetLevel() >= 60 && Leveling.instance.GetLevel() < 80 ) {
			k = 3f;
		} else if ( Leveling.instance.GetLevel() >= 80 && Leveling.instance.GetLevel() < 100 ) {
			k = 4.5f;
		} else if ( Leveling.instance.GetLevel() >= 100 && Leveling.instance.GetLevel() < 120 ) {
			k = 7f;
		} else if ( Leveling.instance.GetLevel() >= 120 && Leveling.instance.GetLevel() < 150 ) {
			k = 10f;
		} else if ( Leveling.instance.GetLevel() >= 150 ) {
			k = 12f;
		}
		// Runs after the log, so savings_amount reports the bank that was just paid. The bank then
		// restarts at 7000 times k, for example 14000 at level 45, and is saved.
		SaveData.instance.data.betBank = (int)(7000 * k);
		SaveData.instance.Save();
		// Closes the charge window only if that object and its MessageWindow both exist.
		GameObject chargeWindow = GameObject.Find("Charge Window");
		if(chargeWindow != null){
			MessageWindow window = chargeWindow.GetComponent<MessageWindow>();
			if(window != null){
				window.Close();
			}
		}
	}

	/// <summary>
	/// コイン回収
	/// </summary>
	/// <param name="price">Price.</param>
	public void CoinRecoberyBuySuccess(int price)
	{
        SaveData.instance.Save();

        // Switches the recovery window from its offer view to its success view.
        coinRecoberyWindow.getSubObject.SetActive(false);
		coinRecoberyWindow.getSucssesObject.SetActive(true);

		// 今のベット額のクレジット増加
		GameObject slotObj = GameObject.Find("SlotManager");
		// The recovered amount is credited only when a SlotManager with SlotCredits is found.
		// Outside a slot scene nothing is added here, though the purchase is still logged with
		// buy_flag true.
		if(slotObj != null){
			SlotCredits slot = slotObj.GetComponent<SlotCredits>();
			if(slot != null){
				slot.credits += totalbet;
                SaveData.instance.data.credit = slot.credits;
			}
		}

		// コイン回収
		new JALNEDOR.Json.JsonController<SlotJson.LoginJson> (URL.InsertLogRecoup, null, null,
			"generate_id", User.GenerateId,
			"slot_id", slot_id,
			"buy_flag", true,
			"price", price,
			"use_coin", totalbet
		);
	}

	/// <summary>
	/// 購入セールカテゴリ1完了時
	/// </summary>
	/// <param name="productid">Product identifier.</param>
	public void SaleCategory1BuySuccess(string productid)
	{
		// add stays 0 for an id not listed, so an unknown id still reaches the credit step and
		// adds nothing.
		int add = 0;
		float k = 1f;

		if( Leveling.instance.GetLevel() >= 20 && Leveling.instance.GetLevel() < 40 ) {
			k = 1.5f;
		} else if ( Leveling.instance.GetLevel() >= 40 && Leveling.instance.GetLevel() < 60 ) {
			k = 2f;
		} else if ( Leveling.instance.GetLevel() >= 60 && Leveling.instance.GetLevel() < 80 ) {
			k = 3f;
		} else if ( Leveling.instance.GetLevel() >= 80 && Leveling.instance.GetLevel() < 100 ) {
			k = 4.5f;
		} else if ( Leveling.instance.GetLevel() >= 100 && Leveling.instance.GetLevel() < 120 ) {
			k = 7f;
		} else if ( Leveling.instance.GetLevel() >= 120 && Leveling.instance.GetLevel() < 150 ) {
			k = 10f;
		} else if ( Leveling.instance.GetLevel() >= 150 ) {
			k = 12f;
		}

		// Base amounts are scaled by k and truncated; for example, the starter pack at level 25 (k
		// = 1.5) gives 64500.
		if( productid == Cross.Android.BillingProductId.casino_slot_starter.ToString() ) {
			add = (int)(43000 * k);
		} else if(productid == Cross.Android.BillingProductId.casino_slot_sale_1.ToString()){
			add = (int)(44000 * k);
		} else if(productid == Cross.Android.BillingProductId.casino_slot_sale_2.ToString()){
			add = (int)(84000 * k);
		} else if(productid == Cross.Android.BillingProductId.casino_slot_sale_3.ToString()){
			add = (int)(155000 * k);
		} else if(productid == Cross.Android.BillingProductId.casino_slot_sale_4.ToString()){
			add = (int)(145000 * k);
		}

		// 今のベット額
		GameObject obj = GameObject.Find("SlotManager");
		if(obj != null){
			SlotCredits slot = obj.GetComponent<SlotCredits>();
			if(slot != null){
				slot.credits += add;
				SaveData.instance.data.credit = slot.credits;
			}
		} else {
            SaveData.instance.data.credit += add;
			Header.GetCoin();
		}

		// Resets this category's timer to 0 after the purchase, then saves.
		SaveData.instance.data.saleCategory1Time = 0;
        SaveData.instance.Save();
	}

	/// <summary>
	/// 購入セールカテゴリ2完了時
	/// </summary>
	/// <param name="productid">Product identifier.</param>
	public void SaleCategory2BuySuccess(string productid)
	{
		int add = 0;
		float k = 1f;

		if( Leveling.instance.GetLevel() >= 20 && Leveling.instance.GetLevel() < 40 ) {
			k = 1.5f;
		} else if ( Leveling.instance.GetLevel() >= 40 && Leveling.instance.GetLevel() < 60 ) {
			k = 2f;
		} else if ( Leveling.instance.GetLevel() >= 60 && Leveling.instance.GetLevel() < 80 ) {
			k = 3f;
		} else if ( Leveling.instance.GetLevel() >= 80 && Leveling.instance.GetLevel() < 100 ) {
			k = 4.5f;
		} else if ( Leveling.instance.GetLevel() >= 100 && Leveling.instance.GetLevel() < 120 ) {
			k = 7f;
		} else if ( Leveling.instance.GetLevel() >= 120 && Leveling.instance.GetLevel() < 150 ) {
			k = 10f;
		} else if ( Leveling.instance.GetLevel() >= 150 ) {
			k = 12f;
		}

		// Scaled the same way as category 1; for example, limited_sale_2 at level 85 (k = 4.5)
		// gives 562500.
		if( productid == Cross.Android.BillingProductId.casino_slot_limited_sale_1.ToString() ) {
			add = (int)(35000 * k);
		} else if(productid == Cross.Android.BillingProductId.casino_slot_limited_sale_2.ToString()){
			add = (int)(125000 * k);
		} else if(productid == Cross.Android.BillingProductId.casino_slot_limited_sale_3.ToString()){
			add = (int)(230000 * k);
		}

		// 今のベット額
		GameObject obj = GameObject.Find("SlotManager");
		if(obj != null){
			SlotCredits slot = obj.GetComponent<SlotCredits>();
			if(slot != null){
				slot.credits += add;
				SaveData.instance.data.credit = slot.credits;
			}
		} else {
            SaveData.instance.data.credit += add;
			Header.GetCoin();
		}

		// Resets this category's timer to 0 after the purchase, then saves.
		SaveData.instance.data.saleCategory2Time = 0;
        SaveData.instance.Save();
	}

	/// <summary>
	/// Returns true only for the six coin packs. For those it sets value and BillingPoint to the
	/// pack price, credits the scaled amount and saves. Any other id leaves value and all state
	/// untouched.
	/// </summary>
	bool BuyCheckCoin(string productId, ref double value)
	{
		int add = 0;
		if (productId == Cross.Android.BillingProductId.casino_slot_coin_1.ToString())			// 7,000
		{
			add = 7000;
			value = 120;
			SaveData.BillingPoint = 120;
		} else
			if (productId == Cross.Android.BillingProductId.casino_slot_coin_2.ToString())		// 29,500
		{
			add = 29500;
			value = 480;
			SaveData.BillingPoint = 480;
		} else
			if (productId == Cross.Android.BillingProductId.casino_slot_coin_3.ToString())		// 64,000
		{
			add = 64000;
			value = 960;
			SaveData.BillingPoint = 960;
		} else
			if (productId == Cross.Android.BillingProductId.casino_slot_coin_4.ToString())		// 155,000
		{
			add = 155000;
			value = 2000;
			SaveData.BillingPoint = 2000;
		} else
			if (productId == Cross.Android.BillingProductId.casino_slot_coin_5.ToString())		// 400,000
		{
			add = 400000;
			value = 4700;
			SaveData.BillingPoint = 4700;
		} else
			if (productId == Cross.Android.BillingProductId.casino_slot_coin_6.ToString()) 		// 1,100,000
		{
			add = 1100000;
			value = 8800;
			SaveData.BillingPoint = 8800;
		}

		// Uses the same level bands as k elsewhere, applied to the integer amount, and fractional
		// factors truncate. For example, coin_2 at level 85 gives 29500 times 4.5 = 132750.
		if(add > 0)
		{
			if( Leveling.instance.GetLevel() >= 20 && Leveling.instance.GetLevel() < 40 ) {
				add = (int)(add * 1.5f);
			} else if ( Leveling.instance.GetLevel() >= 40 && Leveling.instance.GetLevel() < 60 ) {
				add *= 2;
			} else if ( Leveling.instance.GetLevel() >= 60 && Leveling.instance.GetLevel() < 80 ) {
				add *= 3;
			} else if ( Leveling.instance.GetLevel() >= 80 && Leveling.instance.GetLevel() < 100 ) {
				add = (int)(add * 4.5f);
			} else if ( Leveling.instance.GetLevel() >= 100 && Leveling.instance.GetLevel() < 120 ) {
				add *= 7;
			} else if ( Leveling.instance.GetLevel() >= 120 && Leveling.instance.GetLevel() < 150 ) {
				add *= 10;
			} else if ( Leveling.instance.GetLevel() >= 150 ) {
				add *= 12;
			}

			// 今のベット額
			GameObject obj = GameObject.Find("SlotManager");
			if(obj != null){
				SlotCredits slot = obj.GetComponent<SlotCredits>();
				if(slot != null){
					slot.credits += add;
					SaveData.instance.data.credit = slot.credits;
				}
			} else {
				SaveData.instance.data.credit += add;
				Header.GetCoin();
			}
            SaveData.instance.Save();
        }

		return add > 0;
	}

	/// <summary>
	/// Shows the purchase filter. The success, purchase-failure and init-failure callbacks hide it
	/// again.
	/// </summary>
	public void PurchaseFillterOn()
	{
		purchaseFillter.SetActive (true);
	}


	#region PurchaseListener implementation

	/// <summary>
	/// purchase初期化成功時
	/// </summary>
	/// <param name="json">Product json.</param>
	public void OnInitializeSeccess(JALNEDOR.Purchase.ProductJson json)
	{
		// The pending action runs once and is then cleared, so a later initialization does not
		// repeat it.
		productJson = json;
		if (purchaseAction != null) {
			purchaseAction ();
			purchaseAction = null;
		}
	}

	/// <summary>
	/// Holds the id requested while no product list was loaded, so the parameterless Purchase can
	/// retry it once initialization succeeds.
	/// </summary>
	string productIdWork = string.Empty;
	/// <summary>
	/// 購入開始
	/// </summary>
	public void Purchase()
	{
		// Passes init false, so a retry that still finds no product list does nothing instead of
		// starting another initialization.
		Purchase(productIdWork, false);
	}
	/// <summary>
	/// 購入開始
	/// </summary>
	/// <param name="productId">Product identifier.</param>
	/// <param name="init">If set to <c>true</c> init.</param>
	public void Purchase(string productId, bool init = true)
	{
		int index = -1;
		// With no usable product list and init true, the id is stored and purchasing is
		// initialized again with the parameterless Purchase as the callback.
		if (productJson == null || productJson.productList == null || productJson.productList.Length <= 0) {
			if (init) {
				productIdWork = productId;
				InitPurchase (Purchase);
			}
		} else {
			for (int i = 0, count = productJson.productList.Length; i < count; i++) {
				if (productJson.productList [i] == null)
					continue;
				if (productJson.productList [i].productId == productId) {
					// Stores the position plus one, so both 0 and the initial -1 mean not found.
					// An id missing from the list is dropped without any error.
					index = i + 1;
					break;
				}
			}
			if (index > 0) {
				JALNEDOR.Purchase.PurchaseManager.Purchase (productId);
			}
		}
	}

	/// <summary>
	/// 初期化失敗時
	/// </summary>
	/// <param name="error">Error.</param>
	public void OnInitializeFailed(string error)
	{
		// Only hides the filter; the error text is not used.
		purchaseFillter.SetActive(false);
	}


	/// <summary>
	/// 購入失敗時
	/// </summary>
	/// <param name="error">Error.</param>
	public void OnPurchaseFailed(string error)
	{
		purchaseFillter.SetActive(false);
	}

	/// <summary>
	/// 購入保留
	/// </summary>
	/// <param name="product">Product.</param>
	public void OnRegisterPurchaseDeferred(UnityEngine.Purchasing.Product product)
	{
	}

	/// <summary>
	/// 復元の完了
	/// </summary>
	/// <param name="result">If set to <c>true</c> result.</param>
	public void OnRestoreTransactionsSuccess(bool result)
	{
	}

	/// <summary>
	/// 復元の失敗
	/// </summary>
	/// <param name="error">Error.</param>
	public void OnRestoreTransactionsFailed(string error)
	{
	}

	/// <summary>
	/// 処理は不明
	/// </summary>
	/// <param name="purchaseEventArgs">Purchase event arguments.</param>
	public void OnProcessPurchase (UnityEngine.Purchasing.PurchaseEventArgs purchaseEventArgs)
	{
	}

	#endregion
	#region iMob

	/// <summary>
	/// インタースティシャルの表示
	/// </summary>
	public void DisplayInterstitial() {
		// Uses two rolls: the first decides whether any ad shows, and the second picks the network
		// by cumulative percentages. With InterstitialAdmob 60 and InterstitialAppLovin 30, rolls
		// 0-59 show AdMob, 60-89 show AppLovin and 90-99 show nothing.
		if (UnityEngine.Random.Range(0, 100) < ServerDate.InterstitialProbability) {
			int rand = UnityEngine.Random.Range(0, 100);
			if(rand < ServerDate.InterstitialAdmob) {
				GoogleMobileShowInterstitial.ShowInterstitial();
				return;
			} else {
				rand -= ServerDate.InterstitialAdmob;
				if(rand < ServerDate.InterstitialAppLovin) {
					instance.AppLovinDisplayInterstitial();
					return;
				}
			}
		}
	}

	#endregion

	#region AppLovin

	/// <summary>
	/// AppLovinインタースティシャルの読み込み
	/// </summary>
	public void AppLovinRequestInterstitial()
	{
		// SDKの初期化を行う必要がある
		AppLovin.InitializeSdk();
		// This class requests the preload only from Init. AppLovinDisplayInterstitial shows an ad
		// only when one is ready.
		AppLovin.PreloadInterstitial();
	}

	/// <summary>
	/// AppLovinインタースティシャルの表示
	/// </summary>
	public void AppLovinDisplayInterstitial()
	{
		// See if one is preloaded. If it returns true, then it is ready for display.
		if(AppLovin.HasPreloadedInterstitial())
		{
			// Call show interstitial function to show it now.
			AppLovin.ShowInterstitial();
		}
	}

	#endregion

	/// <summary>
	/// フリーゲーム終了後の強制的にスロットのLobbyに飛ばす関数
	/// </summary>
	public void MoveSlotLobby(){
		// Only sets slotflag; no scene is loaded here.
		slotflag = true;
	}

	public void Rate()
	{
		// The rate flag is set before the store page opens.
		SaveData.RateFlag = true;
		OpenMarket();
	}
	// マーケットを開く
	public void OpenMarket(){
		// Opens the app's page through a market URI, which is handed to the Android store app.
		Application.OpenURL("market://details?id=com.obveza.casinoslotsfree");
	}


}
