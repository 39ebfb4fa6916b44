// Stands in for Unity's UnityEngine.Networking namespace. The game imports it but uses none of
// its types (downloads go through WWW), so only the namespace is declared.
namespace UnityEngine.Networking
{
}
