/*
 * Contract every shop rule implements: a real check, a check against a hypothetical save, an
 * integrity check and a gameplay flag.
 */
namespace Valbezo
{
    public abstract class Dependency
    {
        public abstract bool IsDependencySatisfied();
        public abstract bool IsDependencyVirtuallySatisfied(Valbezo.VirtualShopSave virtualSave);
        public abstract bool CheckIntegrity();

        public abstract bool IsGameplayDependency { get; }
    }
}
