// Stand-in for the Facebook SDK's Facebook.MiniJSON namespace: the game imports it and uses
// nothing from it, and a namespace exists only when it holds a type.
namespace Facebook.MiniJSON
{
    internal static class FacebookMiniJSONNamespacePlaceholder
    {
    }
}
