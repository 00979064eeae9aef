using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

public class AdmobManager
{
    public static AdmobManager Instance => Singleton<AdmobManager>.Instance;

    public BannerView bannerView;
    private string adUnitId_b = "ADMOB_BANNER_UNIT_ID";
    private string adUnitId_i = "ADMOB_INTERSTITIAL_UNIT_ID";
    private InterstitialAd interstitial;
    private AdRequest request;
    private bool adblk;
    private bool banner;

    public float width;

    public AdmobManager()
    {
        adblk = Singleton<DataManager>.Instance.adblk;
    }

    public void Init(float scale)
    {
        float actualScreenHeight = Screen.dpi / (160f / 1.0f);

        width = scale;
        if ((320 * actualScreenHeight) > (1000 * scale) || (50* actualScreenHeight) > (150 * scale))
        {
            banner = true;
        }

        if (!adblk)
        {
            InitBannerView();
            InitInterstitial();
        }
    }

    private void InitBannerView()
    {
        if (!banner)
        {
            bannerView = new BannerView(adUnitId_b, AdSize.Banner, AdPosition.Bottom);

            request = new AdRequest.Builder().Build();

            bannerView.LoadAd(request);

            bannerView.Hide();
        }
    }

    private void InitInterstitial()
    {
        interstitial = new InterstitialAd(adUnitId_i);
        request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    public void ShowBannerView()
    {
        if (!adblk && !banner)
        {
            bannerView.Show();
        }
    }

    public void HideBannerView()
    {
        if (!adblk && !banner)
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
            if (!banner)
                bannerView.Show();
        }
    }

    public void HideAll()
    {
        if (!adblk)
        {
            if (!banner)
                bannerView.Hide();
            interstitial.Destroy();
        }
    }
}
