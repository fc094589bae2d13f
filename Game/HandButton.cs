/*
 * One hand slot button that follows the deck manager's events. It glows when its slot index is the
 * selected card and is marked as an empty socket when its card is consumed. A release selects its
 * card, or in the HUD's selection mode passes its index to the HUD to place a card there. While
 * UpdateSelectionMode is called each frame, _nextBumpTime counts down and replays the selection
 * tween. The value -1 switches that countdown off.
 */
using UnityEngine;

public class HandButton : UIButton {
	
	[SerializeField]
	private UISprite _selectionGlow = null;
	
	[SerializeField]
	private UISprite _emptySocketSprite = null;
	
	[SerializeField]
	private HUDInGameController _hudInGame = null;
	
	private int _handIndex = 0;
    public int HandIndex {
        get { return _handIndex; } 
        set { _handIndex = value; }
    }
	
	[SerializeField]
	private UITweener _selectionModeTween;

	private bool _isEmptySocket = false;

	/// <summary>
	/// Seconds left until the next selection bump; -1 stops the countdown.
	/// </summary>
	private float _nextBumpTime = 0;

    public void Init() 
	{
		if(_selectionModeTween != null){_selectionModeTween.enabled = false;}
		// Init reads _handIndex, so HandIndex must be set first. The glow starts only on slot 0,
		// and only when the hand is not empty.
		if(_selectionGlow != null) EnableSelection(_handIndex == 0 && !CavemenSingleton.DeckManager.HandEmpty);
		if(_emptySocketSprite != null) _emptySocketSprite.enabled = false;
        
        // Both handlers are removed again in OnDestroy.
        CavemenSingleton.DeckManager.NewCardSelected += NewCardSelectedFx;
		CavemenSingleton.DeckManager.OnCardUnusable += CardConsumed;
    }

	void OnDestroy()
	{
		CavemenSingleton.DeckManager.NewCardSelected -= NewCardSelectedFx;
		CavemenSingleton.DeckManager.OnCardUnusable -= CardConsumed;
	}
	
	public void DisableSelectionMode()
	{
		if(_selectionModeTween != null)
		{
			_selectionModeTween.Reset();
            _nextBumpTime = -1;
		}
		if(_emptySocketSprite != null) _emptySocketSprite.enabled = false;
	}

	public bool IsEmptySocket(){
		return _isEmptySocket;
	}

	public bool EmptySocket
	{
		set
		{
			_isEmptySocket = value;
		}
	}

	public void PlayBumpEffect(float delay)
	{
		if(_selectionModeTween == null)
			return;

		_nextBumpTime = delay;
	}

	public void UpdateSelectionMode()
	{
		if(_nextBumpTime != -1)
		{
			// For example, with a 0.5 s delay and 0.2 s frames the bump fires on the third frame
			// at -0.1. The next bump then comes 0.1 s sooner than the effect duration, so the
			// overshoot carries over.
			_nextBumpTime -= Time.deltaTime;
			if(_nextBumpTime < 0)
			{
				_selectionModeTween.Reset();
				_selectionModeTween.Play(true);
				_nextBumpTime += _hudInGame.SelectionModeEffectDuration;
			}
		}
	}
	
	public void EnableEmptySocket(bool enabled)
	{
		_nextBumpTime = -1;
		if(_emptySocketSprite != null) _emptySocketSprite.enabled = enabled;
	}
	
	public override void OnPress(bool isPressed)
	{		
		// The button acts only on release, and only in game.
		if(isPressed || !CavemenSingleton.InGameFlow.InGame)
			return;
		if (_hudInGame == null)
		{
			Debug.LogWarning("Heap Button Null: did you forget to asign it?");
		}

		if(_hudInGame.SelectionMode)
		{
			AddNewCard();			
		}
		else
		{
			NewSelectionCard();
		}
	}
	
	public void AddNewCard()
	{
		_hudInGame.CardHasBeenSelected(_handIndex);
		_isEmptySocket = false;
	}
	
	public void NewSelectionCard()
	{
		CavemenSingleton.DeckManager.SelectHandCard(_handIndex);
	}

	public override void OnHover(bool isOver)
	{
	}

	private void NewCardSelectedFx(int index)
	{
		if(_selectionGlow == null) return;
		if (index == _handIndex)
		{
			EnableSelection(true);
		}
		else
		{
			EnableSelection(false);
		}
		

	}

	private void CardConsumed(int index)
	{
		if(index != _handIndex) return;
		EnableSelection(false);
		_isEmptySocket = true;
		// In selection mode a consumed slot hides its empty-socket sprite and stops its bump
		// countdown.
		if(_hudInGame.SelectionMode) { EnableEmptySocket(false);}
	}
	

	private void EnableSelection(bool enable)
	{
		if(enable)
		{
			_selectionGlow.alpha = 1;
		}
		else
		{
			_selectionGlow.alpha = 0;
		}
	}

	public void EnableHandButton(bool state)
	{
		collider.enabled = state;
	}
}
