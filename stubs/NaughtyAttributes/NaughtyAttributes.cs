// Stand-in for the NaughtyAttributes asset (inspector attributes): src only names the namespace in using lines,
// so it holds nothing but this marker, which gives the namespace a type.
namespace NaughtyAttributes
{
    internal static class NamespaceMarker
    {
    }
}
