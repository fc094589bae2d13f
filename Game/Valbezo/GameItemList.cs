/*
 * The game items of one shop entry, in the order they were added, each with its quantity and
 * flags (GameItemInfoWithinShopEntry). Giving the entry N times gives every item N times its
 * quantity, doubled or more by an active quantity promo for the items that take promos into
 * account. The dependencies of the items are tested against a hypothetical save, skipping the
 * gameplay ones for the items that ignore them. SomethingHasChanged fires when the owned count of
 * one of the items changes or when the list itself changes.
 */
using System.Collections;
using System.Collections.Generic;

namespace Valbezo
{
    public class GameItemList : IEnumerable<GameItem>
    {
        private List<GameItem> _items = new List<GameItem>();
        private Dictionary<GameItem, GameItemInfoWithinShopEntry> _infos = new Dictionary<GameItem, GameItemInfoWithinShopEntry>();

        public event System.Action SomethingHasChanged;

        public GameItemList()
        {
        }

        /// <summary>
        /// One unit of the item, taking promos into account and keeping its gameplay dependencies.
        /// </summary>
        public void AddGameItem(GameItem item)
        {
            AddGameItem(item, false, 1, true);
        }

        /// <summary>
        /// An item added twice keeps its first flags and gets the sum of the quantities.
        /// </summary>
        public void AddGameItem(GameItem item, bool ignoreGameplayDependencies, int quantity, bool takePromoIntoAccount)
        {
            if (item == null)
            {
                ValbezoDebug.LogError("[Shop] Trying to add a null game item to a shop entry.");
                return;
            }

            GameItemInfoWithinShopEntry info;
            if (_infos.TryGetValue(item, out info))
            {
                _infos[item] = new GameItemInfoWithinShopEntry(info.IgnoreGameplayDependencies, info.Quantity + quantity, info.TakePromoIntoAccount);
            }
            else
            {
                _items.Add(item);
                _infos.Add(item, new GameItemInfoWithinShopEntry(ignoreGameplayDependencies, quantity, takePromoIntoAccount));
                item.OwnedCountHasChanged += OnOwnedCountHasChanged;
            }
            RaiseSomethingHasChanged();
        }

        public GameItem GetGameItem(string name)
        {
            foreach (GameItem item in _items)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        public bool RemoveItem(string name)
        {
            return RemoveItem(GetGameItem(name));
        }

        public bool RemoveItem(GameItem item)
        {
            if (item == null || !_infos.Remove(item))
            {
                return false;
            }
            _items.Remove(item);
            item.OwnedCountHasChanged -= OnOwnedCountHasChanged;
            RaiseSomethingHasChanged();
            return true;
        }

        public GameItemInfoWithinShopEntry this[int index]
        {
            get { return _infos[_items[index]]; }
        }

        public GameItemInfoWithinShopEntry this[GameItem item]
        {
            get { return _infos[item]; }
        }

        /// <summary>
        /// Gives every item quantity times its count within the entry.
        /// </summary>
        public bool Give(int quantity, QuantityPromo quantityPromo)
        {
            bool given = true;
            foreach (GameItem item in _items.ToArray())
            {
                given &= item.Give(CountToGive(item, quantity, quantityPromo));
            }
            return given;
        }

        /// <summary>
        /// Records in the hypothetical save what Give would give.
        /// </summary>
        public void VirtuallyGive(VirtualShopSave save, int quantity, QuantityPromo quantityPromo)
        {
            foreach (GameItem item in _items)
            {
                item.VirtuallyGive(CountToGive(item, quantity, quantityPromo), save);
            }
        }

        public bool DependenciesAreVirtuallySatisfied(VirtualShopSave save)
        {
            foreach (GameItem item in _items)
            {
                bool ignoreGameplay = _infos[item].IgnoreGameplayDependencies;
                foreach (Dependency dependency in item.Dependencies)
                {
                    if (ignoreGameplay && dependency.IsGameplayDependency)
                    {
                        continue;
                    }
                    if (!dependency.IsDependencyVirtuallySatisfied(save))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gives back the non-consumable items that the player does not own (a restored purchase).
        /// </summary>
        public void Restore()
        {
            foreach (GameItem item in _items.ToArray())
            {
                if (!item.Consumable && !item.IsOwned)
                {
                    item.Give(_infos[item].Quantity);
                }
            }
        }

        public ICollection<GameItem> Items
        {
            get { return _items.AsReadOnly(); }
        }

        /// <summary>
        /// True when the list holds items and the player owns all of them.
        /// </summary>
        public bool IsOwned
        {
            get
            {
                if (_items.Count == 0)
                {
                    return false;
                }
                foreach (GameItem item in _items)
                {
                    if (!item.IsOwned)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool IsConsumableOnly
        {
            get
            {
                foreach (GameItem item in _items)
                {
                    if (!item.Consumable)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool IsNonConsumableOnly
        {
            get
            {
                foreach (GameItem item in _items)
                {
                    if (item.Consumable)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// True when the player already owns a non-consumable item of the list, which the entry
        /// would give for nothing.
        /// </summary>
        public bool ContainsOwnedItemsReducingCost
        {
            get
            {
                foreach (GameItem item in _items)
                {
                    if (item.NonConsumableAndOwned)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public IEnumerator<GameItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private int CountToGive(GameItem item, int quantity, QuantityPromo quantityPromo)
        {
            GameItemInfoWithinShopEntry info = _infos[item];
            int count = info.Quantity * quantity;
            if (quantityPromo != null && quantityPromo.Activated && info.TakePromoIntoAccount)
            {
                count = quantityPromo.ApplyPromo(count);
            }
            return count;
        }

        private void OnOwnedCountHasChanged(GameItem item, int oldValue, int newValue)
        {
            RaiseSomethingHasChanged();
        }

        private void RaiseSomethingHasChanged()
        {
            if (SomethingHasChanged != null)
            {
                SomethingHasChanged();
            }
        }
    }
}
