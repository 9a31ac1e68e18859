/*
 * Shows Google Mobile Ads banner and interstitial ads and ties the interstitial to the end of a
 * game. Start creates a bottom banner and loads one interstitial, and ShowInterstitial either
 * shows that ad or opens the finish menu at once. While the interstitial is open, the open and
 * close handlers hide and restore the banner and pause and resume music, and closing loads the
 * next interstitial.
 */
using System;
 
using GoogleMobileAds.Api;
using UnityEngine;

public class AdvertisingManager : Singleton<AdvertisingManager>
{
    [SerializeField] private string bannerId;
    [SerializeField] private string interstitialId;

    private BannerView bannerView;
    private InterstitialAd interstitial;

    void Start()
    {
        RequestBanner();
        RequestInterstitial();
    }

    private void RequestBanner()
    {
        bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
    }

    private void RequestInterstitial()
    {
        interstitial = new InterstitialAd(interstitialId);
        interstitial.OnAdOpening += HandleInterstitialOpened;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    public void ShowInterstitial()
    {
        // When no ad has loaded yet, the finish menu opens at once, so the player reaches it
        // either way.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            Singleton<GUIManager>.Instance.EnableFinishMenu();
        }
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        if (bannerView != null)
        {
            bannerView.Hide();
        }

        if (SaveManager.audioEnabled == 1)
        {
            Singleton<AudioManager>.Instance.musicPlayer.Stop();
        }
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        if (bannerView != null)
        {
            bannerView.Show();
        }

        // Loads a new interstitial with fresh handlers so the next ShowInterstitial has one to
        // show.
        RequestInterstitial();

        Singleton<GUIManager>.Instance.EnableFinishMenu();

        if (SaveManager.audioEnabled == 1)
        {
            Singleton<AudioManager>.Instance.musicPlayer.Play();
        }
    }
}
