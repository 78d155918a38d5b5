using System;
using System.Collections;
using TabTale;

namespace ZenmeNia
{
    /// <summary>
    /// Stand-in for the ad service (not rebuilt): no rewarded ad is ever ready and an interstitial
    /// returns at once.
    /// </summary>
    public class CocoAdsControl
    {
        public class RewardedAds
        {
            public bool IsAdReady()
            {
                return false;
            }
        }

        public RewardedAds rewardedAds { get; } = new RewardedAds();

        public IEnumerator showInterstitial(ApplicationLocation location, Action onClosed = null)
        {
            onClosed?.Invoke();
            yield break;
        }
    }

    /// <summary>The device plug-ins (photo album and the like); none is reachable here.</summary>
    public class CocoPluginManager
    {
    }
}
