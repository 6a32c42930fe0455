// Stand-in for the engine's (Unity's) UI namespace, UnityEngine.UI: the game imports it and uses
// nothing from it, and a namespace exists only when it holds a type.
namespace UnityEngine.UI
{
    internal static class UnityEngineUINamespacePlaceholder
    {
    }
}
