// Stand-in for Google's mobile ads SDK: no ads are fetched. A loaded interstitial's Show raises
// opening, then closed, at once; the banner records whether it is shown.
using System;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public readonly string adUnitId;
        public bool shown;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { shown = true; }
        public void Show() { shown = true; }
        public void Hide() { shown = false; }
    }

    public class InterstitialAd
    {
        public static int shownCount;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            loaded = false;
            shownCount++;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
