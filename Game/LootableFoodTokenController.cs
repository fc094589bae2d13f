/*
 * Food token loot item. On drop it plays a sound and swaps in its own glow material. Each frame it
 * pulses that material's alpha. On click it heals the hut by the token's food value and shows that
 * value as floating text. The static dropped event fires when the token turns clickable, not when
 * it starts falling, and the reset puts back the material captured at drop time.
 */
using UnityEngine;

public class LootableFoodTokenController : LootableItemController<FoodToken>
{
	public delegate void LootEventArgs(LootableFoodTokenController sender);

	[SerializeField]
	private SimpleFx _soundTokenDrop;

	[SerializeField]
	private Renderer _glowRenderer;

	[SerializeField]
	private float _glowPeriod = 1f;

	private bool _glowEnabled;

	private Color _currentColor = Color.black;

	private float _glowTimer = 0f;

	private Material _baseMaterial = null;

	public static event LootEventArgs OnDroppedEvent;

	public override void StartDropping(Vector3 startPosition, Vector3 endPosition, float duration, float gravity)
	{
		base.StartDropping(startPosition, endPosition, duration, gravity);

		if (_soundTokenDrop != null)
		{
			_soundTokenDrop.StartFx();
		}
		else
		{
			Debug.LogWarning("Sound _soundTokenDrop is null");
		}

		SetGlow();
	}

	protected override void OnSpecificItemClicked()
	{
		CavemenSingleton.Hut.Heal(_itemToLoot.FoodEarn);

		CavemenSingleton.AnimatedTextManager.WriteText(_itemToLoot.FoodEarn.ToString(), "FoodRegenFeedback", transform);
	}

	protected override void ToClickable()
	{
		if (LootableFoodTokenController.OnDroppedEvent != null)
		{
			LootableFoodTokenController.OnDroppedEvent.Invoke(this);
		}

		// Listeners are notified before the base transition runs.
		base.ToClickable();
	}

	protected override void DoSpecificUpdate()
	{
		if (_currentState == ItemState.Disappear || _currentState == ItemState.BeeingLooted)
		{
			return;
		}

		if (_glowRenderer != null)
		{
			_glowTimer += Time.deltaTime;

			// With period 1, timer 0 gives cos 1, so lerped 1 and alpha 1; timer 0.5 gives cos -1,
			// so lerped 0 and alpha 0.25.
			float lerped = (Mathf.Cos(_glowTimer * _glowPeriod * 2 * Mathf.PI) * 0.5f) + 0.5f; // Maps to [0; 1]

			_currentColor.a = Mathf.Lerp(0.25f, 1f, lerped);

			_glowRenderer.material.SetColor("_Color", _currentColor);
		}
	}

	private void SetGlow()
	{
		if (_glowRenderer == null)
		{
			return;
		}

		// _glowEnabled is never assigned in this class, so it stays false and SetGlow hides the
		// glow renderer.
		if (!_glowEnabled)
		{
			_glowRenderer.enabled = false;
		}

		_baseMaterial = _glowRenderer.material;
		_currentColor = _baseMaterial.GetColor("_Color");

		_glowRenderer.material = new Material(_baseMaterial);
		_glowRenderer.material.SetColor("_Color", _currentColor);
	}

	protected override void SpecificReset()
	{
		if (_glowRenderer != null && _baseMaterial != null)
		{
			RestoreGlowMaterial(_glowRenderer, _baseMaterial);
		}
	}
}
