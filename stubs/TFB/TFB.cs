// Stand-in for the TFB namespace (an asset-store package that RotateSample imports); nothing of it is called.
namespace TFB
{
    /// <summary>Namespace marker: RotateSample's `using TFB;` needs the namespace to exist.</summary>
    internal static class TFBNamespace { }
}
