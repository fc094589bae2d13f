/*
 * Power card loot item. Dropping clears the looted flag, raises a static dropped event, tints a
 * per-item glow copy with the rarity colour and plays a rarity sound. Clicking reports a
 * non-passive card collection, then hands the card either to an override loot method or to the
 * deck. It then raises a looted event and plays a collect sound; disappearing raises its own
 * event. While enabled, it listens to card collection missions and shows stacked progress texts
 * only for callbacks that arrive during the collection report.
 */
using UnityEngine;

public class LootablePowerCardController : LootableItemController<PowerCard>
{
	public delegate void LootEventArgs(LootablePowerCardController sender);

	public delegate void LootMethod(LootItem card);

	/// <summary>
	/// The override needs both this flag and a non-null OverridedLootMethod; otherwise the card
	/// goes to the deck. Both are static, so they apply to every instance.
	/// </summary>
	public static bool OverrideLootMethod = false;
	public static LootMethod OverridedLootMethod;

	public PowerCard ItemToLoot
	{
		get { return _itemToLoot; }
	}

	public static event LootEventArgs OnDroppedEvent;

	public static event LootEventArgs OnLootedEvent;

	public static event LootEventArgs OnDisapearedEvent;

	private bool _lastCardLooted;
	private int _iteratorMissions = 0;

	[SerializeField]
	private Renderer _glowRenderer;

	[SerializeField]
	private SimpleFx _soundCardCollect;

	[SerializeField]
	private SimpleFx _soundCardDropRarity1;

	[SerializeField]
	private SimpleFx _soundCardDropRarity2;

	[SerializeField]
	private SimpleFx _soundCardDropRarity3;

	[SerializeField]
	private SimpleFx _soundCardDropElite;

	private bool _glowEnabled;
	private Material _baseMaterial;
	private float _glowTimer;
	private Color _currentColor = Color.black;

	[SerializeField]
	private float _glowPeriod = 1f;

	private void OnEnable()
	{
		foreach (IMission mission in CavemenSingleton.MissionManager.CurrentMissions)
		{
			if (mission is CollectCardsMission)
			{
				(mission as CollectCardsMission).EventOnNewCollectCard += OnCollectCardsMissionProgress;
			}
		}
	}

	public override void StartDropping(Vector3 startPosition, Vector3 endPosition, float duration, float gravity)
	{
		base.StartDropping(startPosition, endPosition, duration, gravity);

		_lastCardLooted = false;

		if (LootablePowerCardController.OnDroppedEvent != null)
		{
			// Raised before SetGlowColor, so the glow colour for this drop is not yet applied when
			// listeners run.
			LootablePowerCardController.OnDroppedEvent.Invoke(this);
		}

		SetGlowColor();

		switch (_itemToLoot.Rarity)
		{
			case PowerCard.ERarity.STANDARD_1:

				if (_soundCardDropRarity1 != null)
				{
					_soundCardDropRarity1.StartFx();
				}
				else
				{
					Debug.LogWarning("Sound _soundCardDropRarity1 is null");
				}
				break;
			case PowerCard.ERarity.STANDARD_2:

				if (_soundCardDropRarity2 != null)
				{
					_soundCardDropRarity2.StartFx();
				}
				else
				{
					Debug.LogWarning("Sound _soundCardDropRarity2 is null");
				}
				break;
			case PowerCard.ERarity.STANDARD_3:

				if (_soundCardDropRarity3 != null)
				{
					_soundCardDropRarity3.StartFx();
				}
				break;
			case PowerCard.ERarity.ELITE:

				if (_soundCardDropElite != null)
				{
					_soundCardDropElite.StartFx();
				}
				else
				{
					Debug.LogWarning("Sound _soundCardDropElite is null");
				}
				break;
			default:
				break;
		}
	}

	private void SetGlowColor()
	{
		if (_glowRenderer == null)
		{
			return;
		}

		if (!_glowEnabled)
		{
			_glowRenderer.enabled = false;
		}

		_currentColor = CavemenSingleton.PowerManager.GetPowerRarityColor(_itemToLoot.Rarity);

		// On the first drop, the renderer's instance material becomes the base. On later drops,
		// the copy left by the previous drop is destroyed unless it is the base, and a new copy
		// takes the rarity colour.
		if (_baseMaterial == null)
		{
			_baseMaterial = _glowRenderer.material;
		}
		else if (_glowRenderer.sharedMaterial != _baseMaterial)
		{
			Destroy(_glowRenderer.sharedMaterial);
		}
		_glowRenderer.material = new Material(_baseMaterial);

		_glowRenderer.material.SetColor("_Color", _currentColor);
	}

	protected override void DoSpecificUpdate()
	{
		if (_currentState == ItemState.Disappear || _currentState == ItemState.BeeingLooted)
		{
			return;
		}

		_glowTimer += Time.deltaTime;

		if (_glowRenderer != null)
		{
			float lerped = (Mathf.Cos(_glowTimer * _glowPeriod * 2 * Mathf.PI) * 0.5f) + 0.5f; // Maps to [0; 1]

			// Only alpha pulses: with period 1, timer 0.25 gives cos(π/2) = 0, lerped 0.5 and
			// alpha 0.625.
			_currentColor.a = Mathf.Lerp(0.25f, 1f, lerped);

			_glowRenderer.material.SetColor("_Color", _currentColor);
		}
	}

	protected override void SpecificReset()
	{
		if (_glowRenderer != null && _baseMaterial != null)
		{
			RestoreGlowMaterial(_glowRenderer, _baseMaterial);
		}
	}

	protected override void OnSpecificItemClicked()
	{
		// Set only while ReceiveEventData runs, so OnCollectCardsMissionProgress writes texts only
		// for mission updates raised inside that call.
		_lastCardLooted = true;

		CollectCardEventData eventData = new CollectCardEventData();
		eventData.IsPassiveCard = false;

		EventManagerCaveman.Instance.ReceiveEventData(eventData);

		_lastCardLooted = false;
		// Restarts the text stacking so that the first text of the next click sits at the card's
		// own height.
		_iteratorMissions = 0;

		// Whichever path runs, the looted event and collect sound below still follow.
		if (OverrideLootMethod && OverridedLootMethod != null)
		{
			OverridedLootMethod.Invoke(_itemToLoot);
		}
		else
		{
			CavemenSingleton.DeckManager.AddCardToDeck(_itemToLoot);
		}

		if (LootablePowerCardController.OnLootedEvent != null)
		{
			LootablePowerCardController.OnLootedEvent.Invoke(this);
		}

		if (_soundCardCollect != null)
		{
			_soundCardCollect.StartFx();
		}
		else
		{
			Debug.LogWarning("Sound _soundCardCollect is null");
		}
	}

	public override void ToDisappear()
	{
		base.ToDisappear();

		if (LootablePowerCardController.OnDisapearedEvent != null)
		{
			LootablePowerCardController.OnDisapearedEvent.Invoke(this);
		}
	}

	private void OnCollectCardsMissionProgress(CollectCardsMission mission, int progress)
	{
		if (_lastCardLooted)
		{
			Transform transformText = base.transform;
			Vector3 originalPosition = base.transform.position;

			// Moves the card's own Transform up 0.5 units per text already shown for this click
			// (the third text sits at +1.0) so WriteText places it there; the next lines restore
			// the position and advance the counter.
			transformText.position = new Vector3(base.transform.position.x, base.transform.position.y + 0.5f * _iteratorMissions, base.transform.position.z);

			CavemenSingleton.AnimatedTextManager.WriteText(progress + " / " + mission.CollectCardsProperties.NbCard, "MissionProgressFeedback", transformText);

			base.transform.position = originalPosition;

			_iteratorMissions += 1;
		}
	}

	private void OnDisable()
	{
		// Skips unsubscribing when MissionManager is null.
		if (CavemenSingleton.MissionManager != null)
		{
			foreach (IMission mission in CavemenSingleton.MissionManager.CurrentMissions)
			{
				if (mission is CollectCardsMission)
				{
					(mission as CollectCardsMission).EventOnNewCollectCard -= OnCollectCardsMissionProgress;
				}
			}
		}
	}
}
