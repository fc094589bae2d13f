/*
 * Contract for one shop offer: tags parsed from text, buying and granting, ownership and category
 * flags, display data, and optional price and quantity promotions. Implementations raise
 * PurchaseCompleted and SomethingHasChanged to notify listeners.
 */
using System.Collections.Generic;

namespace Valbezo
{
	public interface IShopEntry
	{
		////////////////////////////////////////////////////////////////////////////

		event PrivateShopInternalFacade.PurchaseCompleteEvent PurchaseCompleted;

		event System.Action SomethingHasChanged;

		////////////////////////////////////////////////////////////////////////////
		// API

		bool HasTag( string tagName );

		string GetTagValue( string tagName );

		/// <summary>
		/// Takes unparsed tag text and returns a bool, while HasTag and GetTagValue take a bare tag
		/// name. Tags and TagValues expose the stored names and values.
		/// </summary>
		bool AddTag( string unparsedTag );

		bool Buy();

		bool Give( int quantity );

		////////////////////////////////////////////////////////////////////////////
		// Getters

		bool NonConsumableAndOwned { get; }

		bool HasQuantityPromo { get; }

		bool HasPricePromo { get; }

		bool CanBeBought { get; }

		bool IsGameItemsOwned { get; }

		bool IsShopInApp { get; }

		bool IsShopPack { get; }

		bool IsShopItem { get; }

		bool IsNonConsumableOnly { get; }

		bool IsConsumableOnly { get; }

		bool ContainsOwnedItemsReducingCost { get; }

		int ItemCount { get; }

		string DisplayedPrice { get; }

		string Name { get; }

		ICollection<string> Tags { get; }

		ICollection<string> TagValues { get; }

		////////////////////////////////////////////////////////////////////////////

		PricePromo PricePromo { get; set; }

		QuantityPromo QuantityPromo { get; set; }

		bool HasPromo { get; }

		Price Price { get; set; }

	}
}
