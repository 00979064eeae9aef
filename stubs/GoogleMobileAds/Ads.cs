/*
 * Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): the members the game calls. It
 * serves no ads: loading marks an ad loaded, and showing or hiding one prints a line, so a user
 * sees where an ad would be.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class BannerView
    {
        private AdPosition position;
        private bool loaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public void Show()
        {
            Console.WriteLine("ad: banner shown at the " + position.ToString().ToLower() + (loaded ? "" : " (not loaded)"));
        }

        public void Hide()
        {
            Console.WriteLine("ad: banner hidden");
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // An interstitial shows once; it has to be loaded again.
        public void Show()
        {
            Console.WriteLine("ad: interstitial shown");
            loaded = false;
        }

        public void Destroy()
        {
            loaded = false;
        }
    }
}
