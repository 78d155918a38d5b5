// Stand-in for outside namespaces that the game's files only import (`using`) and never call into: one placeholder type each.
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace HutongGames.PlayMaker { internal static class NamespaceMarker { } }
namespace SmartLocalization { internal static class NamespaceMarker { } }
namespace SplashTheme { internal static class NamespaceMarker { } }
namespace Stores { internal static class NamespaceMarker { } }
namespace UI { internal static class NamespaceMarker { } }
namespace Tweens { internal static class NamespaceMarker { } }
namespace RepairShopUtil { internal static class NamespaceMarker { } }
namespace RecordingStudioUtil { internal static class NamespaceMarker { } }
namespace UnityEngine.Serialization { internal static class NamespaceMarker { } }
