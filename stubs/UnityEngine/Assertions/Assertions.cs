// Stands in for Unity's UnityEngine.Assertions namespace. The game imports it but calls none of
// its members, so only the namespace is declared.
namespace UnityEngine.Assertions
{
}
