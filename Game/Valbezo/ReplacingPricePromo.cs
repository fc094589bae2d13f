namespace Valbezo
{
		/// <summary>
		/// Ensure no more available item but this price replaces the original one
		/// </summary>
		public class ReplacingPricePromo : PricePromo
		{
				VirtualPrice _replacingPrice;
		
				/// <summary>
				/// Constructor constructs the replacing promo
				/// </summary>
				public ReplacingPricePromo(VirtualPrice replacingPrice)
				{
						_replacingPrice = replacingPrice;
				}
		
				/// <summary>
				/// Applies the promo to given base price.
				/// </summary>
				/// <returns>The promo.</returns>
				/// <param name="basePrice">Base price.</param>
				public override VirtualPrice ApplyPromo(VirtualPrice basePrice)
				{
						return _replacingPrice;
				}
		}
}
