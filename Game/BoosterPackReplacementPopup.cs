/*
 * Lists the card pairs swapped out by a pack, taken from the first popup argument. Each pair gets
 * a row built from a prefab under the grid and initialised with the pair's key and value.
 */
using UnityEngine;
using Valbezo.Game;
using System.Collections.Generic;

public class BoosterPackReplacementPopup : AbstractValbezoPopup {

	[SerializeField]
	private GameObject _replacementCardPrefab = null;
	
	[SerializeField]
	private UITable _gridPannel = null;

	private List<KeyValuePair<LootItem,LootItem>> _cardReplaced = new List<KeyValuePair<LootItem,LootItem>>();
	
	public override void ShowPopup (object[] args)
	{
		if(args.Length != 0)
		{
			// With empty args the list keeps its earlier value, an empty list at first, so no rows
			// are added.
			_cardReplaced = args[0] as List<KeyValuePair<LootItem,LootItem>>;
		}
		else
		{
			Debug.LogError("[Replacement Popup] Args empty !");
		}

		DisplayCards();
	}

	private void DisplayCards()
	{
		foreach (KeyValuePair<LootItem,LootItem> item in _cardReplaced)
		{
			ReplacementCardItem card = NGUITools.AddChild(_gridPannel.gameObject, _replacementCardPrefab.gameObject).GetComponent<ReplacementCardItem>();
			card.Init(item.Key, item.Value);
		}
		
		UIDraggablePanel pan = GetComponentInChildren<UIDraggablePanel>();
		
		// Every drag content child is pointed at the single draggable panel, so dragging any row
		// scrolls the whole list.
		foreach(UIDragPanelContents panelContent in GetComponentsInChildren<UIDragPanelContents>())
		{
			panelContent.draggablePanel = pan;
		}
		UserSettings.Instance.Synchronize();
	}
	void OnExit()
	{
		base.OnFinish();
	}

	public override void OnBackActionCalled ()
	{
		OnExit();
	}
}
