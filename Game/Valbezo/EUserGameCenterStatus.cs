/*
 * Whether the game-center layer is idle, reading or writing.
 */
using UnityEngine;

namespace Valbezo
{
	public enum EUserGameCenterStatus
	{
		Idle,
		Reading,
		Writing,
	}
}
