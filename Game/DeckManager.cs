/*
 * Runs the player's cards during a level: a hand of slots, a draw pile, a discard list and one
 * face-up top card that rotates back into the pile on a timer. Awake creates one controller per
 * selected card, then deals three random power cards to slots 0–2, one passive to slot 3, a random
 * top card and a shuffled pile; Start initialises every controller and activates those in hand.
 * Cards gained mid-level are registered through InternalAddCard, become the top card or go to the
 * front of the pile, and can then fill empty hand slots. Hand cards leave only by being replaced
 * with null, so slot indices stay stable, and controllers are looked up by card instance
 * throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeckManager : MonoBehaviour
{
    #region  Deck Add Event
    /// <summary>
    /// Raised with the slot index after a controller has reported its hand card unusable and that
    /// card has been discarded.
    /// </summary>
    public event DeckCardEvent OnCardUnusable;
    public event Action OnTopCardToHand;
    /// <summary>
    /// Receives the new card's controller, the slot index, and whether another card was discarded
    /// from that slot to make room.
    /// </summary>
    public event Action<LootItemController, int,bool> OnNewCardToHand;
    public event Action OnCardAdded;
    /// <summary>
    /// Raised after a pack sets the top card, and after FillTheHand when a top-card fill returned
    /// true.
    /// </summary>
    public event Action OnCardTopHasChangedWithPack;
    public event CardSelected NewCardSelected;
    #endregion

    #region  Top Card Event

    /// <summary>
    /// Event qui arrive quand la top card change chez le deck manager
    /// le boolean est true s'il y avait une top card avant le changement
    /// </summary>
    public event Action<bool> OnTopCardHasChangedAtEndTimer;
    #endregion

    public delegate void DeckCardEvent(int index);
    public delegate void CardSelected(int cardIndex);

    /// <summary>
    /// Index 0 is the front of the pile: added cards and displaced top cards are inserted there,
    /// while timer rotation appends the old top card at the back.
    /// </summary>
    List<LootItem> _playerPile;
    List<LootItem> _playerDiscard;
    /// <summary>
    /// One entry per slot, with null marking an empty slot; ConstructPlayerDeck creates four
    /// entries, slot 3 taking passives and slots 0–2 power cards.
    /// </summary>
    List<LootItem> _playerHand;
    /// <summary>
    /// Power and passive cards gained this level, kept for the end-of-level hand-off in
    /// AddLootedCardsToPlayerCards.
    /// </summary>
    List<LootItem> _lootedItems;

    /// <summary>
    /// A new list of the discard followed by the hand, null slots included, so callers can change
    /// it without touching the deck.
    /// </summary>
    public List<LootItem> CardUsed
    {
        get
        {
            List<LootItem> cards = new List<LootItem>(_playerDiscard);
            cards.AddRange(_playerHand);
            return cards;
        }
    }

    /// <summary>
    /// Counts looted cards but leaves out single-use ones already in the discard or hand: with
    /// three looted cards of which one is a UniqueUse power in the discard, the result is 2,
    /// returned as a float.
    /// </summary>
    public float LootedItemsCount
    {
        get
        {
            int currentLootedCount = 0;
            List<LootItem> cardUsed = CardUsed;
            foreach (LootItem l in _lootedItems)
            {
                // The type checks run before the casts, so a card of any other type is never
                // treated as one-shot and is always counted.
                bool isOneShotCard = (l is PowerCard && (l as PowerCard).UniqueUse) || (l is PassiveCard && (l as PassiveCard).UniqueUse);
                bool hasBeenUsed = isOneShotCard && cardUsed.Contains(l);

                if (!hasBeenUsed)
                {
                    currentLootedCount++;
                }
            }

            return currentLootedCount;
        }
    }

    /// <summary>
    /// Each registered card maps to one controller; Dictionary.Add throws if the same card instance
    /// is registered twice.
    /// </summary>
    Dictionary<LootItem, LootItemController> _itemControllersByCard;
    List<PowerCard> _selectedPowerCards;
    List<PassiveCard> _selectedPassiveCards;

    /// <summary>
    /// Starts at 0 and changes only on a successful SelectHandCard.
    /// </summary>
    int _currentPowerSelectedIndex;

    [SerializeField]
    int _handSize = 4;

    public int HandSize
    {
        get { return _handSize; }
    }


    bool _updateTopCard = true;

    /// <summary>
    /// True both for a hand with no entries and for one whose slots are all null.
    /// </summary>
    public bool HandEmpty
    {
        get
        {
            if (_playerHand.Count == 0)
            {
                return true;
            }

            return (_playerHand.Find((LootItem obj) =>
            {
                return obj != null;
            }) == null);
        }
    }

    public List<LootItem> PlayerHandCards
    {
        get { return _playerHand; }
    }

    /// <summary>
    /// Same length as PlayerHandCards, with null where a slot is empty; a non-null card without a
    /// controller makes the indexer throw.
    /// </summary>
    public List<LootItemController> PlayerHandControllers
    {
        get
        {
            List<LootItemController> result = new List<LootItemController>();
            foreach (LootItem card in _playerHand)
            {
                if (card != null)
                {
                    result.Add(_itemControllersByCard[card]);
                } else
                {
                    result.Add(null);
                }
            }
            return result;
        }
    }

    public Dictionary<LootItem, LootItemController> PowerControllersByCard
    {
        get { return _itemControllersByCard; }
    }

    public int CardRemainingInPile {
        get { return _playerPile.Count; }
    }
    


    [SerializeField]
    float _cardOnTopDuration = 30f;
    /// <summary>
    /// Kept outside the pile while it is shown.
    /// </summary>
    LootItem _topCard;
    /// <summary>
    /// Holds the last non-null top card, even after the top card is cleared, and steers the next
    /// draw in InternalChangeTopCardFromDeck.
    /// </summary>
    LootItem _previousTopCard;
    bool _blockTopCardUpdate;
    /// <summary>
    /// Seconds the current top card has been shown; every path that sets a new top card resets it
    /// to 0.
    /// </summary>
    float _topCardTimer;



    void FireNewCardSelectedEvent(int cardIndex)
    {
        if (NewCardSelected != null)
        {
            NewCardSelected(cardIndex);
        }
    }

    /// <summary>
    /// Callback handed to each controller on Activate: a card no longer in the hand is ignored,
    /// otherwise it is discarded before listeners learn its slot.
    /// </summary>
    void OnLootItemControllerEvent(LootItemController controller)
    {
        int index = _playerHand.IndexOf(controller.Item);
        if (index == -1)
        {
            return;
        }

        DiscardHandCard(index);
        if (OnCardUnusable != null)
        {
            OnCardUnusable(index);
        }
    }

    /// <summary>
    /// Controllers are created before the deal, so every dealt card already has one when Start
    /// activates it.
    /// </summary>
    void Awake()
    {
        _playerPile = new List<LootItem>();
        _playerDiscard = new List<LootItem>();
        _playerHand = new List<LootItem>();
        _lootedItems = new List<LootItem>();

        _itemControllersByCard = new Dictionary<LootItem, LootItemController>();

        // These selection lists are kept, and cards gained later are appended to them.
        _selectedPowerCards = CavemenSingleton.PlayerCardManager.GetPowerCards();
        _selectedPassiveCards = CavemenSingleton.PlayerCardManager.GetPassiveCards();
        CreateAllControllers(_selectedPowerCards,_selectedPassiveCards);
        ConstructPlayerDeck(_selectedPowerCards, _selectedPassiveCards);

        CavemenSingleton.DeckManager = this;

        CheckIntegrity();
    }

    /// <summary>
    /// Only logs problems; nothing is repaired and execution continues.
    /// </summary>
    private void CheckIntegrity()
    {
        foreach (PowerCard card in _selectedPowerCards)
        {
            if (card == null)
            {
                Debug.LogError("[DeckManager] Problem: a Power card is null in the deck !");
            }
            if (!_itemControllersByCard.ContainsKey(card))
            {
                Debug.LogError("[DeckManager] Problem during power card controller creation !");
            }
        }

        foreach (PassiveCard card in _selectedPassiveCards)
        {
            if (card == null)
            {
                Debug.LogError("[DeckManager] Problem: a Passive card is null in the deck !");
            }
            if (!_itemControllersByCard.ContainsKey(card))
            {
                Debug.LogError("[DeckManager] Problem during passive card controller creation !");
            }
        }

        foreach (KeyValuePair<LootItem, LootItemController> ch in _itemControllersByCard)
        {
            if (ch.Value == null)
            {
                Debug.LogError("[DeckManager] A Card has no controller !");
            }
        }
    }

    /// <summary>
    /// Every controller is initialised before any hand card's controller is activated.
    /// </summary>
    void Start()
    {
        foreach (KeyValuePair<LootItem, LootItemController> kvp in _itemControllersByCard)
        {
            kvp.Value.Init();
        }

        foreach (LootItem item in _playerHand)
        {
            if (item != null)
            {
                _itemControllersByCard[item].Activate(OnLootItemControllerEvent);
            }
        }
    }

    /// <summary>
    /// Chooses the controller type from the passive effect, testing boost, then regen, then slow;
    /// an effect matching none only logs, and the card is left without a controller.
    /// </summary>
    void CreatePassiveController(PassiveCard card)
    {
        if (PassiveCardHelper.IsBoost(card.PassiveEffect))
        {
            CreateController<PassiveBoostController>(card);
        }
        else if (PassiveCardHelper.IsRegen(card.PassiveEffect))
        {
            CreateController<PassiveFoodRegenController>(card);
        }
        else if (PassiveCardHelper.IsSlow(card.PassiveEffect))
        {
            CreateController<PassiveSlowController>(card);
        } else
        {
            Debug.Log("Hahaha Tu t'es bien fait avoir, hein: " + card.PassiveEffect);
        }
    }

    void CreatePowerController(PowerCard card)
    {
        CreateController<PowerController>(card);
    }

    /// <summary>
    /// Needs a parameterless constructor; the controller is linked back to its card before being
    /// registered.
    /// </summary>
    void CreateController<T>(LootItem item) where T : LootItemController, new()
    {
        T controller;
        controller = new T();

        controller.Item = item;

        _itemControllersByCard.Add(item, controller);
    }

    /// <summary>
    /// Null entries are skipped here, and CheckIntegrity later logs them.
    /// </summary>
    void CreateAllControllers(List<PowerCard> powerCards, List<PassiveCard> passiveCards)
    {
        foreach (PowerCard card in powerCards)
        {
            if (card != null)
            {
                CreatePowerController(card);
            }
        }
        foreach (PassiveCard card in passiveCards)
        {
            if (card != null)
            {
                CreatePassiveController(card);
            }
        }
    }

    /// <summary>
    /// Empties pile, discard and hand before dealing again; the new deal replaces the top card,
    /// while controllers and the looted list are kept.
    /// </summary>
    void ResetDeck()
    {
        _playerPile.Clear();
        _playerDiscard.Clear();
        _playerHand.Clear();
        ConstructPlayerDeck(_selectedPowerCards, _selectedPassiveCards);
    }

    /// <summary>
    /// Powers first, then passives, in list order; callers draw from the result at random, so this
    /// order does not reach the deck.
    /// </summary>
    List<LootItem> MergeSelectedList(List<PowerCard> powersList, List<PassiveCard> passivesList)
    {
        List<LootItem> list;
        list = new List<LootItem>();

        foreach (PowerCard pow in powersList)
        {
            list.Add(pow);
        }

        foreach (PassiveCard passive in passivesList)
        {
            list.Add(passive);
        }

        return list;
    }

    /// <summary>
    /// Removes and returns a uniformly random element of the list it is given; Random.Range with
    /// int bounds excludes the upper one, giving 0..Count-1, and an empty list makes the indexer
    /// throw.
    /// </summary>
    T PickRandomCardInList<T>(ref List<T> list) where T : LootItem
    {
        int n_card;
        n_card = UnityEngine.Random.Range(0, list.Count);

        T card;
        card = list[n_card];

        list.RemoveAt(n_card);
        return card;
    }

    /// <summary>
    /// Slots 0–2 get power cards and slot 3 a passive, with null for any slot the lists cannot
    /// fill; with two power cards, for example, slot 2 stays null. The rest is merged and drawn out
    /// one random card at a time, which shuffles the top card and the pile.
    /// </summary>
    public void ConstructPlayerDeck(List<PowerCard> powersList, List<PassiveCard> passivesList)
    {
 
        if (powersList.Count > 0)
            _playerHand.Add(PickRandomCardInList<PowerCard>(ref powersList));
        else
            _playerHand.Add(null);

 
        if (powersList.Count > 0)
            _playerHand.Add(PickRandomCardInList<PowerCard>(ref powersList));
        else
            _playerHand.Add(null);

 
        if (powersList.Count > 0)
            _playerHand.Add(PickRandomCardInList<PowerCard>(ref powersList));
        else
            _playerHand.Add(null);

        // Not using a While to avoid infinite loop
 
        if (passivesList.Count != 0)
            _playerHand.Add(PickRandomCardInList<PassiveCard>(ref passivesList));
        else
            _playerHand.Add(null);

        List<LootItem> mergedList;
        mergedList = MergeSelectedList(powersList, passivesList);

        // A top card is drawn from the merged leftovers only while power cards remain; with only
        // passives left there is no top card and they all go into the pile.
        if(powersList.Count > 0)
            TopCard = PickRandomCardInList<LootItem>(ref mergedList);
        else
            TopCard = null;

  

        while (mergedList.Count > 0)
        {
            _playerPile.Add(PickRandomCardInList<LootItem>(ref mergedList));
        }
    }
    
    /// <summary>
    /// NewCardSelected fires before the index is stored, so a handler calling GetSelectedPower
    /// still sees the previous selection.
    /// </summary>
    public bool SelectHandCard(int index)
    {
        if (CanCardBeSelected(index))
        {
            FireNewCardSelectedEvent(index);
            _currentPowerSelectedIndex = index;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Bounds come from _handSize, and only a PowerCard qualifies, so an empty slot or the passive
    /// slot returns false.
    /// </summary>
    public bool CanCardBeSelected(int index)
    {
        if (index < 0 || index >= _handSize)
        {
            return false;
        }

        return _playerHand[index] is PowerCard;
    }


    /// <summary>
    /// Fills only the null slots, from the pile when useTopCard is false and otherwise preferring
    /// the top card; changedTopCard holds the result for the last empty slot handled, and the HUD
    /// fills its empty sockets afterwards.
    /// </summary>
    void FillTheHand(bool useTopCard)
    {
        bool changedTopCard = false;
        for (int i = 0; i < _playerHand.Count; i++)
        {
            LootItem card = _playerHand[i];
            if (card == null)
            {
                if (!useTopCard)
                {
                    PutCardFromDeckInHandExceptTopCard(i);
                }
                else
                {
                    changedTopCard = FillCardInHandUsingTopCard(i);
                }
            }
        }
        CavemenSingleton.HUDInGameController.FillEmptySocket();
        if (changedTopCard && OnCardTopHasChangedWithPack != null)
        {
            OnCardTopHasChangedWithPack();
        }
    }

    /// <summary>
    /// The stored slot is checked again because its card may have been discarded or replaced since
    /// selection.
    /// </summary>
    public bool IsSomethingSelected()
    {
        return (_playerHand[_currentPowerSelectedIndex] is PowerCard);
    }

    /// <summary>
    /// Returns null when the selected slot is empty or its card has no controller; the as-cast also
    /// gives null for a controller that is not a PowerController.
    /// </summary>
    public PowerController GetSelectedPower()
    {
        LootItem card = _playerHand[_currentPowerSelectedIndex];

        if (card != null && _itemControllersByCard.ContainsKey(card))
        {
            return _itemControllersByCard[card] as PowerController;
        }

        return null;
    }

    /// <summary>
    /// The top card is cleared without going to the discard; hand slots become null, and the pile
    /// is walked from the end so RemoveAt never shifts an index still to be visited.
    /// </summary>
    public void DiscardAllCards()
    {
        InternalChangeTopCard(null);

        for (int i = 0; i < _playerHand.Count; i++)
        {
            DiscardHandCard(i);
        }
        for (int i = _playerPile.Count - 1; i >= 0; i--)
        {
            DiscardPileCard(i);
        }
    }

    /// <summary>
    /// The slot is set to null rather than removed, so the other slots keep their indices; the
    /// controller is deactivated as the card leaves.
    /// </summary>
    public void DiscardHandCard(int index)
    {
        LootItem card;

        card = _playerHand[index];
        if (card == null)
        {
            return;
        }

        _itemControllersByCard[card].Desactivate();
        _playerDiscard.Add(card);
        _playerHand[index] = null;
    }

    public void DiscardPileCard(int index)
    {
        LootItem card;

        card = _playerPile[index];
        if (card == null)
        {
            return;
        }

        _playerDiscard.Add(card);
        _playerPile.RemoveAt(index);
    }

    /// <summary>
    /// Power and passive cards are recorded as looted, appended to the selection lists and given a
    /// controller that is initialised at once, because Start's Init pass has already run. Totem
    /// cards change nothing here; any other type, null included, only logs an error.
    /// </summary>
    void InternalAddCard(LootItem card)
    {
        // Ajout dans la liste des items looté -> Pour fin de lvl
        if (card is PowerCard || card is PassiveCard)
        {
            _lootedItems.Add(card);
        }

        // Ajout dans les deck de la game
        if (card is PowerCard)
        {
            PowerCard powerCard = card as PowerCard;

            _selectedPowerCards.Add(powerCard);
            CreatePowerController(powerCard);
            _itemControllersByCard[card].Init();

        }
        else if (card is PassiveCard)
        {
            PassiveCard passiveCard = card as PassiveCard;

            _selectedPassiveCards.Add(passiveCard);
            CreatePassiveController(passiveCard);
            _itemControllersByCard[card].Init();

        } else if (card is TotemCard)
        {
           
        }
        else
        {
            Debug.LogError("DeckManager: the card added type incorrect (should be PowerCard, PassiveCard or Totem).");
        }
    }
    

    /// <summary>
    /// Discards the occupant first; unlike PutCardInHand it neither activates the card's controller
    /// nor raises OnNewCardToHand.
    /// </summary>
    public void AddCardToHand(int handIndex, LootItem card)
    {
        LootItem cardInHand = _playerHand[handIndex];
        if (cardInHand != null)
        {
            DiscardHandCard(handIndex);
        }

        InternalAddCard(card);

        _playerHand[handIndex] = card;
    }
    /// <summary>
    /// The new card becomes the top card and the old one goes to the front of the pile; resetting
    /// the timer gives the new card a full display period. A null card is ignored.
    /// </summary>
    void AddCardToDeckWithoutAnim(LootItem card)
    {
        if (card == null)
        {
            return;
        }
        InternalAddCard(card);
        // Ajout des cartes dans le deck pour le random
        LootItem oldTopCard = TopCard;
        if (oldTopCard != null)
        {
            _playerPile.Insert(0, oldTopCard);
        }

        InternalChangeTopCard(card);
        _topCardTimer = 0;

    }

    public void AddCardToDeck(LootItem card)
    {
        AddCardToDeckWithoutAnim(card);

        if (OnCardAdded != null)
        {
            OnCardAdded();
        }
    }
    /// <summary>
    /// The pack's first card becomes the top card and the rest go to the front of the pile in pack
    /// order, ahead of the old top card: with top T, pile [X] and pack [A, B, C], the top becomes A
    /// and the pile [B, C, T, X].
    /// </summary>
    public void AddCardPackToDeck(List<LootItem> cardsToAdd)
    {
        if (cardsToAdd == null || cardsToAdd.Count == 0)
        {
            return;
        }

        List<LootItem> newCards = new List<LootItem>();

        // On ajoute les cartes dans les decks de jeu
        foreach (LootItem card in cardsToAdd)
        {
            InternalAddCard(card);
            newCards.Add(card);
        }

        LootItem oldTopCard = TopCard;
        if (oldTopCard != null)
        {
            _playerPile.Insert(0, oldTopCard);
        }
        InternalChangeTopCard(newCards[0]);
        newCards.RemoveAt(0);
        _playerPile.InsertRange(0, newCards);

        if (OnCardTopHasChangedWithPack != null)
        {
            OnCardTopHasChangedWithPack();
        }
        _topCardTimer = 0;
    }
    /// <summary>
    /// Each card becomes the top card in turn and pushes the previous one to the front: with top T
    /// and cards [A, B], the top ends as B and the pile starts [A, T]. Empty slots are then filled
    /// preferring the top card.
    /// </summary>
    public void AddCardsToDeckAndFillHand(List<LootItem> cards)
    {
        foreach(LootItem card in cards)
        {
            AddCardToDeckWithoutAnim(card);
        }
        FillTheHand(true);
    }
    /// <summary>
    /// Empty slots are filled from the pile only, so the pack's first card stays on top.
    /// </summary>
    public void AddCardsToDeckAndFillHandForPack(List<LootItem> cards)
    {
        AddCardPackToDeck(cards);
        FillTheHand(false);
    }

    public Dictionary<LootItem, PlayerCardAutoSelection.CardInsertionResult> AddLootedCardsToPlayerCards()
    {
        return AddLootedCardsToPlayerCards(null);
    }

    /// <summary>
    /// Single-use looted cards already used are dropped before the rest go to auto-selection; the
    /// list is then cleared, so a second call passes nothing.
    /// </summary>
    public Dictionary<LootItem, PlayerCardAutoSelection.CardInsertionResult> AddLootedCardsToPlayerCards(List<KeyValuePair<LootItem, LootItem>> cardReplaced)
    {
        // Avant d'ajouter les nouvelles cartes au deck, il faut retirer -
        // de la liste les cartes à usage unique qui auraient étées utilisées lors de la partie.
        foreach (LootItem l in CardUsed)
        {
            PowerCard power = l as PowerCard;
            PassiveCard passive = l as PassiveCard;

            if ((_lootedItems.Contains(l)) && (power != null && power.UniqueUse || passive != null && passive.UniqueUse))
            {
                _lootedItems.Remove(l);
            }
        }

        var result = CavemenSingleton.PlayerCardAutoSelection.AddLootListInPlayerCards(_lootedItems, cardReplaced);
        _lootedItems.Clear();

        return result;
    }

    /// <summary>
    /// Reports false while the pile is empty, whatever the flag holds.
    /// </summary>
    public bool UpdateTopCard
    {
        get
        {
            return _updateTopCard && _playerPile.Count > 0;
        }
        set { _updateTopCard = value; }
    }

    public bool BlockTopCardUpdate
    {
        get { return _blockTopCardUpdate; }
        set { _blockTopCardUpdate = value; }
    }

    public LootItem TopCard
    {
        get { return _topCard; }
        // Only a non-null value updates _previousTopCard, so clearing the top card keeps the
        // memory of the last one.
        private set
        {
            _topCard = value;
            if (_topCard != null)
            {
                _previousTopCard = _topCard;
            }
        }
    }
    public LootItemController TopCardController {
        get {
            LootItem card;
            card = TopCard;
            if (card == null)
            {
                return null;
            }
            return _itemControllersByCard[card];
        }
    }

    void InternalChangeTopCard(LootItem newTopCard)
    {
        TopCard = newTopCard;
    }

    /// <summary>
    /// The current top card is appended to the back of the pile before a new one is drawn, so with
    /// an empty pile the same card returns and the result is still true; false comes only when pile
    /// and top card are both empty.
    /// </summary>
    public bool ChangeTopCard()
    {
        LootItem currentTopCard = TopCard;
        //  record top card in deck
        if (currentTopCard != null)
            _playerPile.Add(currentTopCard);

        _topCardTimer = 0;
        return InternalChangeTopCardFromDeck();
    }

    bool InternalChangeTopCardFromDeck()
    {
        if (_playerPile.Count == 0)
            return false;


        // After a passive top card, the first non-passive pile card is drawn so passives do not
        // follow each other; FindIndex gives -1 when every pile card is passive and Math.Max turns
        // it into 0. Example: previous top passive, pile [P, W] with W a power card, index 1 is
        // drawn.
        int index = _previousTopCard is PassiveCard ? Math.Max(0, _playerPile.FindIndex(c => !(c is PassiveCard))) : 0;
        LootItem card;
        card = _playerPile[index];
        _playerPile.RemoveAt(index);

        InternalChangeTopCard(card); 
        return true;
    }


    /// <summary>
    /// OnTopCardToHand is raised even when nothing could be placed.
    /// </summary>
    public void PutTopCardInHand(int handIndex)
    {
        InternalPutTopCardInHand(handIndex);
        if (OnTopCardToHand != null)
        {
            OnTopCardToHand();
        }
    }

    /// <summary>
    /// Returns false only when there is no top card. A passive top card goes only to slot 3 and a
    /// power top card only to slots 0–2; otherwise the slot is filled from the pile and the top
    /// card stays. A used top card is replaced from the pile.
    /// </summary>
    bool FillCardInHandUsingTopCard(int i)
    {
        LootItem topCard = TopCard;

        if (topCard == null)
        {
            return false;
        }

        if (topCard is PassiveCard && i == 3
            || topCard is PowerCard && i != 3)
        {
            InternalPutTopCardInHand(i);
        }
        else
        {
            PutCardFromDeckInHandExceptTopCard(i);
        }

        if (TopCard == null)
        {
            InternalChangeTopCardFromDeck();
        }

        return true;
    }

    /// <summary>
    /// A passive is refused for any slot but 3, yet a power card is accepted in slot 3; the timer
    /// is reset even when nothing is placed.
    /// </summary>
    void InternalPutTopCardInHand(int handIndex)
    {
        _topCardTimer = 0;
        LootItem cardToPut;
        cardToPut = TopCard;
        
        if(cardToPut == null)
        {
            return;
        }

        if (cardToPut is PassiveCard && handIndex != 3)
        {
            return;
        }

        InternalChangeTopCard(null);

        PutCardInHand(handIndex, cardToPut);
    }


    /// <summary>
    /// Needs at least two pile cards and never takes index 0; it scans forward from index 1 for a
    /// passive when filling slot 3, or a non-passive otherwise, and leaves the slot as it is if
    /// none is found. Example: pile [A, B passive, C power] for slot 1 skips B and takes C at index
    /// 2.
    /// </summary>
    void PutCardFromDeckInHandExceptTopCard(int handIndex)
    {
        if (_playerPile.Count < 2)
            return;

        LootItem cardToPut;
        cardToPut = _playerPile[1];

        int count = 1;

        if (handIndex == 3)
        {
            while (cardToPut is PowerCard)
            {
                count++;
                if (count == _playerPile.Count)
                {
                    return;
                }
                cardToPut = _playerPile[count];
            }
        } else
        {
            while (cardToPut is PassiveCard)
            {
                count++;
                if (count == _playerPile.Count)
                {
                    return;
                }
                cardToPut = _playerPile[count];
            }
        }
        _playerPile.RemoveAt(count);
        PutCardInHand(handIndex, cardToPut);
    }

    /// <summary>
    /// The previous occupant is discarded and the new card's controller activated with the unusable
    /// callback before listeners learn whether something was replaced.
    /// </summary>
    void PutCardInHand(int handIndex, LootItem card)
    {
        LootItem card_in_hand;
        card_in_hand = _playerHand[handIndex];

        bool wasCardInHand = (card_in_hand != null);
        if (wasCardInHand)
        {
            DiscardHandCard(handIndex);
        }

        _itemControllersByCard[card].Activate(OnLootItemControllerEvent);
        _playerHand[handIndex] = card;

        if (OnNewCardToHand != null)
        {
            OnNewCardToHand(_itemControllersByCard[card],handIndex,wasCardInHand);
        }
    }

    public float CardOnTopDuration
    {
        get { return _cardOnTopDuration; }
    }

    public float TopCardTimer
    {

        get { return _topCardTimer; }
        set { _topCardTimer = value; }
     
    }

    /// <summary>
    /// Nothing runs outside active play. The timer advances only while updates are enabled, not
    /// blocked and the pile has cards; once it passes _cardOnTopDuration (30 seconds by default),
    /// ChangeTopCard rotates the card and resets the timer, and listeners learn whether a top card
    /// existed before.
    /// </summary>
    void Update()
    {
        if (!CavemenSingleton.InGameFlow.InGame)
            return;
        UpdatePlayerHand();

        if (_updateTopCard && !_blockTopCardUpdate && _playerPile.Count > 0)
        {
            _topCardTimer += Time.deltaTime;

            if (_topCardTimer > _cardOnTopDuration)
            {
                bool messageToChange = (_topCard != null);
                bool topCardChanged = ChangeTopCard();
                if (topCardChanged && OnTopCardHasChangedAtEndTimer != null)
                {
                    OnTopCardHasChangedAtEndTimer(messageToChange);
                }
            }
        }
    }

    /// <summary>
    /// Only the selected power's controller is updated each frame, while every passive in hand is
    /// updated.
    /// </summary>
    private void UpdatePlayerHand()
    {
        PowerController powerCont = GetSelectedPower();
        if (powerCont != null)
        {
            powerCont.Update();
        }
        foreach (LootItem item in _playerHand)
        {
            if (item != null && item is PassiveCard)
            {
                _itemControllersByCard[item].Update();
            }
        }

    }

    /// <summary>
    /// The boost factors are static on PowerController and outlive this component, so they are set
    /// back to 1 after the hand controllers are deactivated.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < _playerHand.Count; i++)
        {
            if(_playerHand[i] != null)
               _itemControllersByCard[_playerHand[i]].Desactivate();
        }

        //Reinit Power Boost for next leg
        PowerController.BoostFactorsByType[PowerCard.EEffectType.FIRE] = 1;
        PowerController.BoostFactorsByType[PowerCard.EEffectType.ICE] = 1;
        PowerController.BoostFactorsByType[PowerCard.EEffectType.PIERCING] = 1;
    }
}
