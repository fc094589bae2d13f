/*
 * Heap button that toggles a highlighted top-card selection with the HUD controller. The first
 * release lights the highlight and reports a top-card press. Later releases report an unselect
 * until OnUnSelection clears the state.
 */
using UnityEngine;

[AddComponentMenu("CavemanGUI/Interaction/CardButtonHeap")]
public class CardButtonHeap : UIButton {

	[SerializeField] private HUDInGameController _hudIngameController = null;
	[SerializeField] private UISprite _highlight = null;
	private bool _isPressed = false;
	
	public bool Enabled = true; 
	
	private void Awake()
	{
		_highlight.enabled = false;
	}
	
	public override void OnPress(bool isPressed) 
	{
		// Presses are ignored while disabled, out of game, or when the deck or the HUD has no top
		// card; the base button then sees nothing.
		if(!Enabled || !CavemenSingleton.InGameFlow.InGame || CavemenSingleton.DeckManager.TopCard == null || CavemenSingleton.HUDInGameController.CurrentTopCard == null)
		{
			return;
		}
		
		
		base.OnPress(isPressed);
		
		if(!isPressed && _hudIngameController != null)
		{
			// Only a release acts; the press half just goes to the base button.
			if(_isPressed){
				_hudIngameController.HeapButtonUnSelected();
			} else {
				_isPressed = true;
				_highlight.enabled = true;
				_hudIngameController.TopCardButtonPressed();
			}
		}
	}
	
	public void OnUnSelection()
	{
		_isPressed = false;
		_highlight.enabled = false;
	}
}
