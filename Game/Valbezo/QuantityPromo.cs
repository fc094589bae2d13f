namespace Valbezo
{
		/// <summary>
		/// A promotion applied on a quantity
		/// </summary>
		public abstract class QuantityPromo : Promo<int>
		{
				/// <summary>
				/// Applies quantity based promo to a ViewModel base count.
				/// </summary>
				public abstract override int ApplyPromo(int baseQuantity);
		
				// Avoid outside instantiation
				protected QuantityPromo()
				{
				}
		}
}
