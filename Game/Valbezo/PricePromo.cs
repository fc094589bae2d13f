namespace Valbezo
{
		/// <summary>
		/// A promotion applied on a price : means more available items for the same cost as the base price
		/// </summary>
		public abstract class PricePromo : Promo<VirtualPrice>
		{
				/// <summary>
				/// Applies promotion to a view model item.
				/// </summary>
				public abstract override VirtualPrice ApplyPromo(VirtualPrice basePrice);
		
				// Avoid outside instantiation
				protected PricePromo()
				{
				}
		}
}
