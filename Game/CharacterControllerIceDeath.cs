/*
 * Plays an ice death. On enable it places an ice-cover instance at the character, marks it dying,
 * disables its collider and tints its material with the power manager's frozen colour. The
 * Freezing phase lerps the cover's "_Opacity" from the start alpha to the end alpha and then fires
 * the died event. The Frozen phase waits, then hides the cover and mesh, restores the base colour,
 * disposes the cover and plays a breaking-ice effect. Really-died fires when that effect
 * completes, or at once if none is available. Exploding has no update step.
 */
using UnityEngine;

public class CharacterControllerIceDeath : AbstractCharacterController
{
	#region External references
	[SerializeField]
	GameObject _breakingIceFx;
	[SerializeField]
	GameObject _iceCoverPrefab;
	/// <summary>
	/// Null when the FX manager returns no cover, which turns CoverEnabled and SetEffectOpacity
	/// into no-ops.
	/// </summary>
	MeshRenderer _iceCover;
	/// <summary>
	/// Ensures the cover is disposed at most once per death. Reset in OnEnable.
	/// </summary>
	bool _alreadyStopFx;
	Material _rendererMaterial;
	[SerializeField]
	MeshRenderer _characterMesh;
	/// <summary>
	/// First material of the character mesh, taken at awake. Its original colour is kept in
	/// _enemyBaseColor for ResetColorOnEnemy.
	/// </summary>
	Material _enemyIceMaterial;
	[SerializeField]
	float _hitMaterialAlphaStart = 0.1f;
	[SerializeField]
	float _hitMaterialAlphaEnd = 0.8f;
	[SerializeField]
	float _freezingDuration = 0.3f;
	Color _enemyBaseColor = Color.white;
	[SerializeField]
	float _frozenDuration = 0.8f;
	#endregion

	
	float _timer;

	IceDeathState _currentState;
	
	bool CoverEnabled
	{
		get { return _iceCover == null ? false : _iceCover.renderer.enabled; }
		set { if(_iceCover != null) _iceCover.renderer.enabled = value; }
	}
	
	void SetIceColorOnEnemy()
	{
		if(_characterMesh == null || _enemyIceMaterial == null)
		{
			return;
		}
		
		Color finalColor = CavemenSingleton.PowerManager.FrozenColor;
		
		_enemyIceMaterial.SetColor("_Color", finalColor);

	}
	
	void ResetColorOnEnemy()
	{
		if(_characterMesh == null || _enemyIceMaterial == null)
		{
			return;
		}	
		
		_enemyIceMaterial.SetColor("_Color", _enemyBaseColor);
	}
	
	void OnEnable()
	{
		_iceCover = null;
		_rendererMaterial = null;
		GameObject cover = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(_iceCoverPrefab);
		if(cover != null)
		{
			NGUITools.SetActiveChildren(cover, true);
			_iceCover = cover.GetComponent<MeshRenderer>();
			cover.transform.localPosition = transform.localPosition;
			
			// Renderer.material gives this cover's own material instance, so opacity changes stay
			// on this cover.
			_rendererMaterial = _iceCover.material;
		}
		
		Character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_DYING;
		
		collider.enabled = false;
		
		_alreadyStopFx = false;
		
		_currentState = IceDeathState.Freezing;
		
		// Opacity is 0 until the first Freezing update, which sets it to at least the start alpha.
		SetEffectOpacity(0f);

		_timer = 0f;
		
		CoverEnabled = true;	
		
		SetIceColorOnEnemy();
			
	}
	
	void Update()
	{
		if(!CavemenSingleton.InGameFlow.InGame)
			return;
		switch(_currentState)
		{
		case IceDeathState.Freezing:
			UpdateFreezing();
			break;
		case IceDeathState.Frozen:
			UpdateFrozen();
			break;
		}
	}
	
	void UpdateFreezing()
	{
		_timer += Time.deltaTime;
		
		// The comparison is strict, so a frame landing exactly on the duration still lerps to the
		// end alpha.
		if(_timer > _freezingDuration)
		{
			_currentState = IceDeathState.Frozen;
			_timer = 0f;
			
			Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_DIED);
		}
		else
		{
			// With a duration of 0.3 and a timer of 0.15, the ratio is 0.5, giving Lerp(0.1, 0.8)
			// = 0.45.
			float effectOpacity = _timer /_freezingDuration;
			
			float effectiveOpacity = Mathf.Lerp(_hitMaterialAlphaStart, _hitMaterialAlphaEnd, effectOpacity);
			
			SetEffectOpacity(effectiveOpacity);
		}
		
	}
	
	public void StopFx()
	{
		if(_iceCover != null  && ! _alreadyStopFx)
		{
			_alreadyStopFx = true;
			_iceCover.gameObject.GetComponent<AutoDisposablePooledObject>().AutoDispose();
		}
	}
	
	void UpdateFrozen()
	{
		_timer += Time.deltaTime;
		
		if(_timer > _frozenDuration)
		{
			_currentState = IceDeathState.Exploding;
			CoverEnabled = false;
			
			if(_characterMesh != null)
			{
				_characterMesh.enabled = false;
				ResetColorOnEnemy();
			}
			
			StopFx();

			GameObject fx = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(_breakingIceFx);
			if(fx != null)
			{
				fx.transform.localPosition = transform.localPosition;
				// Really-died is delayed until the breaking effect reports completion and has been
				// disposed.
				fx.GetComponent<SimpleFx>().StartFx((_fx)=>{
					_fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
					
					Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED);
				});
			} else {
				Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED);
			}
		}
	}
	
	void EndTimer()
	{
		Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_DIED);	
	}
	
	void SetEffectOpacity(float opacity)
	{
		if(_rendererMaterial == null)
		{
			return;
		}
		
		_rendererMaterial.SetFloat("_Opacity", opacity);
		
		
	}
	
	public override void SpecificOnPause ()
	{
	}
		
	public override void SpecificOnResume ()
	{
	}
	
	protected override void SpecificAwake ()
	{
		if(_characterMesh != null)
		{
			_enemyIceMaterial = _characterMesh.materials[0];
			_enemyBaseColor = _enemyIceMaterial.GetColor("_Color");
		
		}
	}
	
	enum IceDeathState
	{
		Freezing,
		Frozen,
		Exploding
	}
}
