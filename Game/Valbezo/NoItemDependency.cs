/*
 * Inverse of the item rule: it holds when the named item is not owned, really or in a hypothetical
 * save. The item is looked up through Shop.Instance at every call.
 */
namespace Valbezo
{
	public class NoItemDependency : Valbezo.Dependency
	{
		private string _itemName;

        public NoItemDependency(string itemName)
        {
            _itemName = itemName;
        }

        /// <summary>
        /// An unknown item name counts as not owned, so the rule holds. Only CheckIntegrity reports
        /// such a name.
        /// </summary>
        public override bool IsDependencySatisfied()
        {
            GameItem gameItem = Valbezo.Shop.Instance.GetGameItem(_itemName);
            return (gameItem == null || !gameItem.IsOwned);
        }

        public override bool IsDependencyVirtuallySatisfied(Valbezo.VirtualShopSave virtualSave)
        {
            GameItem gameItem = Valbezo.Shop.Instance.GetGameItem(_itemName);
            return (gameItem == null || !gameItem.IsVirtuallyOwned(virtualSave));
        }

        /// <summary>
        /// Fails and logs an error for an undefined item, so
        /// DependentElement.CheckDependencyIntegrity can drop the rule. A consumable target only
        /// warns and still passes.
        /// </summary>
        public override bool CheckIntegrity()
        {
            GameItem gameItem = Valbezo.Shop.Instance.GetGameItem(_itemName);
            if (gameItem == null)
            {
                Valbezo.ValbezoDebug.LogError("[Shop] An no-item dependency has been created on an undefined item : " + _itemName);
                return false;
            }
            if (gameItem.Consumable)
            {
                Valbezo.ValbezoDebug.LogWarning("[Shop] A no-dependency has been created on " + gameItem.Name + " which is a consumable... It is probably an error.");
            }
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
