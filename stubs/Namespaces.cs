// Stand-in for outside libraries that the scripts name only in `using` lines (MagicTower, WWUtil) and use nothing of:
// their empty namespaces, compiled into Assembly-CSharp (src/Assembly-CSharp.csproj) so that those lines resolve.
namespace MagicTower { }
namespace WWUtil { }
