// Stand-in for the publisher SDK's location results and signals (TabTale.Publishing.LocationResult, TabTale.LocationShownSignal/LocationClosedSignal).
using strange.extensions.signal.impl;

namespace TabTale.Publishing
{
    /// <summary>What happened at a location: which one, and whether something was shown there.</summary>
    public class LocationResult
    {
        public ApplicationLocation location;
        public bool success;
        public bool sourceAssigned;
    }
}

namespace TabTale
{
    /// <summary>Dispatched when something (an ad, a popup) starts showing at a location.</summary>
    public class LocationShownSignal : Signal<Publishing.LocationResult>
    {
    }

    /// <summary>Dispatched when what showed at a location has closed.</summary>
    public class LocationClosedSignal : Signal<Publishing.LocationResult>
    {
    }
}
