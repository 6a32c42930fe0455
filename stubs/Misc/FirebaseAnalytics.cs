// Stand-in for the Firebase SDK's Firebase.Analytics namespace: the game imports it and uses
// nothing from it, and a namespace exists only when it holds a type.
namespace Firebase.Analytics
{
    internal static class FirebaseAnalyticsNamespacePlaceholder
    {
    }
}
