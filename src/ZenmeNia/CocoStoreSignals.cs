using strange.extensions.signal.impl;

namespace ZenmeNia
{
    /// <summary>Raised when the purchase state of any store item changes.</summary>
    public class CocoStoreUpdateStateSignal : Signal
    {
    }

    /// <summary>Raised when rewarded-video unlocks change (watched, or cleared).</summary>
    public class UpdateRvStatusSignal : Signal
    {
    }
}
