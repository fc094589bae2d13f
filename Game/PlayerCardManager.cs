/*
 * Unity component that owns the player's card collection: a PlayerCardDatabase kept in
 * UserSettings under the GameConfig entry "playerCard". On Awake it loads that database, or builds
 * a new one from the starter generators and writes it back when none is stored or the stored one
 * is empty. Power, passive and totem cards live in separate dictionaries keyed by fresh GUID
 * strings, and the add, remove and selection helpers use these keys as card identities. While
 * alive, the component registers itself in CavemenSingleton, and adding a power or passive card
 * raises an event carrying the card and its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Valbezo.Game;

public class PlayerCardManager : UnityEngine.MonoBehaviour
{

    private PlayerCardDatabase _cardDatabase;

    /// <summary>
    /// Each generator runs once to seed a new collection, and each result is filed by its runtime
    /// type.
    /// </summary>
    public List<LootItemGen> _starterCardsTemplate = new List<LootItemGen>();

    public static string SAVE_ENTRY_NAME = "playerCard";

    /// <summary>
    /// Fixed at 3 here; the setter is private.
    /// </summary>
    private int _maxTotemsSelected = 3;
    [UnityEngine.SerializeField]
    private bool _addNewCardToSelection = true;

	/// <summary>
	/// The new database is saved and synchronized only on this first-run path; a loaded database is
	/// used as it is.
	/// </summary>
	void Awake ()
    {
	    bool found = LoadDatabase();
        if ( !found || _cardDatabase.IsEmpty())
        {
           _cardDatabase = new PlayerCardDatabase();
           // Must come after the assignment above, since adding cards writes into _cardDatabase.
           CreatePlayerFirstCards();

           SetDatabaseInSave();

	       UserSettings.Instance.Synchronize();
        }

        // Registered last, so other code reaches the manager only once a database is in place.
        CavemenSingleton.PlayerCardManager = this;
	}

    public int MaxTotemsSelected
    {
        get { return _maxTotemsSelected; }
        private set { _maxTotemsSelected = value; }
    }

    void OnDestroy()
    {
        // Clears the registration so nothing reaches a destroyed component through
        // CavemenSingleton.
        CavemenSingleton.PlayerCardManager = null;
    }

    /// <summary>
    /// Returns false and leaves _cardDatabase unchanged when the entry is missing, null or of
    /// another type.
    /// </summary>
    public bool LoadDatabase()
    {
        object storedValue;
        bool found = UserSettings.Instance.GetStoredValue(EEnvDict.GameConfig, SAVE_ENTRY_NAME, out storedValue);
        if ( found && storedValue != null && storedValue is PlayerCardDatabase )
        {
            _cardDatabase = (storedValue as PlayerCardDatabase);
            return true;
        }
        return false; ;
    }

    /// <summary>
    /// Stores the current database object under the same key that LoadDatabase reads.
    /// </summary>
    public void SetDatabaseInSave()
    {
        UserSettings.Instance.SetStoredValue(EEnvDict.GameConfig, SAVE_ENTRY_NAME, _cardDatabase);
    }

    public void LogDatabase()
    {
        _cardDatabase.Log();
    }

    /// <summary>
    /// Each call creates a new GUID, so adding the same card object twice files it under two keys.
    /// </summary>
    private string AddCardToDatabase<T>(T card, Dictionary<string, T> database) where T : LootItem
    {
        string guid = Guid.NewGuid().ToString();

        database.Add(guid, card);

        return guid;
    }

    /// <summary>
    /// Unknown keys are ignored.
    /// </summary>
    private void RemoveCardFromDatabase<T>(string cardGuid, Dictionary<string, T> database) where T : LootItem
    {
        if (database.ContainsKey(cardGuid))
        {
            // Remove the card from the database
            database.Remove(cardGuid);
        }
    }


    /// <summary>
    /// Adds a key to the selection list once, and only if it names a card in the database. Returns
    /// true when the key ends up selected and false for an unknown key.
    /// </summary>
    private bool SelectCard<T>(string cardGuid, Dictionary<string,T> database, List<string> listSelected) where T : LootItem
    {
        // Already selected
        if ( listSelected.Contains(cardGuid) )
        {
            return true;
        }

        if ( database.ContainsKey(cardGuid) )
        {
            listSelected.Add(cardGuid);
            return true;
        }
        
        return false;
    }


    /// <summary>
    /// Returns false when the key was not selected.
    /// </summary>
    private bool UnselectCard(string cardGuid, List<string> listSelected)
    {
        if (listSelected.Contains(cardGuid))
        {
            listSelected.Remove(cardGuid);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps selection order and skips keys whose cards have since been removed, so removals need
    /// not clean the selection list.
    /// </summary>
    private List<T> ConstructSelectedList<T>(Dictionary<string,T> database, List<string> listSelected) where T : LootItem
    {
        List<T> selectedList = new List<T>();
        foreach (string guid in listSelected)
        {
            if ( database.ContainsKey(guid))
            {
                T card = database[guid];
                selectedList.Add(card);
            }
        }
        
        return selectedList;
    }

    /// <summary>
    /// Order is the dictionary's enumeration order, which Dictionary does not guarantee.
    /// </summary>
    private List<T> ConstructList<T>(Dictionary<string, T> database) where T : LootItem
    {
        List<T> selectedList = new List<T>();
        foreach (var pair in database )
        {
            selectedList.Add(pair.Value);
        }

        return selectedList;
    }

    /// <summary>
    /// Subscribers get the new card and the key it was filed under, which the remove and selection
    /// methods take.
    /// </summary>
    public delegate void PowerCardAdded(PowerCard card, string guid);
    public delegate void PassiveCardAdded(PassiveCard card, string guid);

    public event PowerCardAdded OnPowerCardAdded;
    public event PassiveCardAdded OnPassiveCardAdded;

    void FirePowerCardAdded(PowerCard card, string guid)
    {
        if ( OnPowerCardAdded != null)
        {
            OnPowerCardAdded(card, guid);
        }
    }

    void FirePassiveCardAdded(PassiveCard card, string guid)
    {
        if ( OnPassiveCardAdded != null )
        {
            OnPassiveCardAdded(card, guid);
        }
    }

    public void AddPowerCard(PowerCard cardToAdd)
    {
        string guid = AddCardToDatabase(cardToAdd, _cardDatabase._playerPowerCards);
        FirePowerCardAdded(cardToAdd, guid);
    }

    public void AddPassiveCard(PassiveCard cardToAdd)
    {
        string guid = AddCardToDatabase(cardToAdd, _cardDatabase._playerPassiveCards);
        FirePassiveCardAdded(cardToAdd, guid);
    }

    /// <summary>
    /// Unlike the other add methods, raises no event.
    /// </summary>
    public void AddTotemCard(TotemCard cardToAdd)
    {
        string guid = AddCardToDatabase(cardToAdd, _cardDatabase._playerTotemCards);
    }

    /// <summary>
    /// Empties all three collections in memory; it does not call SetDatabaseInSave.
    /// </summary>
    public void CleanCardDatabase()
    {
        _cardDatabase._playerPassiveCards.Clear();
        _cardDatabase._playerPowerCards.Clear();
        _cardDatabase._playerTotemCards.Clear();
    }

    public void RemovePowerCard(string cardGuid)
    {
        RemoveCardFromDatabase(cardGuid, _cardDatabase._playerPowerCards);
    }

    public void RemovePassiveCard(string cardGuid)
    {
        RemoveCardFromDatabase(cardGuid, _cardDatabase._playerPassiveCards);
    }

    public void RemoveTotem(string cardGuid )
    {
        RemoveCardFromDatabase(cardGuid, _cardDatabase._playerTotemCards);
    }

    /// <summary>
    /// Removes each listed key in turn; unknown keys are skipped.
    /// </summary>
    public void RemovePowerCard(List<string> cardGuidList)
    {
        foreach( string guid in cardGuidList)
        {
            RemovePowerCard(guid);
        }
    }

    public void RemovePassiveCard(List<string> cardGuidList)
    {
        foreach (string guid in cardGuidList)
        {
            RemovePassiveCard(guid);
        }
    }

    public void RemoveTotem(List<string> cardGuidList)
    {
        foreach (string guid in cardGuidList)
        {
            RemoveTotem(guid);
        }
    }

    /// <summary>
    /// Removes power and passive cards that are null, or that are unique-use and present in
    /// usedItem; totems are kept. Contains compares by reference, since the card classes do not
    /// override Equals, so only the same card instances match.
    /// </summary>
    public void RemoveUniqueUseCardsInList(List<LootItem> usedItem)
    {
        // Keys are collected first because removing from a Dictionary while enumerating it throws.
        List<string> cardToRemove = new List<string>();
        foreach (var pair in _cardDatabase._playerPowerCards)
        {
            PowerCard card = pair.Value;
            if ( card == null || (card.UniqueUse && usedItem.Contains(card)) )
            {
                cardToRemove.Add(pair.Key);
            }
        }

        foreach( string guidToRemove in cardToRemove)
        {
            RemovePowerCard(guidToRemove);
        }

        // The same list is reused for the passive pass.
        cardToRemove.Clear();
        foreach (var pair in _cardDatabase._playerPassiveCards)
        {
            PassiveCard card = pair.Value;
            if (card == null || (card.UniqueUse && usedItem.Contains(card)))
            {
                cardToRemove.Add(pair.Key);
            }
        }

        foreach (string guidToRemove in cardToRemove)
        {
            RemovePassiveCard(guidToRemove);
        }
    }


    /// <summary>
    /// Same as RemoveUniqueUseCardsInList, but removes every unique-use card, used or not.
    /// </summary>
    public void RemoveUniqueUseCards()
    {
        List<string> cardToRemove = new List<string>();
        foreach (var pair in _cardDatabase._playerPowerCards)
        {
            PowerCard card = pair.Value;
            if (card == null || (card.UniqueUse) )
            {
                cardToRemove.Add(pair.Key);
            }
        }

        foreach (string guidToRemove in cardToRemove)
        {
            RemovePowerCard(guidToRemove);
        }

        cardToRemove.Clear();
        foreach (var pair in _cardDatabase._playerPassiveCards)
        {
            PassiveCard card = pair.Value;
            if (card == null || (card.UniqueUse))
            {
                cardToRemove.Add(pair.Key);
            }
        }

        foreach (string guidToRemove in cardToRemove)
        {
            RemovePassiveCard(guidToRemove);
        }
    }


    /// <summary>
    /// Generators that return null or another item type add nothing; each power or passive card
    /// added raises its event.
    /// </summary>
    public void CreatePlayerFirstCards()
    {
        foreach( var item in _starterCardsTemplate)
        {
            if( item != null)
            {
                LootItem generated = item.Generate();
                if( generated is PowerCard )
                {
                    AddPowerCard(generated as PowerCard);
                }
                else if( generated is PassiveCard)
                {
                    AddPassiveCard(generated as PassiveCard);
                }
                else if (generated is TotemCard)
                {
                    AddTotemCard(generated as TotemCard);
                }
            }
        }
    }

    public List<PowerCard> GetPowerCards()
    {
        // Returns a fresh list of the stored cards: changing the list leaves the database alone,
        // but the card objects are shared.
        List<PowerCard> selectedList = ConstructList<PowerCard>(_cardDatabase._playerPowerCards);
        return selectedList;
    }

    public List<PassiveCard> GetPassiveCards()
    {
        List<PassiveCard> selectedList = ConstructList<PassiveCard>(_cardDatabase._playerPassiveCards);
        return selectedList;
    } 

    /// <summary>
    /// Shallow copy: keys can be added or removed on it freely, while the card objects are the ones
    /// stored.
    /// </summary>
    public Dictionary<string, PowerCard> GetPlayerPowerCards()
    {
        return new Dictionary<string, PowerCard>(_cardDatabase._playerPowerCards);
    }

    public Dictionary<string, PassiveCard> GetPlayerPassiveCards()
    {
        return new Dictionary<string, PassiveCard>(_cardDatabase._playerPassiveCards);
    }
}
