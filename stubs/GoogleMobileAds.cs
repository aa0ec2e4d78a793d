// Stand-in for the ad service (not the service): a banner that is shown or hidden; no ad is fetched.
namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        /// <summary>Whether a banner is on the screen, for the host to show.</summary>
        public static bool Showing { get; private set; }

        public BannerView(string adUnitId, AdSize size, AdPosition position) { }

        public void LoadAd(AdRequest request) { }
        public void Show() => Showing = true;
        public void Hide() => Showing = false;
    }
}
