/*
 * Tells how a new ranking score combines with the stored one: keep the lower or the higher of the
 * two, overwrite it, or add to it. The summary below covers only the last two.
 */
namespace Valbezo
{
	/// <summary>
	/// Enumeration gathering the differents aggregation modes availables for the rankings.
	/// Replace : Replaces the score.
	/// Add : Adds the score.
	/// </summary>
	public enum ERankingAggregation
	{
		Min,		// Global achievement with High Score type (Lower is better)
		Max,		// Global achievement with High Score type (Higher is better)
		Replace,	// Global achievement with No Score
		Add		// Global achievement with Incrementals
	}
}
