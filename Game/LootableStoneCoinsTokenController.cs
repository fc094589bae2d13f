/*
 * Stone coin token loot item. Dropping clears the looted flag, plays a drop sound and gives the
 * glow renderer its own material copy, and frame updates pulse that copy's alpha. A click credits
 * the coins to both the shop's money item and the stone coin manager, reports a coin collection
 * event and shows the amount as floating text. While enabled, it listens to coin collection
 * missions and stacks progress texts above the token, but only during the collection report.
 */
using UnityEngine;

public class LootableStoneCoinsTokenController : LootableItemController<StoneCoinsToken>
{
	[SerializeField]
	private SimpleFx _soundStoneCoinsDrop;

	private bool _lastTokenLooted;
	private int _iteratorMissions = 0;

	private bool _glowEnabled;

	[SerializeField]
	private Renderer _glowRenderer;

	private float _glowTimer;

	private Material _baseMaterial;

	[SerializeField]
	private float _glowPeriod = 1f;

	private Color _currentColor = Color.black;

	private void OnEnable()
	{
		// Subscribes only to coin missions present at enable time; MissionManager is not
		// null-checked here, unlike OnDisable.
		foreach (IMission mission in CavemenSingleton.MissionManager.CurrentMissions)
		{
			if (mission is CollectCoinsMission)
			{
				(mission as CollectCoinsMission).EventOnNewCollectCoin += OnCollectCoinsMissionProgress;
			}
		}
	}

    public override void StartDropping(Vector3 startPosition, Vector3 endPosition, float duration, float gravity)
    {
        base.StartDropping(startPosition, endPosition, duration, gravity);

        _lastTokenLooted = false;

        if (_soundStoneCoinsDrop != null)
        {
            _soundStoneCoinsDrop.StartFx();
        }
        else
        {
            Debug.LogWarning("Sound _soundStoneCoinsDrop is null");
        }

        SetGlow();
    }

    protected override void OnSpecificItemClicked()
	{
        // The flag is true only across the credit and ReceiveEventData calls, so only mission
        // updates raised inside them produce progress text.
        _lastTokenLooted = true;

        Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(_itemToLoot.StoneCoins);
		CavemenSingleton.StoneCoinsTokenManager.AddStoneCoins(_itemToLoot.StoneCoins);

		CollectCoinEventData eventData = new CollectCoinEventData();
		eventData.StoneCoins = _itemToLoot.StoneCoins;

		EventManagerCaveman.Instance.ReceiveEventData(eventData);

		CavemenSingleton.AnimatedTextManager.WriteText(_itemToLoot.StoneCoins.ToString(), "LootMoneyFeedback", transform);

		_lastTokenLooted = false;
        // Resets the stacking so that the next click starts at offset zero.
        _iteratorMissions = 0;
	}

	private void OnCollectCoinsMissionProgress(CollectCoinsMission mission, int progress)
	{
		if (_lastTokenLooted)
		{
			Transform transformText = base.transform;
			Vector3 originalPosition = transformText.position;

			// Offsets the token's own Transform by 0.5 units per text already written this click
			// (the second text sits at +0.5) and restores it after WriteText; progress 3 with
			// NbCoins 10 reads "3 / 10".
			transformText.position = new Vector3(base.transform.position.x, base.transform.position.y + 0.5f * _iteratorMissions, base.transform.position.z);

			CavemenSingleton.AnimatedTextManager.WriteText(progress + " / " + mission.CollectCoinsProperties.NbCoins, "MissionProgressFeedback", transformText);

			transformText.position = originalPosition;

			_iteratorMissions += 1;
		}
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

		if (!_glowEnabled)
		{
			_glowRenderer.enabled = false;
		}

		// Each drop recaptures the renderer's current material as the base and then assigns a
		// copy; the glow colour comes from that material, not from a rarity.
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

	private void OnDisable()
	{
		if (CavemenSingleton.MissionManager != null)
		{
			foreach (IMission mission in CavemenSingleton.MissionManager.CurrentMissions)
			{
				if (mission is CollectCoinsMission)
				{
					(mission as CollectCoinsMission).EventOnNewCollectCoin -= OnCollectCoinsMissionProgress;
				}
			}
		}
	}
}
