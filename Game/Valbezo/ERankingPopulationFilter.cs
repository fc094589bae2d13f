using UnityEngine;

namespace Valbezo
{
	/////////////////////////////////////////////////////////////////////////////////
	public enum ERankingPopulationFilter
	{
		// Worldwide
		World,
		// Friend
		Friend,
		//Current Day
		Day,
		// Current Week
		Week,
		// Current Month
		Month,
	}
}
