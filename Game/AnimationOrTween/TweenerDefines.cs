/*
 * Enumerations shared by UI tweening code: which way to play, whether to enable a target first or
 * disable it afterwards, and which input event starts playback. DisableCondition uses the same
 * signs as Direction, so each disable option matches the direction after which it applies.
 */
using UnityEngine;

namespace AnimationOrTween
{
	// Functions -1 ( Reverse ) 0 ( Toggle ) and 1 ( Forward )
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 };
	
	// Enum Conditions -1 ( DisableAfterReverse ) 0 ( DoNotDisable ) and 1 ( DisableAfterForward )
	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 };
	
	// Enable conditions
	public enum EnableCondition { DoNothing = 0, EnableThenPlay = 1 };
	
	// Button() and key triggering conditions
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse
	};  
}
