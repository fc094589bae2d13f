namespace Valbezo
{
		/// <summary>
		/// A promo means a typed alteration of another thing
		/// </summary>
		public interface IPromo
		{
				/// <summary>
				/// Determines if this promo is activated.
				/// </summary>
				bool Activated { get; }
				
				/// <summary>
				/// Gets or sets the promo period when the promo is activated
				/// </summary>
				PromoPeriod PromoPeriod { get; set; }
		}

		/// <summary>
		/// A promo means a typed alteration of another thing
		/// </summary>
		public abstract class Promo<T> : IPromo
		{
				/// <summary>
				/// Initializes a new instance of the <see cref="Promo{T}"/> class.
				/// </summary>
				protected Promo()
				{
				}

				/// <summary>
				/// Gets the promo period when the promo is activated
				/// </summary>
				public PromoPeriod PromoPeriod
				{
						get;
						set;
				}

				/// <summary>
				/// Determines if this promo is activated.
				/// Test is based on dates
				/// </summary>
				public bool Activated
				{
						get 
						{
								return (PromoPeriod != null) && PromoPeriod.NowInPeriod();
						}
				}
		
				/// <summary>
				/// Applies promotion to a view model item.
				/// </summary>
				/// <param name="reference">Reference value.</param>
				public abstract T ApplyPromo(T reference);
		}
}
