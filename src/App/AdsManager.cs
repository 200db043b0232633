/*
 * Shows ads from Unity Monetization and AdMob, preferring Unity when its placement is ready and
 * falling back to AdMob otherwise. InitAds runs once; it starts both SDKs and preloads one AdMob
 * interstitial and one rewarded video, and each reloads itself when closed. A finished rewarded ad
 * from either network ends in HandleShowResult, which only sets runCallback. The next Update then
 * raises the reward events for the adType that ShowRewardedAd stored. Banners follow their own
 * path: ShowBanner creates and loads one, the Visible methods toggle it, and HideBanner destroys
 * it.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Monetization;

namespace App {
	public class AdsManager : MonoBehaviour {
		/// <summary>
		/// Set by ShowRewardedAd and read by Update when the reward is granted, so a second
		/// ShowRewardedAd call before that Update replaces the reward kind.
		/// </summary>
		private AdType adType;

		private BannerView bannerView;
		private InterstitialAd interstitial;
		private RewardBasedVideoAd rewardBasedVideo;

		private bool bannersLoaded = false;
		/// <summary>
		/// Makes InitAds a one-time call; later calls do nothing.
		/// </summary>
		private bool adsInitCalled = false;
		/// <summary>
		/// Set when a rewarded ad finishes and cleared by Update, so each finish grants the reward
		/// once.
		/// </summary>
		private bool runCallback = false;

		// Unity ID
		private string gameId = "YOUR_UNITY_GAME_ID";
		// Admob
		private string admobAppId = "YOUR_ADMOB_APP_ID";
		private string admobBannerId = "YOUR_ADMOB_BANNER_ID";
		private string admobInterstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";
		private string admobRewardedId = "YOUR_ADMOB_REWARDED_ID";
		
		/// <summary>
		/// The AdMob availability checks read interstitial and rewardedBasedVideo, which are first
		/// assigned through the requests made here.
		/// </summary>
		public void InitAds () {
			if(!adsInitCalled) {
				adsInitCalled = true;
				if (Monetization.isSupported) {
					Monetization.Initialize(gameId, false);
					MetaData gdprMetaData = new MetaData ("gdpr");
					gdprMetaData.Set ("consent", "true");
					Monetization.SetMetaData (gdprMetaData);
				}
				MobileAds.Initialize(admobAppId);
				RequestInterstitialAd ();
				RequestRewardBasedVideo ();
			}
		}

		//Funkcja odpownedzialna za stworzenie szablonu dla jednego z filmiku z reklama w nagrode
		private void RequestRewardBasedVideo() {
			AdRequest request = new AdRequest.Builder().Build();

			// The rewarded ad object is a shared instance that is reloaded after every close, so
			// handlers are removed before they are added to keep exactly one subscription each.
			rewardBasedVideo = RewardBasedVideoAd.Instance;
			rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
			rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
			rewardBasedVideo.LoadAd (request, admobRewardedId);
		}

		//Funkcja odpownedzialna za stworzenie szablonu dla jednego z filmiku z reklama
		private void RequestInterstitialAd() {
			// A new interstitial is built on every call; HandleOnAdClosed destroys the old one and
			// calls this again.
			interstitial = new InterstitialAd(admobInterstitialId);
			interstitial.OnAdClosed += HandleOnAdClosed;
			AdRequest request = new AdRequest.Builder().Build();
			interstitial.LoadAd(request);
		}

		public AdType GetAdType() {
			return adType;
		}
	
		public bool IsUnityAdAvailable()
		{
			return Monetization.IsReady("rewardedVideo");
		}

		public bool IsUnitySkippableAdAvailable()
		{
			return Monetization.IsReady("video");
		}

		public bool IsAdmobAdAvailable()
		{
			return rewardBasedVideo.IsLoaded();
		}

		public bool IsAdmobInterstitialAvailable()
		{
			return interstitial.IsLoaded();
		}

		public void ShowBanner () {
			// Each call builds a new bottom smart banner and replaces the previous reference.
			bannerView = new BannerView(admobBannerId, AdSize.SmartBanner, AdPosition.Bottom);
			bannerView.OnAdLoaded += HandleOnAdLoaded;
			bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
			
			AdRequest request = new AdRequest.Builder().Build();
			bannerView.LoadAd(request);
		}

		public void ShowBannerVisible () {
			if (bannerView != null) {
				bannerView.Show();
			}
		}

		public void HideBannerVisible () {
			if (bannerView != null) {
				bannerView.Hide();
			}
		}

		/// <summary>
		/// Unlike HideBannerVisible, this destroys the view, so showing a banner again needs
		/// ShowBanner.
		/// </summary>
		public void HideBanner () {
			if (bannerView != null) {
				bannerView.Hide();
				bannerView.Destroy();
			}
		}

		/// <summary>
		/// If neither the Unity "video" placement nor the interstitial is ready, nothing is shown
		/// and no event is raised.
		/// </summary>
		public void ShowGameplayAd () {
			if (IsUnitySkippableAdAvailable ()) {
				ShowAdPlacementContent placement = null;
				placement = Monetization.GetPlacementContent ("video") as ShowAdPlacementContent;

				if (placement != null)  {
					placement.Show ();
				}
			} else if (IsAdmobInterstitialAvailable ()) {
				interstitial.Show ();
			}
		}

		public bool IsRewardedAdAvailable() {
			return IsUnityAdAvailable () || IsAdmobAdAvailable ();
		}

		public bool IsInterstitialAdAvailable() {
			return IsUnitySkippableAdAvailable () || IsAdmobInterstitialAvailable ();
		}

		//Funkcja odpowiedzialna za sprawdzenie czy jest jakikolwiek dostepny filmik z Unity albo Admob, a następnie pokazuje go albo ogłasza ze nie ma nic dostepnego
		public void ShowRewardedAd (AdType adType) {
			// The kind is stored before anything is shown, because the reward is granted later in
			// Update.
			this.adType = adType;

			// UNITY
			if (IsUnityAdAvailable()) {
				// The Unity result arrives through finishCallback; the AdMob result arrives
				// through HandleRewardBasedVideoRewarded. Both reach HandleShowResult.
				var options = new ShowAdCallbacks ();
				options.finishCallback = HandleShowResult;

				ShowAdPlacementContent placement = null;
				placement = Monetization.GetPlacementContent("rewardedVideo") as ShowAdPlacementContent;

				if (placement != null)  {
					placement.Show(options);
				}
			// ADMOB
			} else if (IsAdmobAdAvailable ()) {
				rewardBasedVideo.Show ();
			} else {
				// Raised right away when neither network has a rewarded ad ready.
				EventManager.TriggerEvent ("RewardedAdFailed");
			}
		}

		/// <summary>
		/// Example: ShowRewardedAd(AdType.SizeUpMission) ends in Finished, so the next Update
		/// raises MissionUnlocked, then RewardedAdFinished, and saves PlayerPrefs. Diamonds and
		/// Rewind only log before RewardedAdFinished.
		/// </summary>
		void Update() {
			if(runCallback) {
				runCallback = false;
				Debug.Log("The ad was successfully shown. Reward.");
				if(adType == AdType.Diamonds) {
					Debug.Log("HandleShowResult for Diamonds");
				} 
				if(adType == AdType.Rewind) {
					Debug.Log("HandleShowResult for Rewind");
				}
				if(adType == AdType.PerfectTargetMission) {
					Debug.Log("HandleShowResult for PerfectTargetMission");
					EventManager.TriggerEvent("MissionUnlocked");
				} 
				if(adType == AdType.SizeUpMission) {
					Debug.Log("HandleShowResult for SizeUpMission");
					EventManager.TriggerEvent("MissionUnlocked");
				}
				if(adType == AdType.GameScoreCountMission) {
					Debug.Log("HandleShowResult for GameScoreCountMission");
					EventManager.TriggerEvent("MissionUnlocked");
				}
				
				EventManager.TriggerEvent ("RewardedAdFinished");
				PlayerPrefs.Save ();
			}
		}
		
		/// <summary>
		/// A skipped ad grants nothing and raises no event, while a failed ad raises
		/// RewardedAdFailed.
		/// </summary>
		void HandleShowResult(ShowResult result) {
			switch (result) {
				case ShowResult.Finished:
					runCallback = true;
					break;
				case ShowResult.Skipped:
					Debug.LogWarning("The ad was skipped before reaching the end. Don't reward.");
					break;
				case ShowResult.Failed:
					Debug.LogError("The ad failed to be shown.");
					EventManager.TriggerEvent ("RewardedAdFailed");
					break;
			}
		}

		/// <summary>
		/// Raises BannerLoaded once the AdMob banner has loaded.
		/// </summary>
		public void HandleOnAdLoaded(object sender, EventArgs args) {
			bannersLoaded = true;
			EventManager.TriggerEvent ("BannerLoaded");
		}

		public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		}

		/// <summary>
		/// The closed interstitial is replaced by a freshly loaded one, so
		/// IsAdmobInterstitialAvailable can become true again.
		/// </summary>
		public void HandleOnAdClosed(object sender, EventArgs args) {
			interstitial.Destroy ();
			RequestInterstitialAd ();
		}

		public void HandleRewardBasedVideoClosed(object sender, EventArgs args) {
			RequestRewardBasedVideo ();
		}

		/// <summary>
		/// The AdMob reward is mapped to Finished, so both networks share one reward path.
		/// </summary>
		public void HandleRewardBasedVideoRewarded(object sender, Reward args) {
			HandleShowResult(ShowResult.Finished);
		}
	}
}
