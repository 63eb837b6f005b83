/*
 * Wraps one Google Mobile Ads interstitial behind a static instance. Awake stores the component in
 * that static field and at once builds an ad and starts loading it, so the static ShowInterstitial
 * can only work after some instance's Awake has run. showInterstialAd throws away the current ad
 * object and loads a new one in its place. Every ad event handler only prints its own name.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GoogleMobileAds.Api;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;
using JALNEDOR.Esccapement;

public class GoogleMobileShowInterstitial :MonoBehaviour {
	private const int DisplayPercent = 20;
	private const int DisplayPercentIsPurchase = 0;

	// 広告ユニットID
	[SerializeField]
	private string interStitialId;

	// 広告ユニットID
	[SerializeField]
	private string interStitialId_iOS;

	// インステ広告
	private InterstitialAd interstitial;

	/// <summary>
	/// Whichever component ran Awake last is the one ShowInterstitial reaches through this field.
	/// </summary>
	static GoogleMobileShowInterstitial instance;
    // Use this for initialization
    void Awake () {
		instance = this;
		RequestInterstitial();

	}

	// インステーシャル広告を生成
	private void RequestInterstitial()
	{
		// 広告ユニットIDを渡して、インステーシャルを生成。
		interstitial = new InterstitialAd(interStitialId);

		// 広告の状態をハンドリングするイベントをセット
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		// Each new ad object gets its own handler subscriptions, so a reload must subscribe them
		// again, which this method does every time.
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdOpening += HandleInterstitialOpened;
		interstitial.OnAdClosed += HandleInterstitialClosed;
		interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

		// インスリクエストを開始
		interstitial.LoadAd(createAdRequest());
	}

	//アドビディオをリクエスト
	private AdRequest createAdRequest()
	{
        // 広告リクエストを作って返す
        AdRequest.Builder requestBuilder = new AdRequest.Builder ();
		// The request is built with the string "SIMULATOR" added as a test device.
		return requestBuilder.AddTestDevice("SIMULATOR").Build();
	}

	/// <summary>
	/// Builds and loads a new ad object, replacing the current one, which is destroyed first.
	/// </summary>
	public void showInterstialAd(string parcentage)
	{
		// The old ad is destroyed before RequestInterstitial overwrites the field with a new one.
		interstitial.Destroy();
		RequestInterstitial();
	}

	public static void ShowInterstitial()
	{
		// Nothing here checks whether OnAdLoaded has fired; the handlers below only log.
		instance.interstitial.Show();
	}

		
	#region Interstitial callback handlers

	/// <summary>
	/// The handlers only log through print, and none of them starts a reload.
	/// </summary>
	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
		print("HandleInterstitialLoaded event received.");
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleInterstitialFailedToLoad event received with message: "
			+ args.Message);
	}

	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
		print("HandleInterstitialOpened event received");
	}

	void HandleInterstitialClosing(object sender, EventArgs args)
	{
		print("HandleInterstitialClosing event received");
	}

	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		print("HandleInterstitialClosed event received");
	}

	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
		print("HandleInterstitialLeftApplication event received");
	}

	#endregion
}
