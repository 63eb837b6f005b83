using System;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Rewarded video through AdMob, which mediates the video networks. A video is loaded when this
/// wakes and again after each one closes. Show plays it (or plays it once a pending load finishes);
/// when the video pays its reward, the action set by SetAction is called.
/// </summary>
public class AdmobVideoMediationManager : MonoBehaviour {

	// 広告ユニットID
	[SerializeField]
	private string rewardVideoId;

	// リワード動画広告
	private RewardedAd rewardedAd;

	// 報酬時に呼ぶ処理
	private Action rewardAction;

	private bool loading;
	private bool showWhenLoaded;

	void Awake () {
		RequestVideo();
	}

	// 動画を生成して読み込む
	private void RequestVideo()
	{
		loading = true;
		rewardedAd = new RewardedAd(rewardVideoId);
		rewardedAd.OnAdLoaded += HandleVideoLoaded;
		rewardedAd.OnAdFailedToLoad += HandleVideoFailedToLoad;
		rewardedAd.OnUserEarnedReward += HandleVideoRewarded;
		rewardedAd.OnAdClosed += HandleVideoClosed;
		rewardedAd.LoadAd(new AdRequest.Builder().AddTestDevice("SIMULATOR").Build());
	}

	public void SetAction(Action action)
	{
		rewardAction = action;
	}

	public void Show()
	{
		if (rewardedAd.IsLoaded()) {
			rewardedAd.Show();
			return;
		}
		// Not loaded yet: play as soon as a load finishes, starting one if none is running.
		showWhenLoaded = true;
		if (!loading) RequestVideo();
	}

	#region RewardedAd callback handlers

	void HandleVideoLoaded(object sender, EventArgs args)
	{
		loading = false;
		if (showWhenLoaded) {
			showWhenLoaded = false;
			rewardedAd.Show();
		}
	}

	void HandleVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		loading = false;
		showWhenLoaded = false;
		print("HandleVideoFailedToLoad event received with message: " + args.Message);
	}

	void HandleVideoRewarded(object sender, Reward args)
	{
		if (rewardAction != null) rewardAction();
	}

	void HandleVideoClosed(object sender, EventArgs args)
	{
		RequestVideo();
	}

	#endregion
}
