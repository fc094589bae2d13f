/*
 * Points the shared integer token logic at the food token level shop entry and publishes itself
 * through CavemenSingleton for as long as the object exists.
 */
using UnityEngine;

public class FoodTokenManager : TokenManagerInt
{
    protected string _tokenLevelShopEntry = "FoodTokenLevel";

    protected override string TokenLevelShopEntry
    {
        get { return _tokenLevelShopEntry; }
    }

    void Awake()
    {
        // Setup the singleton reference
        CavemenSingleton.FoodTokenManager = this;
    }

    void OnDestroy()
    {
        // Clear the singleton reference
        CavemenSingleton.FoodTokenManager = null;
    }
}
