namespace Valbezo
{
		/// <summary>
		/// compute (N * 2) count for given quantity base N
		/// </summary>
		public class TwoForOneQuantityPromo : QuantityPromo
		{
				/// <summary>
				/// Constructor constructs the default TwoForOneCountPromo : Get twice as much items for same price
				/// </summary>
				public TwoForOneQuantityPromo()
				{
				}
		
				/// <summary>
				/// Return (2*baseCount) for a given base count
				/// </summary>
				public override int ApplyPromo(int baseQuantity)
				{
						return baseQuantity * 2;
				}
		}
}
