/*
 * Plays a two-phase burn death on a character. On enable it puts a per-instance copy of the burn
 * material into the renderer's first slot, starts a burn effect at the character, disables the
 * collider, marks the character dying and fires the died event. Update then runs a small state
 * machine: first it ramps the shader's "_EffectFactor" over the burn duration, then it scrolls the
 * effect texture's offset over the text-offset duration. When the second phase ends, the default
 * material is put back, the state becomes Idle and the really-died event fires. Nothing advances
 * while the game flow reports it is not in game.
 */
using UnityEngine;

public class CharacterControllerFireDeath : AbstractCharacterController
{
	#region External references

	[SerializeField]
	GameObject _burnDeathFx;
	[SerializeField]
	Material _burnDeathMaterialPrefab;
	/// <summary>
	/// Created in SpecificAwake so shader changes only affect this character. It stays null when no
	/// prefab is assigned, and then both effect setters return at once.
	/// </summary>
	Material _burnDeathMaterial;
	
	/// <summary>
	/// First material of the renderer, captured at awake and restored by StopEffect.
	/// </summary>
	Material _defaultMaterial;
	[SerializeField]
	Renderer _characterRenderer;
	
	#endregion
	
	#region Effect
	[SerializeField]
	Vector2 _shaderEffectTextFactors = new Vector2(0f, 0.8f);

	[SerializeField]
	float _textOffsetMax = -0.9f;
	[SerializeField]
	float _textOffsetEffectDuration = 0.5f;
	[SerializeField]
	float _burnEffectDuration = 0.2f;

	float _effectTimer;
	
	Vector2 _texOffset;

	FireDeathState _currentState;
	#endregion

	
	/// <summary>
	/// Sets the text offset effect.
	/// </summary>
	/// <param name='effectFactor'>
	/// Effect factor, between 0 and 1. Is used to lerp the text offset.
	/// </param>
	void SetTextOffsetEffect(float effectFactor)
	{
		if(_burnDeathMaterial == null)
		{
			return;
		}
		
		// Only y moves, and x keeps its stored value. With the default max of -0.9 and a factor of
		// 0.5, y is -0.45.
		_texOffset.y = Mathf.Lerp(0f, _textOffsetMax, effectFactor);
		_burnDeathMaterial.SetTextureOffset("_EffectTex", _texOffset);
	}
	
	/// <summary>
	/// Sets the burn effect.
	/// </summary>
	/// <param name='effectFactor'>
	/// Effect factor, is used to lerp the shader value.
	/// </param>
	void SetBurnEffect(float effectFactor)
	{
		if(_burnDeathMaterial == null)
		{
			return;
		}
		
		float shaderEffectValue = Mathf.Lerp(_shaderEffectTextFactors.x, _shaderEffectTextFactors.y, effectFactor);
		_burnDeathMaterial.SetFloat("_EffectFactor", shaderEffectValue);
	}

	void ChangeCharacterMaterial(Material mat)
	{
		if(_characterRenderer != null && mat != null)
		{
			Material[] mats = _characterRenderer.materials;
			// Only slot 0 is replaced. The materials array must be assigned back for the renderer
			// to use the change.
			mats[0] = mat;
			_characterRenderer.materials = mats;
		}
	}
	
	protected override void SpecificAwake ()
	{
		if(_characterRenderer != null)
		{
			_defaultMaterial = _characterRenderer.materials[0];
		}
		
		if(_burnDeathMaterialPrefab != null)
		{
			_burnDeathMaterial = new Material(_burnDeathMaterialPrefab);
		}

	}
	
	
	void OnEnable()
	{
		_effectTimer = 0f;
		
		ChangeCharacterMaterial(_burnDeathMaterial);
		
		_currentState = FireDeathState.Burning;
		
		SetTextOffsetEffect(0f);
		
		GameObject fx = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(_burnDeathFx);
		if(fx != null)
		{
			fx.transform.localPosition = transform.localPosition;
			// Stopping before starting makes a reused instance play from its beginning. The
			// completion callback hands the object back through AutoDispose.
			fx.GetComponent<SimpleFx>().StopFx();
			fx.GetComponent<SimpleFx>().StartFx((go)=>{ go.GetComponent<AutoDisposablePooledObject>().AutoDispose();});
		}
		
		collider.enabled = false;
		
		Character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_DYING;

		Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_DIED);
		
		// Sets x to 0 for later offset updates. y is overwritten on every disappearing frame.
		_texOffset = new Vector2(0f, 0.5f);
	}
	
	
	void Update()
	{
		if(!CavemenSingleton.InGameFlow.InGame)
			return;
		switch(_currentState)
		{
		case FireDeathState.Burning:
			UpdateBurning();
			break;
		case FireDeathState.Disappearing:
			UpdateDisappear();
			break;
		}
		
	}
	
	void UpdateBurning()
	{
		_effectTimer += Time.deltaTime;
		
		// Example with a duration of 0.2: at 0.1 s the factor is 0.5. Once the time is reached,
		// the factor is forced to exactly 1 and the timer is reset for the next phase.
		bool timePassed = _effectTimer >= _burnEffectDuration;
		
		if(timePassed)
		{
			SetBurnEffect(1f);
			_effectTimer = 0f;
			_currentState = FireDeathState.Disappearing;
		} else {
			float effectFactor = _effectTimer / _burnEffectDuration;
			SetBurnEffect(effectFactor);
		}
	}
	
	void UpdateDisappear()
	{
		_effectTimer += Time.deltaTime;
		
		bool timePassed = _effectTimer >= _textOffsetEffectDuration;
		
		if(timePassed)
		{
			EndEffect();
		} else {
			float effectFactor = _effectTimer / _textOffsetEffectDuration;
			SetTextOffsetEffect(effectFactor);
		}
		
	}
	
	void EndEffect()
	{
		StopEffect();
		_currentState = FireDeathState.Idle;

		Character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED);
	}
	
	/// <summary>
	/// Public so the effect can be cut short. It resets the texture offset and returns the renderer
	/// to the material captured at awake.
	/// </summary>
	public void StopEffect()
	{
		SetTextOffsetEffect(0f);
		
		ChangeCharacterMaterial(_defaultMaterial);
	}
	public override void SpecificOnPause ()
	{
	}
		
	public override void SpecificOnResume ()
	{
	}
	
	enum FireDeathState
	{
		Idle,
		Burning,
		Disappearing
	}
}
