using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

public class Admob : MonoBehaviour {
    private InterstitialAd interstitial;
    private AdRequest requestInterstitial;
    
    void Start() {
        DontDestroyOnLoad(gameObject);
        RequestBanner();
        RequestInterstitial();
    }

    void Update() {
    }

    private void RequestBanner()
    {
        string adUnitId = 
        #if UNITY_IOS
            "YOUR_BANNER_AD_UNIT_ID";
        #else
            "YOUR_BANNER_AD_UNIT_ID";
        #endif
        BannerView bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
        bannerView.LoadAd(request);
    }

    private void RequestInterstitial()
    {
        string adUnitId = 
        #if UNITY_IOS
            "YOUR_INTERSTITIAL_AD_UNIT_ID";
        #else
            "YOUR_INTERSTITIAL_AD_UNIT_ID";
        #endif
        interstitial = new InterstitialAd(adUnitId);
        requestInterstitial = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
        interstitial.LoadAd(requestInterstitial);
        interstitial.AdClosed += HandleAdClosed;
    }

    public void HandleAdClosed(object sender, EventArgs args)
    { 
        interstitial.LoadAd(requestInterstitial);
    }

    public bool GameOver() 
    { 
        if (interstitial != null && interstitial.IsLoaded()) 
        {     
            interstitial.Show();
            return true;
        }
        return false;
    }

    IEnumerator WaitAndShowAd(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        
        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }
}
