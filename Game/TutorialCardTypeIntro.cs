/*
 * Introduces card types. It adds a generated card to the deck, points an arrow at the top-card
 * button with attack gestures disabled, and holds the top card in place until the player moves it
 * to the hand. Entering selection mode swaps the arrow for a card-change feedback object, and
 * leaving it swaps them back. Once the card reaches the hand, CardChanged re-enables the gestures
 * and points a new arrow at the enemy held by TutorialTigerIntro. The step ends when that enemy's
 * REALLY_DIED event arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialCardTypeIntro : AbstractTuto
{
	private AbstractTuto.TutoEnded 	_endCallback;

	[SerializeField]
	private ArrowEffectData 	_arrowEffect;
	[SerializeField]
	private ArrowEffectData 	_arrowEffectEnemy;
	[SerializeField]
	private	Transform			_cardChangeFeedbackPrefab;
	private Transform			_cardChangeFeedbackInstance;
	
	[SerializeField]
	PowerCardGen _card;
	public override void Init()
	{
		
	}

	public override void StartTuto(AbstractTuto.TutoEnded callback)
	{
		_endCallback = callback;
		
		CavemenSingleton.TutorielPopupManager.ShowPopupTuto("19b-CardTypeIntro", PopupClosed);
		
		LootItem cardLootItem = _card.Generate();
		
		CavemenSingleton.DeckManager.AddCardToDeck(cardLootItem);
		
		// The target is set here, before StartTopCardFeedback puts _arrowEffect into the effect
		// list.
		_arrowEffect.Target = CavemenSingleton.HUDInGameController._topCardButton.transform;
		EnablePowers(false);
		
		CavemenSingleton.HUDInGameController.OnSelectionModeChange += SelectionModeChange;		
		CavemenSingleton.DeckManager.OnTopCardToHand += CardChanged;
		
		// Keeps the top card from changing until CardChanged clears this flag.
		CavemenSingleton.DeckManager.BlockTopCardUpdate = true;
		
		if (_cardChangeFeedbackPrefab != null) 
		{
			_cardChangeFeedbackInstance = Instantiate(_cardChangeFeedbackPrefab) as Transform;
			// The feedback object sits at the centre of the HUD panel at unit scale, and
			// StopCardChangeFeedback below hides it until selection mode starts.
			_cardChangeFeedbackInstance.parent = CavemenSingleton.HUDInGameController.HUDInGamePanel.transform;
			_cardChangeFeedbackInstance.transform.localPosition = Vector3.zero;
			_cardChangeFeedbackInstance.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		}
		
		StopCardChangeFeedback();
		StartTopCardFeedback();
	}
	
	private void EnablePowers(bool enabled)
	{
        DoubleSlideDownGesture.DoubleSlideDownEnabled = enabled;
        LongPressGesture.LongPressEnabled = enabled;
        TapGesture.TapGestureEnabled = enabled;
	}
	
	private void StartTopCardFeedback()
	{
		List<ArrowEffectData> dataList = new List<ArrowEffectData>();
		dataList.Add(_arrowEffect);
		
		CavemenSingleton.FeedbackArrowManager.StartEffect("CardTypeIntro", dataList);
	}
	
	private void StopTopCardFeedback()
	{
		CavemenSingleton.FeedbackArrowManager.StopEffect("CardTypeIntro");
	}
	
	private void StartCardChangeFeedback()
	{
		if (_cardChangeFeedbackInstance != null)
			_cardChangeFeedbackInstance.gameObject.SetActive(true);
	}
	
	private void StopCardChangeFeedback()
	{
		if (_cardChangeFeedbackInstance != null)
			_cardChangeFeedbackInstance.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// True shows the card-change feedback and removes the arrow; false restores the top-card arrow
	/// and hides the feedback.
	/// </summary>
	public void SelectionModeChange(bool inSelection)
	{
		if(inSelection)
		{
			StopTopCardFeedback();
			StartCardChangeFeedback();
		}
		else
		{
			StartTopCardFeedback();
			StopCardChangeFeedback();
		}
	}
	
	public void CardChanged()
	{
		// Both handlers are removed first, so later selection changes can no longer restart either
		// feedback.
		CavemenSingleton.HUDInGameController.OnSelectionModeChange -= SelectionModeChange;		
		CavemenSingleton.DeckManager.OnTopCardToHand -= CardChanged;
						
		StopTopCardFeedback();
		StopCardChangeFeedback();
		if (_cardChangeFeedbackInstance != null)
			Destroy(_cardChangeFeedbackInstance.gameObject);
		
		EnablePowers(true);
		
		// Requires the running sequence to hold a TutorialTigerIntro whose CharacterInstance is
		// already set; otherwise the subscription below fails with a null reference.
		TutorialTigerIntro tiger_intro = CavemenSingleton.CavemanTutorialLauncher.TutoSequence.GetTuto<TutorialTigerIntro>();
		Character enemy_tiger = tiger_intro.CharacterInstance;
		
		enemy_tiger.SomethingHappenToThisCharacter += EnemyKilled;
		
		_arrowEffectEnemy.Target = enemy_tiger.transform;
		List<ArrowEffectData> dataList = new List<ArrowEffectData>();
		dataList.Add(_arrowEffectEnemy);
		
		CavemenSingleton.FeedbackArrowManager.StartEffect("CardTypeIntroEnemy", dataList);
		
		CavemenSingleton.DeckManager.BlockTopCardUpdate = false;
	}
	
	public void EnemyKilled(GameObject character, Character.ECharacterEventType eEventType)
	{
		// Only REALLY_DIED ends the step; other character events are ignored.
		if(eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED)
		{
			Character character1 = character.GetComponent<Character>();
			character1.SomethingHappenToThisCharacter -= EnemyKilled;
			
			Destroy(character);
							
			CavemenSingleton.FeedbackArrowManager.StopEffect("CardTypeIntroEnemy");
			if(_endCallback != null)
			{
				_endCallback(this);
			}
		}
	}
	
	/// <summary>
	/// Closing the popup does nothing; the step moves on only through CardChanged and the enemy's
	/// death.
	/// </summary>
	public override void PopupClosed()
	{
		
	}
}
