/*
 * When enabled, marks the character as dying, disables its collider and plays the death animation.
 * On each Update after the animation stops, it fires DIED and then REALLY_DIED.
 */
using UnityEngine;

public class CharacterControllerDiedAndContinue : AbstractCharacterController 
{
	[SerializeField] private Animation _anim;

	private void OnEnable()
	{
		Character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_DYING;
		gameObject.collider.enabled = false;
		_anim.Play();
	}

	private void Update()
	{
		if (!_anim.isPlaying)
		{
			Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_DIED);
			Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED);
		}
	}
	public override void SpecificOnPause() {}
	public override void SpecificOnResume() {}
}
