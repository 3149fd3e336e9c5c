// Stand-in for Prime31's P31RestKit.TinyJSON namespace: five game files import it (AdBuddizController, AdXManager,
// AdXTracking, ApplifierController, BaseAdProvider) but use nothing from it. A namespace reaches the game's
// assembly only through a type in it, so it holds one empty internal class.
namespace P31RestKit.TinyJSON
{
    internal static class NamespaceMarker
    {
    }
}
