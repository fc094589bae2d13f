/*
 * Passive card loot item. Dropping clears the looted flag, tints a per-item glow copy with the
 * rarity colour, raises a static dropped event and plays a rarity sound. Clicking reports a
 * passive card collection, adds the card to the deck, raises a looted event and plays a collect
 * sound; disappearing raises its own event. While enabled, it listens to the card collection
 * missions current at enable time and stacks floating progress texts above the card, but only
 * during the collection report.
 */
using UnityEngine;

public class LootablePassiveCardController : LootableItemController<PassiveCard>
{
	public delegate void LootEventArgs(LootablePassiveCardController sender);

	public PassiveCard ItemToLoot
	{
		get { return _itemToLoot; }
	}

	public static event LootEventArgs OnDroppedEvent;

	public static event LootEventArgs OnLootedEvent;

	public static event LootEventArgs OnDisapearedEvent;

	[SerializeField]
	private Renderer _glowRenderer = null;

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

	/// <summary>
	/// True only while the collection event is dispatched in OnSpecificItemClicked; it gates the
	/// mission progress texts.
	/// </summary>
	private bool _lastCardLooted;

	/// <summary>
	/// Counts the progress texts shown for the current click so they stack 0.5 units apart; it is
	/// reset after each click.
	/// </summary>
	private int _iteratorMissions = 0;

	private bool _glowEnabled;

	private Material _baseMaterial;

	private float _glowTimer;

	private Color _currentColor = Color.black;

	[SerializeField]
	private float _glowPeriod = 1f;

	private void OnEnable()
	{
		// Subscribes only to missions present now; unlike OnDisable, it does not check
		// MissionManager for null.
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

		SetGlowColor();

		if (LootablePassiveCardController.OnDroppedEvent != null)
		{
			LootablePassiveCardController.OnDroppedEvent.Invoke(this);
		}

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
				else
				{
					Debug.LogWarning("Sound _soundCardDropRarity3 is null");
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
			// Rarities outside these four play no drop sound.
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

		// _glowEnabled is never assigned, so this always hides the glow renderer.
		if (!_glowEnabled)
		{
			_glowRenderer.enabled = false;
		}

		_currentColor = CavemenSingleton.PowerManager.GetPowerRarityColor(_itemToLoot.Rarity);

		// The first drop captures the renderer's material as the base. Later drops destroy the
		// copy left by the previous drop, unless it is the base. Then a fresh copy is made, so
		// each drop starts from the base with the new rarity colour.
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

		// The timer advances even without a renderer and is never reset here, so the pulse phase
		// carries over between drops.
		_glowTimer += Time.deltaTime;

		if (_glowRenderer != null)
		{
			float lerped = (Mathf.Cos(_glowTimer * _glowPeriod * 2 * Mathf.PI) * 0.5f) + 0.5f; // Maps to [0; 1]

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
		// The flag is raised only around ReceiveEventData, so mission callbacks fired during that
		// call show progress text and later ones do not; the stack counter then restarts at zero.
		_lastCardLooted = true;

		CollectCardEventData eventData = new CollectCardEventData();
		eventData.IsPassiveCard = true;

		EventManagerCaveman.Instance.ReceiveEventData(eventData);

		_lastCardLooted = false;
		_iteratorMissions = 0;

		CavemenSingleton.DeckManager.AddCardToDeck(_itemToLoot);

		if (LootablePassiveCardController.OnLootedEvent != null)
		{
			LootablePassiveCardController.OnLootedEvent.Invoke(this);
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

		if (LootablePassiveCardController.OnDisapearedEvent != null)
		{
			LootablePassiveCardController.OnDisapearedEvent.Invoke(this);
		}
	}

	private void OnCollectCardsMissionProgress(CollectCardsMission mission, int progress)
	{
		if (_lastCardLooted)
		{
			Transform transformText = base.transform;
			Vector3 cardPosition = base.transform.position;

			// transformText is the card's own Transform, so the card itself is moved up by 0.5 per
			// earlier text (0, 0.5, 1.0) for WriteText and put back afterwards.
			transformText.position = new Vector3(base.transform.position.x, base.transform.position.y + 0.5f * _iteratorMissions, base.transform.position.z);

			CavemenSingleton.AnimatedTextManager.WriteText(progress + " / " + mission.CollectCardsProperties.NbCard, "MissionProgressFeedback", transformText);

			transformText.position = cardPosition;

			_iteratorMissions += 1;
		}
	}

	private void OnDisable()
	{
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
