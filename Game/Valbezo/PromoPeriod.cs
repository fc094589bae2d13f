using System;
using System.Text.RegularExpressions;

/// <summary>
/// Promo period.
/// Defines the period a certain promo applies
/// 18/02/2012 = starting the 18th of february 2012= equivalent to day period if startDate==endDate (this is needed for display purpose)
/// 18/02/2012:20/02/2012 = starting the 18th of february 2012 ending the 20/02/2012, extremum days included
/// 
/// Date String (exclusive):
/// Recurring:DayName
/// Recurring:dayOfMonth
/// Recurring:dayOfMonth/monthOfYear
/// various day description
/// </summary>
namespace Valbezo
{
		public class PromoPeriod
		{
				private enum EPromoPeriodType
				{
						E_PROMO_PERIOD_TYPE_RECURRING_DAY_OF_WEEK,
						E_PROMO_PERIOD_TYPE_RECURRING_DAY_OF_MONTH,
						E_PROMO_PERIOD_TYPE_RECURRING_DAY_OF_YEAR,
						// Means has %Day% as parameter
						E_PROMO_PERIOD_TYPE_DAY,
						// Means has %Day1%|%Day1%%Time1% as first parameter
						// and %Day2%|%Day2%%Time2% as second parameter
						E_PROMO_PERIOD_TYPE_PERIOD
				};
		
				//! Promo period type
				EPromoPeriodType _ePromoPeriodType;

				//! Recurring day of week
				DayOfWeek _recurringDayOfWeek;
		
				//! Recurring day in month
				int _recurringDayOfMonth;
		
				//! The Recurring day in year
				int _recurringMonthOfYear;
		
				//! Start date
				DateTime _startDate;
		
				//! End date
				DateTime _endDate;
		
				/// <summary>
				/// Prevent us from external instanciation
				/// </summary>
				private PromoPeriod()
				{
				}
		
				//! Recognize either days
				static string _sDayOfWeekRegex = "(?<dayOfWeek>Monday|Tuesday|Wednesday|Thursday|Friday|Saturday|Sunday)";

				//! Recognize day of month
				static string _sDayOfMonthRegex = "(?<dayOfMonth>[0-9]+)";
		
				//! Recognize month of year
				static string _sMonthOfYearRegex = "(/(?<monthOfYear>[0-9]+))";
				
				//! Recognize Recurring pattern
				static string _sRecurringRegex = "(?<recurring>Recurring:(" + _sDayOfWeekRegex + "|" + _sDayOfMonthRegex + _sMonthOfYearRegex + "?))";

				//! Recognize start day
				static string _sStartDayRegex = "(?<startDay>(?<startDayDay>[0-9]+)/(?<startDayMonth>[0-9]+)/(?<startDayYear>[0-9]+))";

				//! Recognize end day
				static string _sEndDayRegex = "(?<endDay>:(?<endDayDay>[0-9]+)/(?<endDayMonth>[0-9]+)/(?<endDayYear>[0-9]+))";
				
				//! Done according this order
				static Regex _dateExpression = new Regex("^(" +
			                                           _sRecurringRegex +
				      	                               "|(" + _sStartDayRegex + _sEndDayRegex + "?))$");
				
				/// <summary>
				/// Create a promo period out of a date string
				/// </summary>
				/// <returns>The promo period.</returns>
				/// <param name="unParsedDate">Un parsed date.</param>
				public static PromoPeriod CreatePromoPeriod(string unParsedDate)
				{
						// Parse the date
						Match m = _dateExpression.Match(unParsedDate);
						if (!m.Success)
						{
								ValbezoDebug.LogError("[Shop] Unable to properly parse date " + unParsedDate);
								return null;
						}

						PromoPeriod period = new PromoPeriod();
						if (m.Groups["recurring"].Success)
						{
								if (m.Groups["dayOfWeek"].Success)
								{
										string dayOfWeek = m.Groups["dayOfWeek"].Value;
										period._ePromoPeriodType = EPromoPeriodType.E_PROMO_PERIOD_TYPE_RECURRING_DAY_OF_WEEK;
										if (dayOfWeek == "Monday")
										{
												period._recurringDayOfWeek = DayOfWeek.Monday;
										}
										else if (dayOfWeek == "Tuesday")
										{
												period._recurringDayOfWeek = DayOfWeek.Tuesday;
										}
										else if (dayOfWeek == "Wednesday")
										{
												period._recurringDayOfWeek = DayOfWeek.Wednesday;
										}
										else if (dayOfWeek == "Thursday")
										{
												period._recurringDayOfWeek = DayOfWeek.Thursday;
										}
										else if (dayOfWeek == "Friday")
										{
												period._recurringDayOfWeek = DayOfWeek.Friday;
										}
										else if (dayOfWeek == "Saturday")
										{
												period._recurringDayOfWeek = DayOfWeek.Saturday;
										}
										else if (dayOfWeek == "Sunday")
										{
												period._recurringDayOfWeek = DayOfWeek.Sunday;
										}
										else
										{
												ValbezoDebug.LogError("[Shop] Should not happen : Unknown day of week : " + dayOfWeek);
												return null;
										}
								}
								else if (m.Groups["dayOfMonth"].Success)
								{
										period._recurringDayOfMonth = int.Parse(m.Groups["dayOfMonth"].Value);
										if (m.Groups["monthOfYear"].Success)
										{
												period._ePromoPeriodType = EPromoPeriodType.E_PROMO_PERIOD_TYPE_RECURRING_DAY_OF_YEAR;
												period._recurringMonthOfYear = int.Parse(m.Groups["monthOfYear"].Value);
												// Check validity
												if ((period._recurringMonthOfYear > 12) || (period._recurringMonthOfYear <= 0))
												{
														ValbezoDebug.LogWarning("[Shop] Month " + period._recurringMonthOfYear +  " does not exist...");
												}
												else
												{
														// 2012 is a leap year hitting 29 february
														if ((period._recurringDayOfMonth <= 0) || (period._recurringDayOfMonth > System.DateTime.DaysInMonth(2012, period._recurringMonthOfYear)))
														{
																ValbezoDebug.LogWarning("[Shop] Day " + period._recurringDayOfMonth + " does not exist in the month " + period._recurringMonthOfYear);
														}
												}
												
										}
										else
										{
												period._ePromoPeriodType = EPromoPeriodType.E_PROMO_PERIOD_TYPE_RECURRING_DAY_OF_MONTH;
												// days chek might be done only for a day in month
												if ((period._recurringDayOfMonth <= 0) || (period._recurringDayOfMonth > 31))
												{
														ValbezoDebug.LogWarning("[Shop] Day " + period._recurringDayOfMonth + " does not exist.");
												}
										}
								}
								else
								{
										ValbezoDebug.LogError("[Shop] Should not happen : Recurring but neither day of week nor day of month.");
										return null;
								}
						}
						else if (m.Groups["startDay"].Success && m.Groups["startDayDay"].Success && m.Groups["startDayMonth"].Success && m.Groups["startDayYear"].Success)
						{
								// convert start day to a DateTime
								int day = int.Parse(m.Groups["startDayDay"].Value);
								int month = int.Parse(m.Groups["startDayMonth"].Value);
								int year = int.Parse(m.Groups["startDayYear"].Value);
								try
								{
										period._startDate = new DateTime(year, month, day);
								}
								catch(Exception)
								{
										// Can be because non existing date
										ValbezoDebug.LogError("[Shop] The date " + day + "/" + month + "/" + year + " does not exist!");
										return null;
								}

								// Go on for end day
								if (m.Groups["endDay"].Success && m.Groups["endDayDay"].Success && m.Groups["endDayMonth"].Success && m.Groups["endDayYear"].Success)
								{
										// Promo will be there from the given start day to the given end day
										period._ePromoPeriodType = EPromoPeriodType.E_PROMO_PERIOD_TYPE_PERIOD;
										int day2 = int.Parse(m.Groups["endDayDay"].Value);
										int month2 = int.Parse(m.Groups["endDayMonth"].Value);
										int year2 = int.Parse(m.Groups["endDayYear"].Value);
										try
										{
												period._endDate = new DateTime(year2, month2, day2);
												// As there is no time comparison mechanism, we have to add 1 day to the last day to check for the full day validity
												period._endDate = period._endDate.AddDays(1.0);
										}
										catch(Exception)
										{
												// Can be because non existing date
												ValbezoDebug.LogError("[Shop] The date " + day2 + "/" + month2 + "/" + year2 + " does not exist!");
												return null;
										}
								}
								else
								{
										// Promo will be there the start day only
										period._ePromoPeriodType = EPromoPeriodType.E_PROMO_PERIOD_TYPE_DAY;
								}
						}
						else
						{
								ValbezoDebug.LogError("[Shop] Should not happen : neither start day nor recurring!");
								return null;
						}
						return period;
				}

				/// <summary>
				/// Checks if the current date is within the promo period
				/// </summary>
				/// <returns><c>true</c> if now is in the period, <c>false</c> otherwise.</returns>
				public bool NowInPeriod()
				{
						DateTime currentDate = DateTime.Now;
						switch (_ePromoPeriodType)
						{
						case EPromoPeriodType.E_PROMO_PERIOD_TYPE_DAY:
								return (_startDate.Day == currentDate.Day &&
								        _startDate.Month == currentDate.Month &&
								        _startDate.Year == currentDate.Year);
						case EPromoPeriodType.E_PROMO_PERIOD_TYPE_PERIOD:
								return _startDate <= currentDate && currentDate <= _endDate;
						case EPromoPeriodType.E_PROMO_PERIOD_TYPE_RECURRING_DAY_OF_WEEK:
								return _recurringDayOfWeek == currentDate.DayOfWeek;
						case EPromoPeriodType.E_PROMO_PERIOD_TYPE_RECURRING_DAY_OF_MONTH:
								return _recurringDayOfMonth == currentDate.Day;
						case EPromoPeriodType.E_PROMO_PERIOD_TYPE_RECURRING_DAY_OF_YEAR:
								return _recurringDayOfMonth == currentDate.Day && _recurringMonthOfYear == currentDate.Month;
						default:
								ValbezoDebug.LogError("[Shop] Unknown date comparisson operation!");
								return false;
						}
				}
		}
}
