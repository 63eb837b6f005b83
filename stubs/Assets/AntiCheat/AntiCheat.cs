// Stand-in for the Anti-Cheat Toolkit asset: the game only names its namespaces in using directives.
namespace CodeStage.AntiCheat.ObscuredTypes
{
}

namespace CodeStage.AntiCheat.Storage
{
}
