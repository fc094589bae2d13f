/*
 * A promotion with a settable PromoPeriod and a read-only Activated flag.
 */
namespace Valbezo
{
	public interface IPromo
	{
		////////////////////////////////////////////////////////////////////////////
		// IPromo interface

		PromoPeriod PromoPeriod { get; set; }

		bool Activated { get; }

	}
}
