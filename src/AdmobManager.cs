/*
 * Wraps the Google Mobile Ads banner and interstitial behind a singleton. The constructor copies
 * the ad-removal flag from DataManager, so that manager must exist first. Init then decides from
 * screen density and canvas scale whether a banner fits, and unless ads are removed it creates and
 * loads both ads. Every later show, hide or reload call checks the flag first, and the banner
 * calls also check noBanner, because the ad objects are never created in those cases.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

public class AdmobManager
{
    public static AdmobManager Instance => Singleton<AdmobManager>.Instance;

    public BannerView bannerView;
    private string bannerAdUnitId = "ADMOB_BANNER_UNIT_ID";
    private string interstitialAdUnitId = "ADMOB_INTERSTITIAL_UNIT_ID";
    private InterstitialAd interstitial;
    private AdRequest request;
    private bool adblk;
    private bool noBanner;

    public float canvasScale;

    public AdmobManager()
    {
        adblk = Singleton<DataManager>.Instance.adblk;
    }

    public void Init(float scale)
    {
        // Density is pixels per 160-dpi unit. At 480 dpi it is 3, so the 320×50 banner takes
        // 960×150 pixels, which fits a scale of 1 but not 0.9.
        float density = Screen.dpi / 160f;

        canvasScale = scale;
        if ((320 * density) > (1000 * scale) || (50* density) > (150 * scale))
        {
            noBanner = true;
        }

        if (!adblk)
        {
            InitBannerView();
            InitInterstitial();
        }
    }

    private void InitBannerView()
    {
        if (!noBanner)
        {
            bannerView = new BannerView(bannerAdUnitId, AdSize.Banner, AdPosition.Bottom);

            request = new AdRequest.Builder().Build();

            bannerView.LoadAd(request);

            // Loaded hidden so ShowBannerView can reveal it later without a new request.
            bannerView.Hide();
        }
    }

    private void InitInterstitial()
    {
        interstitial = new InterstitialAd(interstitialAdUnitId);
        request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    public void ShowBannerView()
    {
        if (!adblk && !noBanner)
        {
            bannerView.Show();
        }
    }

    public void HideBannerView()
    {
        if (!adblk && !noBanner)
        {
            bannerView.Hide();
        }
    }

    public void ShowInterstitial()
    {
        if (!adblk && interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

    public void LoadNewAdmob()//每次开始新游戏调用
    {
        if (!adblk)
        {
            interstitial.LoadAd(request);
        }
    }

    public void ShowAll()
    {
        if (!adblk)
        {
            if (interstitial.IsLoaded())
                interstitial.Show();
            if (!noBanner)
                bannerView.Show();
        }
    }

    public void HideAll()
    {
        if (!adblk)
        {
            if (!noBanner)
                bannerView.Hide();
            interstitial.Destroy();
        }
    }
}
