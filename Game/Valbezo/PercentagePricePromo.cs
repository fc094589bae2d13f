namespace Valbezo
{
		public class PercentagePricePromo : PricePromo
		{
				float _percentage;
		
				/// <summary>
				/// Constructor constructs the percentage promo
				/// </summary>
				public PercentagePricePromo(float percentage)
				{
						_percentage = percentage;
				}
		
				/// <summary>
				/// Gets the percentage.
				/// </summary>
				public float Percentage
				{
						get { return _percentage; }
				}
		
				/// <summary>
				/// Gets the reduction percentage.
				/// </summary>
				public float ReductionPercentage
				{
						get { return 100.0f - _percentage; }
				}

				/// <summary>
				/// Applies the promo to given base price.
				/// </summary>
				/// <returns>The promo.</returns>
				/// <param name="basePrice">Base price.</param>
				public override VirtualPrice ApplyPromo(VirtualPrice basePrice)
				{
						return basePrice * _percentage / 100f;
				}
		}
}
