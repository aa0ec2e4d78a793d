/*
 * Creates one persistent top banner ad at startup, loads it hidden, and publishes itself through
 * the static Instance so other code can show or hide the banner.
 */
using GoogleMobileAds;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    
    private BannerView bannerView;
    public string bannerID = "ca-app-pub-0000000000000000/0000000000";
    
	// Use this for initialization
	protected void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        
        bannerView = new BannerView(bannerID, AdSize.Banner, AdPosition.Top);
        var request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        // Starts hidden, so the banner appears only after ShowBanner is called.
        bannerView.Hide();
    }
    

    public static AdManager Instance { get; set; }

    public void ShowBanner()
    {
        bannerView.Show();
    }
    
    public void HideBanner()
    {
        bannerView.Hide();
    }
    
}
