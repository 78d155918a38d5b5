// Stand-in for publisher SDK namespaces that the game's files only import (TabTale.Services, TabTale.Plugins.Ads).
namespace TabTale.Services
{
    internal static class NamespaceMarker
    {
    }
}

namespace TabTale.Plugins.Ads
{
    internal static class NamespaceMarker
    {
    }
}
