/*
 * Decides which newly looted power and passive cards join the player's collection held by a
 * PlayerCardManager, and saves and loads that collection. Incoming loot is split by card type, and
 * cards flagged UniqueUse are set aside and added unconditionally. The rest are scored from
 * Strength and Rarity; they first fill free slots up to the configured limits and then replace the
 * player's weakest cards with stronger new ones. Each pass applies its changes through the
 * manager's add and remove calls, stores the resulting total in PowerCardScore or
 * PassiveCardScore, and returns a per-item result saying whether each card went in.
 * PlayerCardDatabase keeps the cards in string-keyed dictionaries and writes them to
 * SerializationInfo as flat, index-numbered name/value entries, which its serialization
 * constructor reads back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Registers itself in CavemenSingleton on Awake and clears that reference on OnDestroy; the
/// selection and score-reading methods all call into _manager, so it must be assigned in the
/// inspector.
/// </summary>
public class PlayerCardAutoSelection : MonoBehaviour 
{
	#region variables

	/// <summary>
	/// Both source and sink of the player's cards: selection reads the current dictionaries from it
	/// and applies every add and remove through it.
	/// </summary>
	[SerializeField]
	private PlayerCardManager _manager;
	/// <summary>
	/// Slot limit for non-unique power cards: the fill step adds new cards only while the owned
	/// non-unique count is below it, and GetPowerCardsMaxScore multiplies it.
	/// </summary>
	[SerializeField]
	private int _maxPowerCards = 25;
	/// <summary>
	/// Same role as _maxPowerCards for passive cards.
	/// </summary>
	[SerializeField]
	private int _maxPassiveCards = 25;
	
	/// <summary>
	/// Pairs an item with its computed score; CompareTo orders by Score alone, so List.Sort puts
	/// the weakest card first, and cards with equal scores have no guaranteed relative order.
	/// </summary>
	class ScoreCardResult : IComparable<ScoreCardResult>
	{
		public ScoreCardResult(int score, LootItem item){
			Score = score;
			Item = item;
		}

		int IComparable<ScoreCardResult>.CompareTo(ScoreCardResult other)
		{
			return Score.CompareTo(other.Score);
		}
		public int Score { get; set; }
		public LootItem Item { get; set; }
	}

	#endregion

	/// <summary>
	/// One per incoming item: Inserted tells whether the card ended up with the player, and Score
	/// is 0 for non-unique cards because ContructResultInfoPower and ContructResultInfoPassive pass
	/// 0 for them.
	/// </summary>
	public class CardInsertionResult
	{
		public LootItem Item; 
		public bool Inserted; 
		public int Score;
		public CardInsertionResult(LootItem item, bool inserted, int score){
			Item = item;
			Inserted = inserted;
			Score = score;
		}
	}

    #region PublicMethods   
    public int PowerCardScore { get; private set; }
	public int PassiveCardScore { get; private set; }

    /// <summary>
    /// Each Strength step above 1 is worth 4, a rarity value up to 4 is added as is, and 1 is added
    /// at the end. Example: Strength 3 and rarity value 2 give (3-1)*4 + 2 + 1 = 11; a rarity value
    /// above 4 counts as 3, so Strength 1 with rarity value 5 gives 0 + 3 + 1 = 4.
    /// </summary>
    public int ComputePowerCardScore(PowerCard card) {
        int score = (card.Strength - 1) * 4;
        int rarityScore = (int)card.Rarity;
        if (rarityScore > 4)
            rarityScore = 3;

        score += rarityScore;
        return score + 1;
    }

    /// <summary>
    /// Same formula as the power score, so power and passive cards with equal Strength and rarity
    /// value score the same.
    /// </summary>
    public int ComputePassiveCardScore(PassiveCard card) {
        int score = (card.Strength - 1) * 4;
        int rarityScore = (int)card.Rarity;
        if (rarityScore > 4)
            rarityScore = 3;


        score += rarityScore;
        return score + 1;
    }

    /// <summary>
    /// A fixed per-card ceiling times the slot limit; with the default 25 slots this returns 32 *
    /// 25 = 800.
    /// </summary>
    public int GetPowerCardsMaxScore() {
        int maxpowercard = 32;
        return maxpowercard * _maxPowerCards;
    }

    /// <summary>
    /// With the default 25 slots this returns 31 * 25 = 775, one point per card below the power
    /// ceiling.
    /// </summary>
    public int GetPassiveCardsMaxScore() {
        int maxpassivecard = 31;
        return maxpassivecard * _maxPassiveCards;
    }

    #endregion

    #region PrivateMethods
	/// <summary>
	/// Produces one result per card, in list order; an empty list gives an empty result.
	/// </summary>
	private List<ScoreCardResult> ComputeAllPowerCardsScore(List<PowerCard> cardsList){
		List<ScoreCardResult> Scores = new List<ScoreCardResult>();
		foreach(PowerCard card in cardsList){
            int score = ComputePowerCardScore(card);
			ScoreCardResult result = new ScoreCardResult(score, card);
			Scores.Add(result);
		}
		return Scores;
	}
		
	private List<ScoreCardResult> ComputeAllPassiveCardsScore(List<PassiveCard> cardsList){
		List<ScoreCardResult> Scores = new List<ScoreCardResult>();
		foreach(PassiveCard card in cardsList){
            int score = ComputePassiveCardScore(card);
			ScoreCardResult result = new ScoreCardResult(score, card);
			Scores.Add(result);
		}
		return Scores;
	}

    /// <summary>
    /// Sums Score from startingIndex to the end; a startingIndex at or past Count gives 0.
    /// </summary>
    private int GetTotalScoreInList(List<ScoreCardResult> list, int startingIndex){
		int score = 0;
		for(int i = startingIndex; i < list.Count; ++i){
			score += list[i].Score;
		}
		return score;
	}
		
	//Unique cards are kept, return them to let them be singularly inserted
	//Unique cards aren't used by algorythm to stay sorted
	private void RemoveUniquePassive(ref Dictionary<string, PassiveCard> cardDatabase) { 
		// Keys are collected first and removed in a second pass, because removing from a
		// Dictionary while enumerating it throws InvalidOperationException.
		List<string> keysToRemove = new List<string>();

		foreach (var entry in cardDatabase) { 
			if (entry.Value.UniqueUse)
				keysToRemove.Add(entry.Key);
		}

		foreach (var key in keysToRemove) {
			cardDatabase.Remove(key);
		}
	}

	/// <summary>
	/// Moves every UniqueUse card out of the caller's list in place and returns them in their
	/// original order.
	/// </summary>
	private List<PassiveCard> RemoveUniquePassive(ref List<PassiveCard> cardList){
		List<PassiveCard> uniqueCardList = new List<PassiveCard>();
		// i advances only when a card stays, because RemoveAt shifts the next card into slot i;
		// advancing after a removal would skip that card.
		for (int i = 0; i < cardList.Count;) {
			PassiveCard card = cardList[i];
			if (card.UniqueUse) {
				cardList.RemoveAt(i);
                uniqueCardList.Add(card);
			} else {
                i++;
			}
		}
        return uniqueCardList;
	}

	private void RemoveUniquePower(ref Dictionary<string, PowerCard> cardDatabase) { 
		// Same two-pass removal as the passive version, for the same enumeration reason.
		List<string> keysToRemove = new List<string>();

		foreach (var entry in cardDatabase) {
			if (entry.Value.UniqueUse)
				keysToRemove.Add(entry.Key);
		}

		foreach (var key in keysToRemove) {
			cardDatabase.Remove(key);
		}
	}

	/// <summary>
	/// The caller's list loses its unique power cards, which come back as the return value.
	/// </summary>
	private List<PowerCard> RemoveUniquePower(ref List<PowerCard> cardList) { 
        List<PowerCard> uniqueCardList = new List<PowerCard>();
		for (int i = 0; i < cardList.Count; ) {
			PowerCard card = cardList[i];
			if (card.UniqueUse) {
				cardList.RemoveAt(i);
                uniqueCardList.Add(card);
			} else {
                i++;
			}
		}
		return uniqueCardList;
	}

	/// <summary>
	/// Marks selected cards as inserted and rejected ones as not, skipping any item already in
	/// databaseByItem, then marks every unique card as inserted; an item that appears twice across
	/// the three lists makes Dictionary.Add throw ArgumentException.
	/// </summary>
	private Dictionary<LootItem, CardInsertionResult> ContructResultInfo(List<ScoreCardResult> selectedCard, List<ScoreCardResult> rejectedCard, List<ScoreCardResult> uniqueCard, Dictionary<LootItem, string> databaseByItem){ //the card key (their index from the singleton dictionary) isn't touch
		Dictionary<LootItem, CardInsertionResult> result = new Dictionary<LootItem, CardInsertionResult>();
		foreach(ScoreCardResult newCard in selectedCard){
			if(!databaseByItem.ContainsKey(newCard.Item)) {
				CardInsertionResult Insert = new CardInsertionResult(newCard.Item, true, newCard.Score);
				result.Add(newCard.Item, Insert);
			}
		}
		foreach(ScoreCardResult newCard in rejectedCard){
			if(!databaseByItem.ContainsKey(newCard.Item)) {
				CardInsertionResult Insert = new CardInsertionResult(newCard.Item, false, newCard.Score);
				result.Add(newCard.Item, Insert);
			}
		}
		foreach(ScoreCardResult uniqueCards in uniqueCard){
			CardInsertionResult insert = new CardInsertionResult(uniqueCards.Item, true, uniqueCards.Score);
			result.Add(uniqueCards.Item, insert);
		}

        return result;
	}

	/// <summary>
	/// Maps each non-null card back to its string key so a card object can be removed from the
	/// manager by key; the same card stored under two keys makes Add throw.
	/// </summary>
	private Dictionary<LootItem, string> ConstructInvertDictionary<T>(Dictionary<string, T> dictionary) where T : LootItem{
		Dictionary<LootItem, string> dic = new Dictionary<LootItem, string>();
		foreach(KeyValuePair<string, T> pair in dictionary){
			if(pair.Value != null){
				dic.Add(pair.Value, pair.Key);
			}
		}
		return dic;
	}

    /// <summary>
    /// Changes both newCards, which loses its unique cards, and the manager's collection. When
    /// cardReplaced is not null, it receives a (new, old) pair for each swap. The returned map has
    /// an entry for every item of the original newCards.
    /// </summary>
    public Dictionary<LootItem, CardInsertionResult> SelectBestPowerCards(List<PowerCard> newCards, List<KeyValuePair<LootItem, LootItem>> cardReplaced)
	{
		Dictionary<string, PowerCard> playerCards = _manager.GetPlayerPowerCards();
		// Built from the full owned set before unique cards are stripped, so any owned card chosen
		// for replacement below can be looked up by key.
		Dictionary<LootItem, string> playerCardsInvert = ConstructInvertDictionary(playerCards);
		// From here on, owned unique cards take no part in the free-slot count, the replacement
		// pass or the score.
		RemoveUniquePower(ref playerCards);
        List<PowerCard> uniquePowerCards = RemoveUniquePower(ref newCards);

		List<ScoreCardResult> uniqueCards = ComputeAllPowerCardsScore(uniquePowerCards);
        List<ScoreCardResult> currentCards; //store the chosen card in this list in order to return it outside the method*
        List<ScoreCardResult> wholeCards;

        // Holds only the owned non-unique cards; the new cards are scored separately into
        // newScores.
        List<PowerCard> allCards = new List<PowerCard>(playerCards.Count + newCards.Count);
        allCards.AddRange(playerCards.Values);

        List<ScoreCardResult> powerCardsScores = ComputeAllPowerCardsScore(allCards);
        List<ScoreCardResult> newScores = ComputeAllPowerCardsScore(newCards); //get the result of each card of the new card
        currentCards = new List<ScoreCardResult>();
        // Both lists sort ascending, so index 0 holds the weakest card and the last entry the
        // strongest.
        powerCardsScores.Sort();
		newScores.Sort();
		int index = 0;

        // Fills free slots with the strongest new cards first, running _maxPowerCards minus the
        // owned count times, and not at all when the player is at or over the limit. Example:
        // limit 5, owned scores [2, 4, 10], new scores [3, 5, 9, 12]: the two slots take 12, then
        // 9, so index = 2.
        for (int i = playerCards.Count; i < _maxPowerCards; i++)
		{
			if(index < newScores.Count){
				_manager.AddPowerCard(newScores[newScores.Count - 1 - index].Item as PowerCard);
				currentCards.Add(newScores[newScores.Count - 1 - index]);
				index++;
			}
		}
		// Drops the placed cards from the top end, so the example leaves newScores as [3, 5];
		// currentCards now begins with exactly index fill entries, which the final total relies
		// on.
		newScores.RemoveRange(newScores.Count - index, index);

		playerCards = _manager.GetPlayerPowerCards(); //update the current playercards to contains player total card
        // wholeCards is the same list object as powerCardsScores; swaps overwrite entries in
        // place, and the list is not re-sorted afterwards.
        wholeCards = powerCardsScores; //whole card verify each card that is good or not

		// Visits owned cards from weakest to strongest and replaces each with the weakest
		// remaining new card that beats it, stopping once an owned card is at least as strong as
		// the strongest remaining new card. In the example, 2 becomes 3, 4 becomes 5, and 10 is
		// kept. When newScores is empty, the loop runs on but changes nothing.
		for(int i = 0; i < wholeCards.Count; i++)
		{
			if(newScores.Count > 0 && wholeCards[i].Score >= newScores[newScores.Count - 1].Score)
				break;

			int indexFoundBetterCard = -1;
			for(int j = 0; j < newScores.Count; j++)
			{
				if(wholeCards[i].Score < newScores[j].Score)
				{
					// wholeCards[i] is still an original owned card here, because each slot is
					// overwritten only during its own visit, so playerCardsInvert finds its key.
					_manager.AddPowerCard(newScores[j].Item as PowerCard);
					_manager.RemovePowerCard(playerCardsInvert[wholeCards[i].Item]);
					if(cardReplaced != null)
						cardReplaced.Add(new KeyValuePair<LootItem, LootItem>(newScores[j].Item as PowerCard, wholeCards[i].Item as PowerCard));

					indexFoundBetterCard = j;
					// Overwriting the slot keeps the later total in line with what the player now
					// owns.
					wholeCards[i] = newScores[j];
					currentCards.Add(newScores[j]);
					break;
				}
			}
			if(indexFoundBetterCard != -1)//if a card has been replaced, remove the new card referenced
			{
				newScores.RemoveAt(indexFoundBetterCard);
			}
		}
		// Unique new cards are added after selection, whatever the limit, and are left out of the
		// score.
		foreach(ScoreCardResult card in uniqueCards){
			_manager.AddPowerCard(card.Item as PowerCard);
		}

		// Owned cards after swaps plus the first index entries of currentCards, which are the
		// fill-step cards; swap cards come after them and are already counted through wholeCards.
		// In the example, 3 + 5 + 10 + 12 + 9 = 39.
		PowerCardScore = GetTotalScoreInList(wholeCards, 0) + GetTotalScoreInList(currentCards.GetRange(0, index), 0);

        //contruct the result after inserting the cards in database
        Dictionary<LootItem, CardInsertionResult> finalresult = ContructResultInfoPower(currentCards, newCards, uniqueCards);

        return finalresult;
    } 

    /// <summary>
    /// Passive counterpart of SelectBestPowerCards with identical steps, using _maxPassiveCards as
    /// the limit and storing the total in PassiveCardScore.
    /// </summary>
    public Dictionary<LootItem, CardInsertionResult> SelectBestPassiveCards(List<PassiveCard> newCards, List<KeyValuePair<LootItem, LootItem>> cardReplaced)
    {
		
		Dictionary<string, PassiveCard> playerCards = _manager.GetPlayerPassiveCards();
		Dictionary<LootItem, string> playerCardsInvert = ConstructInvertDictionary(playerCards);
        RemoveUniquePassive(ref playerCards);
		List<PassiveCard> uniquePassiveCards = RemoveUniquePassive(ref newCards);
		List<ScoreCardResult> uniqueCards = ComputeAllPassiveCardsScore(uniquePassiveCards);
        List<ScoreCardResult> currentCards; //store the chosen card in this list in order to return it outside the method
                                          
        List<ScoreCardResult> wholeCards;

        List<PassiveCard> allCards = new List<PassiveCard>(playerCards.Count + newCards.Count);
        allCards.AddRange(playerCards.Values);

        List<ScoreCardResult> passiveCardsScores = ComputeAllPassiveCardsScore(allCards);
        List<ScoreCardResult> newScores = ComputeAllPassiveCardsScore(newCards); //get the result of each card of the new card
        currentCards = new List<ScoreCardResult>();
        passiveCardsScores.Sort();
        newScores.Sort();
        int index = 0;
        
        // Free slots are _maxPassiveCards minus the owned non-unique passive count; the strongest
        // new cards are placed first.
        for (int i = playerCards.Count; i < _maxPassiveCards; i++)
        {
            if (index < newScores.Count)
            {
                _manager.AddPassiveCard(newScores[newScores.Count - 1 - index].Item as PassiveCard);
                currentCards.Add(newScores[newScores.Count - 1 - index]);
                index++;
            }
        }
        newScores.RemoveRange(newScores.Count - index, index);

        playerCards = _manager.GetPlayerPassiveCards(); //update the current playercards to contains player total card
        wholeCards = passiveCardsScores; //whole card verify each card that is good or not

        for (int i = 0; i < wholeCards.Count; i++)
        {
            // Same early stop as the power pass: once an owned card matches or beats the strongest
            // remaining new card, no later owned card can be beaten.
            if (newScores.Count > 0 && wholeCards[i].Score >= newScores[newScores.Count - 1].Score)
                break;

            int indexFoundBetterCard = -1;
            for (int j = 0; j < newScores.Count; j++)
            {
                if (wholeCards[i].Score < newScores[j].Score)
                {
                    _manager.AddPassiveCard(newScores[j].Item as PassiveCard);
                    _manager.RemovePassiveCard(playerCardsInvert[wholeCards[i].Item]);
					if(cardReplaced != null)
						cardReplaced.Add(new KeyValuePair<LootItem, LootItem>(newScores[j].Item as PassiveCard, wholeCards[i].Item as PassiveCard));

                    indexFoundBetterCard = j;
                    wholeCards[i] = newScores[j];
                    currentCards.Add(newScores[j]);
                    break;
                }
            }
            if (indexFoundBetterCard != -1)//if a card has been replaced, remove the new card referenced
            {
                newScores.RemoveAt(indexFoundBetterCard);
            }
        }
        foreach (ScoreCardResult card in uniqueCards) { 
            _manager.AddPassiveCard(card.Item as PassiveCard);
        }

        // Fill-step cards are counted through the first index entries of currentCards, and swapped
        // cards through wholeCards.
        PassiveCardScore = GetTotalScoreInList(wholeCards, 0) + GetTotalScoreInList(currentCards.GetRange(0, index), 0);

        //contruct the result after inserting the cards in database
        Dictionary<LootItem, CardInsertionResult> finalresult = ContructResultInfoPassive(currentCards, newCards, uniqueCards);


        return finalresult;
	} 

    /// <summary>
    /// Every remaining new card gets an entry with Score 0, marked inserted only if it is in
    /// keepedCard, whether it came from the fill step or a swap. Unique cards follow with Inserted
    /// true and their real score. A card object that appears twice in the inputs makes Add throw
    /// ArgumentException.
    /// </summary>
    private Dictionary<LootItem, CardInsertionResult> ContructResultInfoPower(List<ScoreCardResult> keepedCard, List<PowerCard> newCards, List<ScoreCardResult> uniqueNew)
    { //the card key (their index from the singleton dictionary) isn't touch
        Dictionary<LootItem, CardInsertionResult> result = new Dictionary<LootItem, CardInsertionResult>();

        // Lookup set for deciding whether each new card was kept.
        Dictionary<LootItem, ScoreCardResult> keepedCardDic = new Dictionary<LootItem, ScoreCardResult>();
        foreach (ScoreCardResult item in keepedCard)
        {
            keepedCardDic.Add(item.Item, item);
        }

        foreach (PowerCard newCard in newCards)
        {
            result.Add(newCard, new CardInsertionResult(newCard, keepedCardDic.ContainsKey(newCard), 0));
        }
        foreach (ScoreCardResult uniqueCards in uniqueNew)
        {
            CardInsertionResult insert = new CardInsertionResult(uniqueCards.Item, true, uniqueCards.Score);
            result.Add(uniqueCards.Item, insert);
        }

        return result;
    }

    /// <summary>
    /// Passive counterpart with the same rules and the same duplicate-key behaviour.
    /// </summary>
    private Dictionary<LootItem, CardInsertionResult> ContructResultInfoPassive(List<ScoreCardResult> keepedCard, List<PassiveCard> newCards, List<ScoreCardResult> uniqueNew)
    { //the card key (their index from the singleton dictionary) isn't touch
        Dictionary<LootItem, CardInsertionResult> result = new Dictionary<LootItem, CardInsertionResult>();

        Dictionary<LootItem, ScoreCardResult> keepedCardDic = new Dictionary<LootItem, ScoreCardResult>();
        foreach (ScoreCardResult item in keepedCard) { keepedCardDic.Add(item.Item, item); }

        foreach (PassiveCard newCard in newCards) { result.Add(newCard, new CardInsertionResult(newCard, keepedCardDic.ContainsKey(newCard), 0)); }
        foreach (ScoreCardResult uniqueCards in uniqueNew) {
            CardInsertionResult insert = new CardInsertionResult(uniqueCards.Item, true, uniqueCards.Score);
            result.Add(uniqueCards.Item, insert); }

        return result;
    }

    /// <summary>
    /// Sum of the scores of owned non-unique power cards, the same set that selection compares new
    /// cards against.
    /// </summary>
    public int GetPowerCardsScore(){
		Dictionary<string, PowerCard> playerCards = _manager.GetPlayerPowerCards();
		RemoveUniquePower(ref playerCards);
		List<PowerCard> allCards = new List<PowerCard>(playerCards.Values);
		List<ScoreCardResult> wholeCards = ComputeAllPowerCardsScore(allCards);
		int score = 0;
		foreach(ScoreCardResult card in wholeCards)
		{
			score += card.Score;
		}
		return score;
	}

    /// <summary>
    /// Sum of the scores of owned non-unique passive cards.
    /// </summary>
    public int GetPassiveCardsScore() {
        Dictionary<string, PassiveCard> playerCards = _manager.GetPlayerPassiveCards();
        RemoveUniquePassive(ref playerCards);
        List<PassiveCard> allCards = new List<PassiveCard>(playerCards.Values);
        List<ScoreCardResult> wholeCards = ComputeAllPassiveCardsScore(allCards);
        int score = 0;
        foreach (ScoreCardResult card in wholeCards) {
            score += card.Score;
        }
        return score;
    }

    /// <summary>
    /// Overload for callers that don't need the list of swapped pairs.
    /// </summary>
    public Dictionary<LootItem, CardInsertionResult> AddLootListInPlayerCards(List<LootItem> itemListToAdd) {
        return this.AddLootListInPlayerCards(itemListToAdd, null);
    }

    /// <summary>
    /// Splits loot by card type, ignores items that are neither, runs each selection only when it
    /// has cards, and merges both result maps. The lists built here are passed on and lose their
    /// unique cards during selection.
    /// </summary>
    public Dictionary<LootItem, CardInsertionResult> AddLootListInPlayerCards(List<LootItem> itemListToAdd, List<KeyValuePair<LootItem, LootItem>> cardReplaced) {
        List<PowerCard> toAddPowerCards = new List<PowerCard>(); 
        List<PassiveCard> toAddPassiveCards = new List<PassiveCard>();

        //distribute loots
        foreach(LootItem item in itemListToAdd){
            // An item that matches PowerCard is never tested as PassiveCard.
            if(item is PowerCard){
                toAddPowerCards.Add(item as PowerCard);
            } else if(item is PassiveCard){
                toAddPassiveCards.Add(item as PassiveCard);
            }
        }

        // Null means that type had no cards, so the merge below skips it.
        Dictionary<LootItem, CardInsertionResult> powerCardsResult = null;
        Dictionary<LootItem, CardInsertionResult> passiveCardsResult = null;

        //initialise result list
        Dictionary<LootItem, CardInsertionResult> result = new Dictionary<LootItem, CardInsertionResult>();

        if (toAddPowerCards.Count > 0) {
            powerCardsResult = SelectBestPowerCards(toAddPowerCards, cardReplaced);
        }

        if (toAddPassiveCards.Count > 0) {
            passiveCardsResult = SelectBestPassiveCards(toAddPassiveCards, cardReplaced);
        }

        //construct final result
        if (powerCardsResult != null){
            foreach (KeyValuePair<LootItem, CardInsertionResult> pair in powerCardsResult) { result.Add(pair.Key, pair.Value); }
        }
        if (passiveCardsResult != null) { 
            foreach (KeyValuePair<LootItem, CardInsertionResult> pair in passiveCardsResult) { result.Add(pair.Key, pair.Value); }
        }
        return result;
    }

	public void LogPlayerCardsScore(){
		// Each ratio divides a score that leaves out unique cards by a count that includes them.
		Debug.Log($"Power Cards: {GetPowerCardsScore()}/{_manager.GetPlayerPowerCards().Count}. Passive Cards: {GetPassiveCardsScore()}/{_manager.GetPlayerPassiveCards().Count}");
		Dictionary<string, PowerCard> playerCards = _manager.GetPlayerPowerCards();
		RemoveUniquePower(ref playerCards);
		List<PowerCard> allCards = new List<PowerCard>(playerCards.Values);
		List<ScoreCardResult> wholeCards = ComputeAllPowerCardsScore(allCards);
		{
            int index = 0;
            foreach (ScoreCardResult card in wholeCards)
            {
                index++;
            }
        }

		Dictionary<string, PassiveCard> playerCards2 = _manager.GetPlayerPassiveCards();
		RemoveUniquePassive(ref playerCards2);
		List<PassiveCard> allCards2 = new List<PassiveCard>(playerCards2.Values);
		wholeCards = ComputeAllPassiveCardsScore(allCards2);
		{
            int index = 0;
            foreach (ScoreCardResult card in wholeCards)
            {
                index++;
            }
        }
	}

	/// <summary>
	/// Counts only entries marked inserted; non-unique cards log a score of 0 because the result
	/// builders pass 0 for them.
	/// </summary>
	public void LogInsertion(Dictionary<LootItem, CardInsertionResult> result){
        int nbAdded = 0;
		int nbPowerAdded = 0;
		int nbPassiveAdded = 0;
		foreach(KeyValuePair<LootItem, CardInsertionResult> pair in result){
			if(pair.Value.Inserted){
				nbAdded++;
				if(pair.Value.Item is PowerCard){
					Debug.Log("New Power Card Added: " + pair.Value.Score);
					nbPowerAdded++;
				}else if(pair.Value.Item is PassiveCard){
					Debug.Log("New Passive Card Added: " + pair.Value.Score);
					nbPassiveAdded++;
				}
			}
		}
		Debug.Log($"{nbAdded}/{result.Count} new cards has been added. New Power: {nbPowerAdded}. New Passive: {nbPassiveAdded}");
	}

	#endregion

	private void Awake(){
		// Code that reaches this component through CavemenSingleton finds it only after this has
		// run.
		CavemenSingleton.PlayerCardAutoSelection = this;
	}

	private void OnDestroy()
    {
        // Clears the reference so CavemenSingleton no longer points at a destroyed instance.
        CavemenSingleton.PlayerCardAutoSelection = null;
	}
}
/// <summary>
/// Implements ISerializable, so the formatter calls GetObjectData to write and the
/// (SerializationInfo, StreamingContext) constructor to read.
/// </summary>
[System.Serializable]
public class PlayerCardDatabase : System.Runtime.Serialization.ISerializable
{
	/// <summary>
	/// Links one dictionary entry to its flat SerializationInfo names, where index is the entry's
	/// save position; the reading constructor and SaveCard must use the same names, but their field
	/// order doesn't matter because lookups are by name.
	/// </summary>
	private class PowerCardInfoPair{
		public PowerCard card;
		public string guid;
		public PowerCardInfoPair(System.Runtime.Serialization.SerializationInfo info, int index) {
			// GetValue throws SerializationException when a name is missing, so a card without any
			// one of these entries fails the whole load.
			guid = (string)info.GetValue($"PowerCard_{index}Guid", typeof(string));
			card = new PowerCard();
			// Enums are stored as ints and cast back without range checks, so an out-of-range int
			// still loads.
			card.Rarity = (PowerCard.ERarity)(int)info.GetValue($"PowerCard_{index}Rarity", typeof(int));
			card.ProjectileType = (PowerCard.EProjectileType)(int)info.GetValue($"PowerCard_{index}ProjectileType", typeof(int));
			card.EffectType = (PowerCard.EEffectType)(int)info.GetValue($"PowerCard_{index}EffectType", typeof(int));
			card.Strength = (int)info.GetValue($"PowerCard_{index}Strength", typeof(int));
			card.Damage = (int)info.GetValue($"PowerCard_{index}Damage", typeof(int));
			card.CooldownGlobal = (float)info.GetValue($"PowerCard_{index}CooldownGlobal", typeof(float));
            card.UniqueUse = (bool)info.GetValue($"PowerCard_{index}UniqueUse", typeof(bool));
		}

		public PowerCardInfoPair() {
			
		}

		/// <summary>
		/// Writes under the same PowerCard_ names that the reading constructor expects.
		/// </summary>
		public void SaveCard(System.Runtime.Serialization.SerializationInfo info, int index){
			info.AddValue($"PowerCard_{index}Guid", guid);
			info.AddValue($"PowerCard_{index}CooldownGlobal", card.CooldownGlobal);
			info.AddValue($"PowerCard_{index}Rarity", (int)card.Rarity);
			info.AddValue($"PowerCard_{index}ProjectileType", (int)card.ProjectileType);
			info.AddValue($"PowerCard_{index}EffectType", (int)card.EffectType);
			info.AddValue($"PowerCard_{index}Strength", card.Strength);
			info.AddValue($"PowerCard_{index}Damage", card.Damage);
            info.AddValue($"PowerCard_{index}UniqueUse", card.UniqueUse);
        }
	}
	/// <summary>
	/// Passive entries store only Rarity, PassiveEffect, Strength, UniqueUse and the guid, under a
	/// PassiveCard_ prefix so their indices never clash with power entries.
	/// </summary>
	private class PassiveCardInfoPair {
		public PassiveCard card;
		public string guid;
		public PassiveCardInfoPair(System.Runtime.Serialization.SerializationInfo info, int index) {
			guid = (string)info.GetValue($"PassiveCard_{index}Guid", typeof(string));
			card = new PassiveCard();
			// Rarity was written as an int and is cast back through PowerCard.ERarity.
			card.Rarity = (PowerCard.ERarity)(int)info.GetValue($"PassiveCard_{index}Rarity", typeof(int));
			card.PassiveEffect = (PassiveCard.EPassiveEffect)(int)info.GetValue($"PassiveCard_{index}PassiveEffect", typeof(int));
			card.Strength = (int)info.GetValue($"PassiveCard_{index}Strength", typeof(int));
            card.UniqueUse = (bool)info.GetValue($"PassiveCard_{index}UniqueUse", typeof(bool));
        }

		public PassiveCardInfoPair() {
			
		}

		public void SaveCard(System.Runtime.Serialization.SerializationInfo info, int index){
			info.AddValue($"PassiveCard_{index}Guid", guid);
			info.AddValue($"PassiveCard_{index}Rarity", (int)card.Rarity);
			info.AddValue($"PassiveCard_{index}PassiveEffect", (int)card.PassiveEffect);
			info.AddValue($"PassiveCard_{index}Strength", card.Strength);
            info.AddValue($"PassiveCard_{index}UniqueUse", card.UniqueUse);
        }
	}

	#region PlayerCards
	/// <summary>
	/// Keys are the guid strings written out with each card.
	/// </summary>
	public Dictionary<string, PowerCard> _playerPowerCards; //What power cards the player possess 
	public Dictionary<string, PassiveCard> _playerPassiveCards; //What passive cards the player possess
	/// <summary>
	/// The serialization code below neither writes nor reads totem cards, so a loaded database
	/// starts with this dictionary empty.
	/// </summary>
	public Dictionary<string, TotemCard> _playerTotemCards; //What totem cards the player possess
	#endregion

	#region PlayerCardEconomy
	/// <summary>
	/// Creates all three dictionaries first, then reads each type's count and rebuilds every card
	/// from its index-numbered entries; a count of 0 leaves that dictionary empty, and a repeated
	/// guid makes Add throw.
	/// </summary>
	public PlayerCardDatabase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
		Debug.Log("PlayerCardManager::PlayerCardDatabase");

        _playerPowerCards = new Dictionary<string, PowerCard>();
        _playerPassiveCards = new Dictionary<string, PassiveCard>();
        _playerTotemCards = new Dictionary<string, TotemCard>();

        int nbPowerCard = 0;
		nbPowerCard = (int)info.GetValue("PowerCards_Number", nbPowerCard.GetType());
		Debug.Log("PlayerCardDatabase:: nbPowerCard To load: " + nbPowerCard);
		for (int i = 0; i < nbPowerCard; i++)
		{
			PowerCardInfoPair card = new PowerCardInfoPair(info, i);
			_playerPowerCards.Add(card.guid, card.card);
		}
		int nbPassiveCard = 0;
		nbPassiveCard = (int)info.GetValue("PassiveCards_Number", nbPassiveCard.GetType());
		Debug.Log("PlayerCardDatabase:: nbPassiveCard To load: " + nbPassiveCard);
		for (int i = 0; i < nbPassiveCard; i++)
		{
			PassiveCardInfoPair card = new PassiveCardInfoPair(info, i);
			_playerPassiveCards.Add(card.guid, card.card);
		}
	}

	/// <summary>
	/// Empty database; IsEmpty returns true on it.
	/// </summary>
	public PlayerCardDatabase() {
		_playerPowerCards = new Dictionary<string, PowerCard>();
		_playerPassiveCards = new Dictionary<string, PassiveCard>();
		_playerTotemCards = new Dictionary<string, TotemCard>();
	}

	/// <summary>
	/// Entries are written in each dictionary's enumeration order, and the loader reads them back
	/// by index. The index restarts at 0 for passive cards because each type has its own prefix and
	/// count.
	/// </summary>
	void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
	{
		Debug.Log("PlayerCardManager::GetObjectData");
		int index = 0;
		info.AddValue("PowerCards_Number", _playerPowerCards.Count);
		foreach (KeyValuePair<string, PowerCard> card in _playerPowerCards)
		{
			PowerCardInfoPair cardInfo = new PowerCardInfoPair();
			cardInfo.card = card.Value;
			cardInfo.guid = card.Key;
			cardInfo.SaveCard(info, index);
			index++;
		}

        info.AddValue("PassiveCards_Number", _playerPassiveCards.Count);
		index = 0;
		foreach(KeyValuePair<string, PassiveCard> card in _playerPassiveCards)
		{
			PassiveCardInfoPair cardInfo = new PassiveCardInfoPair();
			cardInfo.card = card.Value;
			cardInfo.guid = card.Key;
			cardInfo.SaveCard(info, index);
            index++;
        }
	}
    #endregion

    /// <summary>
    /// True only when all three collections are empty, totems included.
    /// </summary>
    public bool IsEmpty() {
        return _playerPowerCards.Count == 0 && _playerPassiveCards.Count == 0 && _playerTotemCards.Count == 0;
    }

	/// <summary>
	/// The output for each entry depends on that card type's ToString.
	/// </summary>
	public void Log(){
		Debug.Log("PowerCards: \n");
		foreach (KeyValuePair<string, PowerCard> card in _playerPowerCards)
		{
			Debug.Log($"Power {card.Key} {card.Value}");
		}
		Debug.Log("PassiveCards: \n");
		foreach(KeyValuePair<string, PassiveCard> card in _playerPassiveCards)
		{
			Debug.Log($"Passive {card.Key} {card.Value}");
        }
        Debug.Log("TotemCards: \n");
        foreach (KeyValuePair<string, TotemCard> card in _playerTotemCards) {
            Debug.Log($"Totem {card.Key} {card.Value}");
        }

    }
}
