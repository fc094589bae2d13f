/*
 * Waits for the length of the named animation clip without playing it. It then sinks the character
 * 4 units with SimpleMover at disapearingSpeed. Died fires as the sinking starts, and really-died
 * fires when the mover reports it has finished, with the handler unsubscribing itself.
 */
using UnityEngine;

public class CharacterControllerSimpleDeath : AbstractCharacterController
{
	public string animationName;
	SimpleMover _simpleMover;
	bool _hasEnded;

	public float disapearingSpeed = 2.0f;

	bool _animating;
	
	float _animTime;
	float _currentAnimTime;

	void Start()
	{
		_simpleMover = GetComponent<SimpleMover>();
	}

	void OnEnable()
	{
		_currentAnimTime = 0.0f;
		// Only the length is read. animationName must name a clip in this object's Animation
		// component.
		_animTime = animation[animationName].length;
		_animating = true;

		Character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_DYING;
		
		collider.enabled = false;

		_hasEnded = false;
	}

	void Update()
	{
		if(!CavemenSingleton.InGameFlow.InGame)
			return;
		if(_animating)
		{
			_currentAnimTime += Time.deltaTime;
			
			if(_currentAnimTime >= _animTime)
			{
				
				_animating = false;
			}
		}
		
		if(!_animating && ! _hasEnded)
		{
			// _hasEnded makes EndTimer run only once per enable.
			_hasEnded = true;
			EndTimer();
		}
	}

	void EndTimer()
	{
		_simpleMover = GetComponent<SimpleMover>();
		Vector3 destPos = new Vector3(transform.position.x, transform.position.y - 4.0f, transform.position.z);
		_simpleMover.MoveTo(destPos, disapearingSpeed);
		_simpleMover.hasFinishedEvent += disapear;

		Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_DIED);
	}
		

	void disapear(GameObject sender)
	{
		_simpleMover.hasFinishedEvent -= disapear;
		Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED);
	}
	public override void SpecificOnPause ()
	{
	}
		
	public override void SpecificOnResume ()
	{
	}
}
