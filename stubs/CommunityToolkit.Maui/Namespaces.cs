// Namespaces of CommunityToolkit.Maui that the app imports without using a type from them; a
// namespace exists only with a type in it.
namespace CommunityToolkit.Maui.Alerts { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Storage { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Extensions { internal static class NamespaceMarker { } }
