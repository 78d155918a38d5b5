// Stand-in for the publisher SDK's rewarded-ad signals and their element data (TabTale.RequestRewardedAdsSignal,
// TabTale.RewardedAdResultSignal, TabTale.GameElementData).
using strange.extensions.signal.impl;

namespace TabTale
{
    public enum GameElementType
    {
        State
    }

    /// <summary>What a rewarded ad is watched for: the element's type, the place's key and the amount.</summary>
    public class GameElementData
    {
        public GameElementType type;
        public string key;
        public int value;

        public GameElementData(GameElementType type, string key, int value)
        {
            this.type = type;
            this.key = key;
            this.value = value;
        }
    }

    /// <summary>Asks the ad service to show a rewarded ad for the element.</summary>
    public class RequestRewardedAdsSignal : Signal<GameElementData>
    {
    }

    /// <summary>Whether the rewarded ad for the element was watched to the end.</summary>
    public class RewardedAdResultSignal : Signal<bool, GameElementData>
    {
    }
}
