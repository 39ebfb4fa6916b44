// Namespace of the reward card kit, imported by RewardCardController. The kit's types that the
// game uses today are declared in the global namespace, so this declaration is what keeps the
// import valid.
namespace Kit
{
}
