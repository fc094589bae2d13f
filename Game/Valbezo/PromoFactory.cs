using System;
using System.Text.RegularExpressions;
using System.Globalization;

/// <summary>
/// Allow to create promos by different ways :
/// For a price promo : Actually examples
///   2For1(*)   => Get two targeted things for one price
///   20%        => Get 20% less expensive
///   PriceExpr  => Get the entire thing for this price : Expressed as in VirtualPrice definition
///     * If ambiguous specify count , consumable --> 5,book,... else default to currency : 10 -> 10,Stars
/// </summary>
namespace Valbezo
{
		public class PromoFactory
		{
				public PromoFactory()
				{
				}

				//Recognize either a number followed by '%' or '2For1', otherwise there are no reserved words as nothing make sense for the class Promo to know by itsef about how it is the next generation of a VirtualPrice or a Quantity
				static Regex _promoTypeExpression = new Regex(@"^(?:(?<twoForOne>2For1$)|(?<replacingPrice>(([0-9]+(:[a-zA-Z]+)?)|([0-9]+(:[a-zA-Z]+)(,[0-9]+:[a-zA-Z]+)*))$)|((?<percentageNumber>[0-9]+(\.[0-9]+)?)\%$))");
				/// <summary>
				/// Creates a promo : every valid ID is registered within the interface, invalid IDs are programmer's error ...
				/// </summary>
				/// <returns>The promo.</returns>
				/// <param name="type">Type.</param>
				/// <param name="datePeriod">Period.</param>
				public static IPromo CreatePromo(string type, string datePeriod, string entryName)
				{ 
						IPromo promo = null;
						// First be sure the period is parsed properly
						PromoPeriod period = PromoPeriod.CreatePromoPeriod(datePeriod);
						// Type is not a date : recognize a float value followed by the special char '%'
						Match m = _promoTypeExpression.Match(type);
						if (!m.Success)
						{
								ValbezoDebug.LogError("[Shop] Unable to properly parse the promo type : " + type);
								return null;
						}
						
						if (period == null)
						{
								ValbezoDebug.LogError("[Shop] Unable to properly parse the promo date : " + datePeriod);
								return null;
						}
			
						// Percentage value
						float fValue;
						if (m.Groups["percentageNumber"].Success && Single.TryParse(m.Groups["percentageNumber"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out fValue))
						{
								promo = new PercentagePricePromo(fValue);
						}
						else if (m.Groups["replacingPrice"].Success)
						{
								string unParsedPrice = m.Groups["replacingPrice"].Value;
								promo = new ReplacingPricePromo(VirtualPrice.Parse(unParsedPrice, entryName));
						}
						else if (m.Groups["twoForOne"].Success)
						{
								promo = new TwoForOneQuantityPromo();
						}
						else
						{
								ValbezoDebug.LogError("[Shop] Unable to properly parse the promo type " + type);
								return null;
						}
						promo.PromoPeriod = period;
						return promo;
				}
		}
}
