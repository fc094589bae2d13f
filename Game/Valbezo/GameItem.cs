/*
 * Tracks how many of each named item the player owns, keeping the count in user settings under the
 * shop dictionary rather than in the object, and raising an event on every write. A separate
 * virtual save lets a count be changed or checked without touching the stored one.
 * GameItemInfoWithinShopEntry holds per-entry purchase options.
 */
namespace Valbezo
{
	public class GameItem : DependentElement
	{
		public GameItem(string name, bool consumable)
		{
			Name = name;
			Consumable = consumable;
		}
		
		public delegate void OwnedCountHasChangedEvent(GameItem item, int oldValue, int newValue);
		public event OwnedCountHasChangedEvent OwnedCountHasChanged;
		
		/// <summary>
		/// Decrements the stored count by one; a non-consumable item or a count of 0 or below
		/// returns false and leaves the count unchanged.
		/// </summary>
		public bool Use()
		{
			// only consumables can be used
			if ((!IsOwned) || (!Consumable))
			{
				return false;
			}
			OwnedCount--;
			return true;
		}
		public bool Give(int quantity)
		{
			// Adds the quantity as given, so a negative value lowers the count; the result is
			// always true.
			OwnedCount += quantity;
			return true;
		}
		public void SetOwnedCount(int quantity)
		{
			OwnedCount = quantity;
		}

		/// <summary>
		/// Works on the virtual save only. With no entry yet it starts from the real count, e.g.
		/// owned 2 plus 3 writes 5, and later calls add to that saved 5.
		/// </summary>
		public void VirtuallyGive(int quantity, VirtualShopSave save)
		{
			int count;
			if (!save.GetEntry(Game.EEnvDict.Shop, Name, out count))
			{
				count = OwnedCount + quantity;
			}
			else
			{
				count += quantity;
			}
			save.SetEntry(Game.EEnvDict.Shop, Name, count);
		}

		public bool IsVirtuallyOwned(VirtualShopSave virtualSave)
		{
			int count;
			if (!virtualSave.GetEntry(Game.EEnvDict.Shop, Name, out count))
			{
				count = OwnedCount;
			}
			return count > 0;
		}
		public int OwnedCount
		{
			get
			{
				int value;
				if (Game.UserSettings.Instance.GetStoredValue(Game.EEnvDict.Shop, Name, out value))
				{
					return value;
				}
				return 0;
			}
			
			set
			{
				// Reads the old value first so the event can report both values; a missing key
				// counts as 0.
				int oldOwnedCount;
				if(!Game.UserSettings.Instance.GetStoredValue(Game.EEnvDict.Shop, Name, out oldOwnedCount))
				{
					oldOwnedCount = 0;
				}
				Game.UserSettings.Instance.SetStoredValue(Game.EEnvDict.Shop, Name, value);
				if (OwnedCountHasChanged != null)
				{
					OwnedCountHasChanged(this, oldOwnedCount, value);
				}
			}
		}
		
		public bool IsOwned
		{
			get { return OwnedCount > 0; }
		}
		
		public string Name
		{
			get; private set;
		}
		
		public bool Consumable
		{
			get; private set;
		}

		public bool NonConsumableAndOwned
		{
			get { return !Consumable && IsOwned; }
		}
	}
	
	public class GameItemInfoWithinShopEntry
	{
		public GameItemInfoWithinShopEntry(bool ignoreGameplayDependencies, int count, bool takePromoIntoAccount)
		{
			IgnoreGameplayDependencies = ignoreGameplayDependencies;
			TakePromoIntoAccount = takePromoIntoAccount;
			Quantity = count;
		}
		
		public GameItemInfoWithinShopEntry(GameItemInfoWithinShopEntry copy)
		{
			IgnoreGameplayDependencies = copy.IgnoreGameplayDependencies;
			TakePromoIntoAccount = copy.TakePromoIntoAccount;
			Quantity = copy.Quantity;
		}
		
		public int Quantity
		{
			get; private set;
		}
		public bool IgnoreGameplayDependencies
		{
			get; private set;
		}

		public bool TakePromoIntoAccount
		{
			get; private set;
		}
	}
}
