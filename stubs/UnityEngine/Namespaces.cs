// Stand-in for Unity namespaces the game only imports with `using`. A namespace needs one type
// to be seen from another assembly, hence the internal markers.
namespace UnityEngine.Serialization
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.UI.Extensions
{
    internal static class NamespaceMarker { }
}
