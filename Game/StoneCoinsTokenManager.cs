/*
 * Names the coin multiplier shop entry for the shared float token logic, registers itself in
 * CavemenSingleton while alive, and keeps a running stone coin total that only AddStoneCoins
 * changes.
 */
using UnityEngine;

public class StoneCoinsTokenManager : TokenManagerFloat
{
    protected string _tokenLevelShopEntry = "CoinMultiplierItem";

    public int LevelStoneCoins { get; private set; }

    protected override string TokenLevelShopEntry
    {
        get { return _tokenLevelShopEntry; }
    }

    void Awake()
    {
        // Setup the singleton reference
        CavemenSingleton.StoneCoinsTokenManager = this;
    }

    void OnDestroy()
    {
        // Clear the singleton reference
        CavemenSingleton.StoneCoinsTokenManager = null;
    }

    public void AddStoneCoins(int number)
    {
        // A negative argument lowers the total; nothing clamps it.
        LevelStoneCoins += number;
    }
}
