/*
 * Shows the cards of an opened pack, adds them to the player's collection and describes the card
 * currently centered in a scrolling row. ShowPopup reads a title key and either a loot list or the
 * "LoottablePopup" string. InitLootAndAddCards then adds the cards by one of three routes,
 * collecting insertion outcomes and replaced pairs. DisplayCards spawns one widget per loot,
 * registers it in a widget-to-loot map and fills the labels. When centering finishes, the labels
 * are refreshed for the centered card. On exit, any replacements are passed on to the replacement
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo.Utils;
using Valbezo.Extensions;

public class BoostsPackPopup : AbstractValbezoPopup {

	[SerializeField]
	private AbstractValbezoPopup _replaceCardPopup = null;

	[SerializeField]
	private UILabel _title = null;
	
	[SerializeField]
	private UILabel _permanentLabel = null;

	[SerializeField]
	private UILabel _damageLabel = null;

	[SerializeField]
	private GameObject _passiveCardPrefab = null;

	[SerializeField]
	private GameObject _powerCardPrefab = null;
	
	[SerializeField]
	private UITable _gridPannel = null;

	private List<LootItem> _loots = null;

	/// <summary>
	/// This field is filled only on the loot-table and out-of-game routes. The in-game route leaves
	/// it alone, and that is the case where _isInGamePause is true and DisplayCards does not read
	/// it.
	/// </summary>
	private Dictionary<LootItem, PlayerCardAutoSelection.CardInsertionResult> result;

	[SerializeField]
	private UICenterOnChild _centerOnChild = null;
	private GameObject _centered = null;

    private bool _isInGame = false;
    private bool _isInGamePause = false;

    private Vector3 _baseScale = new Vector3 (1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Maps each spawned card widget to its loot, so the centered widget can be turned back into a
    /// card for the labels.
    /// </summary>
    Dictionary<GameObject, LootItem> objects = new Dictionary<GameObject, LootItem> ();

    /// <summary>
    /// Holds the card pairs swapped out when loot is inserted into the player's cards. The add
    /// calls fill it, and OnExit hands it to the replacement popup.
    /// </summary>
    private List<KeyValuePair<LootItem,LootItem>> _cardReplaced = new List<KeyValuePair<LootItem, LootItem>>();

    private string _loottablePopup = string.Empty;

	public override void ShowPopup (object[] args)
	{
		// The list is reset on every show, so replacements from an earlier pack are not shown
		// again.
		_cardReplaced = new List<KeyValuePair<LootItem, LootItem>>();

		_title.GetComponent<UILabelValbezo>().KeyLoc = args[0] as string;
		// A string second argument leaves _loots as it was; the loot-table route then rebuilds it
		// from the deck manager's result.
		if (args[1] != null)
        {
            if(args[1] is List<LootItem>)
            {
			_loots = args[1] as List<LootItem>;
            }
            else if(args[1] is string)
            {
                _loottablePopup = args[1] as string;
            }

		}

        _isInGame = CavemenSingleton.MenuFlow.InGame;
        // A pack counts as an in-game pause pack only when shown in game and not from the loot
        // table. Its cards are then shown as not added, and no replacement popup follows.
        _isInGamePause = _isInGame && _loottablePopup != "LoottablePopup";

        InitLootAndAddCards();

		UIDraggablePanel dragPanel = GetComponentInChildren<UIDraggablePanel> ();
		
		Transform camTrans = dragPanel.panel.cachedTransform;
		
		
		
		// Springs the scroll panel back to x 0 while keeping its y and z, so the row starts from
		// its left end.
		SpringPanel.Begin (dragPanel.gameObject, new Vector3 (0f, camTrans.localPosition.y, camTrans.localPosition.z), 0);
		
		// The handler is added on each show. From then on, every time centering finishes the
		// labels follow the centered card.
		_centerOnChild.onFinished += DragFinished;
	}

	private void DragFinished()
	{
		LootItem loot = null;
		// Looks up which loot the centered widget shows; loot stays null if that widget was not
		// registered by InitItem.
		objects.TryGetValue (_centerOnChild.centeredObject, out loot);
		
		ChangeLabel (loot);
	}

    private List<LootItem> DictionaryToList(Dictionary<LootItem, PlayerCardAutoSelection.CardInsertionResult> result)
    {
        var output = new List<LootItem>();
        foreach (KeyValuePair<LootItem, PlayerCardAutoSelection.CardInsertionResult> item in result)
        {
            output.Add(item.Key);
        }
        return output;
    }

    private void  InitLootAndAddCards()
    {
        // On the loot-table route the deck manager chooses the cards, records replacements and
        // returns outcomes. The keys of those outcomes become the list to display.
        if(_loottablePopup == "LoottablePopup")
        {
            result = CavemenSingleton.DeckManager.AddLootedCardsToPlayerCards(_cardReplaced);
            _loots = DictionaryToList(result);
        }
        else if (_isInGame)
		{
            // In game the cards go straight into the deck and hand, and no insertion outcomes are
            // kept.
            CavemenSingleton.DeckManager.AddCardsToDeckAndFillHandForPack(_loots);
		}
		else
        {
            // Out of game the given loot is inserted into the player's cards, and any swapped
            // cards are added to _cardReplaced.
            result = CavemenSingleton.PlayerCardAutoSelection.AddLootListInPlayerCards(_loots, _cardReplaced);
        }

		DisplayCards();
	}
	
	private void DisplayCards()
	{
		// An empty list builds nothing and leaves the labels as they were.
		if (_loots.Count == 0) return;
		// The table gets one column per card so all cards sit in one row. For example, 8 loots in
		// a 4-column table set it to 8 columns.
		if(_gridPannel != null && _loots.Count > _gridPannel.columns)
		{
			_gridPannel.columns = _loots.Count;       
		}
		foreach (LootItem loot in _loots)
		{
			if(loot is PassiveCard)
			{
				HUDPassiveCardBoostPack card = NGUITools.AddChild(_gridPannel.gameObject, _passiveCardPrefab.gameObject).GetComponent<HUDPassiveCardBoostPack>();
				InitItem(card.gameObject, loot);
				card.SetCard(loot as PassiveCard);
                if (_isInGamePause)
				{
                    card.HandleAddToDeck(false,false);
                }else
                {
                    PlayerCardAutoSelection.CardInsertionResult cardInsertionResult;
                    // A card is marked as added only when its outcome exists and reports it as
                    // inserted.
                    card.HandleAddToDeck (result.TryGetValue(loot, out cardInsertionResult) && cardInsertionResult.Inserted);
				}
				
			}
			else if (loot is PowerCard)
			{
				HUDPowerCardBoostPack card = NGUITools.AddChild(_gridPannel.gameObject, _powerCardPrefab.gameObject).GetComponent<HUDPowerCardBoostPack>();
				InitItem(card.gameObject, loot);
                card.SetCard(loot as PowerCard);
                if (_isInGamePause)
				{
                    card.HandleAddToDeck(false,false);
                }
                else
                {
                    PlayerCardAutoSelection.CardInsertionResult cardInsertionResult;
                    card.HandleAddToDeck (result.TryGetValue(loot, out cardInsertionResult) && cardInsertionResult.Inserted);
				}
			}
			
			// This runs once per card and re-links every drag content, the new one included, to
			// the draggable panel.
			UIDraggablePanel pan = GetComponentInChildren<UIDraggablePanel> ();
			
			foreach(UIDragPanelContents panelContent in GetComponentsInChildren<UIDragPanelContents>())
			{
				panelContent.draggablePanel = pan;
			}
		}
		LootItem li = null;
		
		// The labels start with whichever card widget GetComponentInChildren finds first under the
		// grid.
		objects.TryGetValue ( _gridPannel.GetComponentInChildren<UIDragPanelContents>().gameObject, out li);
		
		ChangeLabel (li);
		Valbezo.Game.UserSettings.Instance.Synchronize();
	}

	private void InitItem(GameObject go, LootItem item)
	{
		// The drag component lets the card scroll the panel and be found by centering. objects.Add
		// throws if the same widget is registered twice.
		go.AddComponent<UIDragPanelContents> ();
		
		objects.Add (go, item);
		
		if(_centered == null)
		{
			_centered = go;
		}
	}


	private void ChangeLabel (LootItem loot)
	{
		string desc = string.Empty;
		if (loot.GetType ().IsDerivedFromType<PowerCard>())
		{
			if((loot as PowerCard).UniqueUse){
				_permanentLabel.GetComponent<UILabelValbezo>().KeyLoc = "Duration_Consumable";
			}else{
				_permanentLabel.GetComponent<UILabelValbezo>().KeyLoc = "Duration_Permanent";
			}
			if((loot as PowerCard).Rarity == PowerCard.ERarity.ELITE)
			{
				desc = ValbezoLocManager.GetLocalisation(CardsSpriteInfo.LockKeyPowerEffectElite[(int) (loot as PowerCard).EffectType]);
			}
			else
			{
				desc = ValbezoLocManager.GetLocalisation(CardsSpriteInfo.LockKeyPowerEffect[(int) (loot as PowerCard).EffectType]);
				desc = desc.Replace("@Time@",GetPowerDurationByRarity((loot as PowerCard).Rarity));
			}
			desc = desc.Replace("@Number@",(loot as PowerCard).Damage.ToString());
		}
		else if (loot.GetType ().IsDerivedFromType<PassiveCard>())
		{
			if((loot as PassiveCard).UniqueUse){
				_permanentLabel.GetComponent<UILabelValbezo>().KeyLoc = "Duration_Consumable";
			}else{
				_permanentLabel.GetComponent<UILabelValbezo>().KeyLoc = "Duration_Permanent";
			}
			desc = ValbezoLocManager.GetLocalisation(CardsSpriteInfo.LockKeyPassiveEffect[(int)(loot as PassiveCard).PassiveEffect]);
            desc = desc.Replace("@Number@",GetNumberPassiveCard(loot as PassiveCard));
		}
		_damageLabel.text = desc;
	}
				
   /// <summary>
   /// STANDARD_1 gives 60, STANDARD_2 gives 70, and any other rarity gives 90.
   /// </summary>
   private string GetPowerDurationByRarity(PowerCard.ERarity rarity)
   {
		switch(rarity)
		{
		case PowerCard.ERarity.STANDARD_1:
			return "60";
		case PowerCard.ERarity.STANDARD_2:
			return "70";
		default:
			return "90";
		}
   }

    /// <summary>
    /// The three boost effects show the boost amount and food regen shows the key of its pair.
    /// Every other effect shows the value of the slow pair.
    /// </summary>
    private string GetNumberPassiveCard(PassiveCard card)
    {
		switch(card.PassiveEffect)
		{
        case PassiveCard.EPassiveEffect.BURNING_BOOST:
		case PassiveCard.EPassiveEffect.ICE_BOOST:
		case PassiveCard.EPassiveEffect.PIERCING_BOOST:
				 return CavemenSingleton.PassiveCardManager.GetBoost(card.PassiveEffect,card.Strength,card.Rarity).ToString();
        case PassiveCard.EPassiveEffect.FOOD_REGEN:
				 return CavemenSingleton.PassiveCardManager.GetFoodRegen(card.Strength, card.Rarity).Key.ToString();
		default:
				 return CavemenSingleton.PassiveCardManager.GetSlow(card.Strength, card.Rarity).Value.ToString();
	 	}

    }
	
	void OnExit()
	{
        // The replacement popup is requested only outside the in-game pause case and only when at
        // least one card was swapped. It is asked for before base.OnFinish runs.
        if(!_isInGamePause && _cardReplaced.Count != 0)
        {
            NotificationsManager.AskForPopup(_replaceCardPopup, this.transform.parent.transform, new object[] {_cardReplaced});
        }
        base.OnFinish();
	}

	public override void OnBackActionCalled ()
	{
		OnExit();
	}
}
