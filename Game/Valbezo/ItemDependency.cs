/*
 * Shop rule that holds when a named game item is owned, either really or in a hypothetical save.
 * The item is looked up through Shop.Instance at every call, and a name the shop does not know
 * never satisfies the rule.
 */
namespace Valbezo
{
	public class ItemDependency : Valbezo.Dependency
	{
		private string _itemName;

		public ItemDependency(string itemName)
		{
			_itemName = itemName;
		}

		public override bool IsDependencySatisfied()
		{
			GameItem gameItem = Valbezo.Shop.Instance.GetGameItem(_itemName);
			return gameItem != null && gameItem.IsOwned;
		}

		public override bool IsDependencyVirtuallySatisfied(Valbezo.VirtualShopSave virtualSave)
		{
			GameItem gameItem = Valbezo.Shop.Instance.GetGameItem(_itemName);
			return gameItem != null && gameItem.IsVirtuallyOwned(virtualSave);
		}

		/// <summary>
		/// Fails and logs an error when the name matches no shop item. A consumable target only
		/// draws a warning and still passes.
		/// </summary>
		public override bool CheckIntegrity()
		{
			GameItem gameItem = Valbezo.Shop.Instance.GetGameItem(_itemName);
			if (gameItem == null)
			{
				Valbezo.ValbezoDebug.LogError("[Shop] An item dependency has been created on an undefined item : " + _itemName);
				return false;
			}
			if (gameItem.Consumable)
			{
				Valbezo.ValbezoDebug.LogWarning("[Shop] A dependency has been created on " + gameItem.Name + " which is a consumable... It is probably an error.");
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
