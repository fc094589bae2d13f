/*
 * Teaches the basic attack on a single enemy. StartTuto moves the camera toward the spawn point.
 * When the move ends, InitTutoRequirements spawns the enemy, puts an arrow on the spawn point and
 * sets input flags the first time only, then shows the popup. The enemy's DIED event ends the
 * step, and its later REALLY_DIED event unsubscribes, resets and destroys it. Until the step ends,
 * Update re-aims the camera 20 seconds after each popup close, which shows the popup again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialBasicAttack : AbstractTuto
{
	[SerializeField]
	private Character 			_characterPrefab;

	private Character 			_characterInstance;

	[SerializeField]
	private Transform 			_spawnPoint;

	[SerializeField]
	private ArrowEffectData 	_arrowEffect;

	private AbstractTuto.TutoEnded 	_endCallback;

	private bool _inTuto;

	private bool _popupHasBeenClosed;
	private float _popupTimer;

	/// <summary>
	/// Guards the one-time setup, so reminder passes through CameraMoveEnded only show the popup
	/// again.
	/// </summary>
	private bool _firstPopupDisplay = true;
	
	public override void Init()
	{
		
	}

	public override void StartTuto(AbstractTuto.TutoEnded callback)
	{
		_inTuto = true;
		// The aim point is the spawn point moved 6 units toward negative z.
		CavemenSingleton.CameraControllerInstance.AimPoint(new Vector3(_spawnPoint.position.x, _spawnPoint.position.y, _spawnPoint.position.z - 6), CameraMoveEnded);
		_endCallback = callback;
	}

	public override void PopupClosed()
	{
		_popupHasBeenClosed = true;
	}

	private void CameraMoveEnded()
	{
		InitTutoRequirements();
	}

	private void InitTutoRequirements()
	{
		if(_firstPopupDisplay)
		{
			InitCharacter();
			ManageArrows();
			EnableDisableGesturesAndFeatures();
			_firstPopupDisplay = false;
		}
		CavemenSingleton.TutorielPopupManager.ShowPopupTuto("4-BasicAttack", PopupClosed);
	}

	private void InitCharacter()
	{
		_characterInstance = Instantiate(_characterPrefab) as Character;
		_characterInstance.transform.position = _spawnPoint.position;
		_characterInstance.OverrideStatFromDifficulty();
		_characterInstance.StartInWave();

		_characterInstance.SomethingHappenToThisCharacter += EnemyKilled;
	}

	private void ManageArrows()
	{
		_arrowEffect.Target = _spawnPoint;

		List<ArrowEffectData> dataList = new List<ArrowEffectData>();
		dataList.Add(_arrowEffect);

		CavemenSingleton.FeedbackArrowManager.StartEffect("TutorialBasicAttack", dataList);
	}

	private void EnableDisableGesturesAndFeatures()
	{
		// Tap is enabled for the attack, while power cards are kept from disappearing and items
		// cannot be looted.
		TapGesture.TapGestureEnabled = true;
		LootableItemController<PowerCard>.LootCanDisappear = false;
		InGameInputController.CanLootItem = false;
	}

	public void EnemyKilled(GameObject character, Character.ECharacterEventType eEventType)
	{
		// DIED and REALLY_DIED are handled separately: the step ends on the first, while the
		// character object is removed only on the second.
		if(eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_DIED)
		{
			CavemenSingleton.FeedbackArrowManager.StopEffect("TutorialBasicAttack");
			CavemenSingleton.TutorielPopupManager.PopupHasBeenDisplayed();

			if(_endCallback != null)
			{
				_endCallback(this);
			}

			// Stops the popup reminder in Update.
			_inTuto = false;
		}

		if(eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED)
		{
			Character character1 = character.GetComponent<Character>();
			character1.SomethingHappenToThisCharacter -= EnemyKilled;
			character1.Reset();

			// Destroys the GameObject passed by the event, which is the one carrying the Character
			// component.
			Destroy(character);
		}
	}
	
	void Update()
	{
		if(CavemenSingleton.InGameFlow.Paused || !_inTuto)
			return;

		if(_popupHasBeenClosed)
		{
			_popupTimer += Time.deltaTime;
			// After 20 seconds of unpaused time since the last close, the camera move repeats and
			// its callback shows the popup again.
			if(_popupTimer > 20.0f)
			{
				_popupTimer = 0.0f;
				_popupHasBeenClosed = false;
				CavemenSingleton.CameraControllerInstance.AimPoint(new Vector3(_spawnPoint.position.x, _spawnPoint.position.y, _spawnPoint.position.z - 6), CameraMoveEnded);
			}
		}
	}
}
