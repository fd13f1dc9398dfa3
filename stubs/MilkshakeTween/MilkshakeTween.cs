// Stand-in for the MilkshakeTween namespace, which the game only imports.
namespace MilkshakeTween
{
    // Keeps the namespace present in the built library.
    internal static class NamespaceMarker
    {
    }
}
