// Stand-in for the game's AdMob interstitial wrapper: no ad ever loads.
using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace AlleTro
{
    public class AdMobAds
    {
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
#pragma warning disable 67 // raised only for a loaded ad
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning restore 67

        /// <summary>
        /// adUnitId is ignored here, while a real AdMob interstitial is created for the ad unit it
        /// is given.
        /// </summary>
        public static AdMobAds Create(string adUnitId) { return new AdMobAds(); }

        public void requestAdmobAd()
        {
            Debug.Log("AdMob: no ad to load");
            if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs());
        }

        public void showAdmobAd() { Debug.Log("AdMob: no ad to show"); }
        public void destroyAdMobAd() { Debug.Log("AdMob: ad destroyed"); }
    }
}
