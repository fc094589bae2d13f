/*
 * Classifies a user relative to the local player: self, friend, or anyone else.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////

namespace Valbezo
{
	public enum EUserLinkType
	{
		Me = 0,
		Friend,
		Other
	}
}
