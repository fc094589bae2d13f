/*
 * Defines a loot item carrying an amount of food, and the generator that builds it. FoodTokenGen
 * registers no stats. CavemenSingleton.FoodTokenManager, when set, decides whether a token may
 * drop and how much food it gives. With no manager, a token always drops and is worth 1.
 */
using Valbezo.Game;

public class FoodToken : LootItem
{
    public FoodToken()
    {

    }

    public int FoodEarn
    {
        get;
        set;
    }

};

public class FoodTokenGen : StatItemGen
{

    public FoodTokenGen()
        : base()
    {

    }

    public override void CreateAllStats()
    {

    }

    public override LootItem Generate()
    {
        // No more food can be loot, so just abort
        if ( !CanLootToken() )
        {
            // A null result means no item, and LootTable.Generate passes it on unchanged.
            return null;
        }

        return new FoodToken()
        {
            FoodEarn = GetFoodEarned()
        };
    }

    private int GetFoodEarned()
    {
        if (CavemenSingleton.FoodTokenManager != null)
        {
            return CavemenSingleton.FoodTokenManager.TokenValue;
        }
        return 1;
    }

    private bool CanLootToken()
    {
        if (CavemenSingleton.FoodTokenManager != null)
        {
            return CavemenSingleton.FoodTokenManager.CanLootToken();
        }
        return true;
    }
};
