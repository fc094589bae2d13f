/*
 * Shop rule that holds whenever Ads.IsEnable is true. It ignores any hypothetical save, always
 * passes its integrity check and never counts as a gameplay rule.
 */
namespace Valbezo
{
    public class AddsDependency : Valbezo.Dependency
    {
        public override bool IsDependencySatisfied()
        {
            return Ads.IsEnable;
        }

        public override bool IsDependencyVirtuallySatisfied(Valbezo.VirtualShopSave virtualSave)
        {
            return (Ads.IsEnable);
        }

        public override bool CheckIntegrity()
        {
            return true;
        }

        public override bool IsGameplayDependency
        {
            get
            {
                return false;
            }
        }
    }
}
