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
        /// <summary>Runs the routine on the main controller (the plug-in manager is no behaviour of its own).</summary>
        public UnityEngine.Coroutine StartCoroutine(IEnumerator routine)
        {
            return CocoMainController.Instance.StartCoroutine(routine);
        }

        /// <summary>
        /// Asks the device for the permission, showing the rationale; this machine has no permission
        /// system, so it is granted at once.
        /// </summary>
        public IEnumerator RequestPermission(string permission, string rationale, Action<bool> callback)
        {
            callback(true);
            yield break;
        }
    }
}
