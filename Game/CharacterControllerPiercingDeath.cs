/*
 * Replaces the character with a broken-in-pieces model. Enabling hides the full renderer, places a
 * pieces instance with copied colours, plays its animation and fires the died event. Update waits
 * for the animation to stop, then sinks the pieces from y 0 to -0.2 over the move duration.
 * EndMove then disposes them through StopFx, shows the full renderer again and fires really-died.
 * Disabling the controller takes the same cleanup path through CharacterInPieceEnabled = false.
 */
using UnityEngine;

public class CharacterControllerPiercingDeath : AbstractCharacterController
{
	#region External references
	[SerializeField]
	Renderer _characterFullRenderer;
	[SerializeField]
	GameObject _characterInPiecePrefab;
	Transform _characterInPiece;
	Animation _characterInPieceAnimation;
	
	bool _hasAlreadyStop;
	
	#endregion
	
	#region Private members
	
	bool CharacterInPieceEnabled
	{
		// True only while a pieces instance exists and the full renderer is hidden.
		get { return _characterInPiece == null ? false : !_characterFullRenderer.enabled; }
		set 
		{ 
			if(_characterFullRenderer != null)
			{
				_characterFullRenderer.enabled = !value;
			}
			
			if(_characterInPiecePrefab == null)
			{
				return;
			}
			if(value)
			{
				GameObject charInPieces = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(_characterInPiecePrefab);
				if(charInPieces != null)
				{
					// Placed at the character's x and z at a fixed height of 0.1, copies the full
					// renderer's rotation, then tips 90 degrees about x.
					charInPieces.transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
					charInPieces.transform.rotation = _characterFullRenderer.transform.rotation;
					charInPieces.transform.Rotate(new Vector3(90f, 0f, 0f));
					_characterInPieceAnimation = charInPieces.GetComponentInChildren<Animation>();
					_characterInPiece = charInPieces.transform;				
					
					Transform child = charInPieces.transform.GetChild(0);
					Renderer ren = child == null ? null : child.renderer;
					
					if(ren != null)
					{
						Material newMat = ren.materials[0];
						// The colour and specular colour come from the full renderer's second
						// material slot and go onto the first child's first material.
						Material oldMat = _characterFullRenderer.materials[1];
			
			
						if(newMat != null && oldMat != null)
						{
							Color oldColor = oldMat.GetColor("_Color");
							Color oldSpecColor = oldMat.GetColor("_SpecColor");
							
							newMat.SetColor("_Color", oldColor);
							newMat.SetColor("_SpecColor", oldSpecColor);
						}
					}
				}
				
			} else {
				
				// StopFx disposes the pieces once. The references are then cleared, so later calls
				// to this setter skip this block.
				if(_characterInPiece != null)
				{
					StopFx();
					_characterInPiece = null;
					_characterInPieceAnimation = null;
				}
				
			}
		}
	}
	
	
	PiercingDeathState _currentState;
	
	#endregion
	
	#region Furniture members
	[SerializeField]
	float _moveDuration = 0.5f;
	float _moveTimer;
	#endregion
	
	public void StopFx()
	{
		if(_characterInPiece != null && !_hasAlreadyStop)
		{
			_hasAlreadyStop = true;
			_characterInPieceAnimation.Stop();
			_characterInPiece.GetComponent<AutoDisposablePooledObject>().AutoDispose();
		}
	}
	
	
	void OnEnable()
	{
		_hasAlreadyStop = false;
		CharacterInPieceEnabled = true;
		
		_currentState = PiercingDeathState.Animating;
		
		Character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_DYING;
		
		
		if(_characterInPieceAnimation != null)
		{
			bool result = _characterInPieceAnimation.Play();
		} else {
			// Without an animation the death ends at once, so really-died fires here, before the
			// died event below.
			EndMove();
		}
		
		Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_DIED);
		
	}
	
	void OnDisable()
	{
		CharacterInPieceEnabled = false;
	}
	
	void Update()
	{
		if(!CavemenSingleton.InGameFlow.InGame)
			return;
		// The Animating phase ends on the first in-game frame where the animation is no longer
		// playing.
		if(_currentState == PiercingDeathState.Animating && (_characterInPieceAnimation == null || !_characterInPieceAnimation.isPlaying))
		{
			EndAnimation();
			return;
		}
		
		if(_currentState == PiercingDeathState.Moving && _characterInPieceAnimation != null)
		{
			UpdateMoving();
		}
		
		
	}
	
	void UpdateMoving()
	{
		_moveTimer += Time.deltaTime;
		
		bool timeExceeded = _moveTimer > _moveDuration;
		
		// The ratio is clamped, so an overshooting frame still lands at -0.2. Example: duration
		// 0.5, timer 0.25, ratio 0.5, y -0.1.
		float ratio = Mathf.Clamp01(_moveTimer / _moveDuration);
		
		const float baseY = 0f;
		const float finalY = -0.2f;
		
		float posY = Mathf.Lerp(baseY, finalY, ratio);
		
		
		_characterInPiece.transform.position = new Vector3(transform.position.x, posY, transform.position.z);
		
		
		if(timeExceeded)
		{
			EndMove();
		}
	}
	
	void EndAnimation()
	{
		_currentState = PiercingDeathState.Moving;
		_moveTimer = 0f;
	}
	
	void EndMove()
	{
		if(_characterInPiece != null)
		{
			// Puts the pieces back at ground height before they are disposed.
			_characterInPiece.position = new Vector3(transform.position.x, 0f, transform.position.z);
		}
	
		_currentState = PiercingDeathState.Idle;
		
		CharacterInPieceEnabled = false;

		Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED);
	}
	
	public override void SpecificOnPause ()
	{
	}
		
	public override void SpecificOnResume ()
	{
	}
	
	enum PiercingDeathState
	{
		Idle,
		Animating,
		Moving
	}
}
