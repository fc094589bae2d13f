/*
 * Defines a loot item carrying a block duration, and its generator, which works like the food
 * token generator. CavemenSingleton.LongerPowerTokenManager, when set, decides whether a token may
 * drop and supplies its duration.
 */
using Valbezo.Game;

public class LongerPowerToken : LootItem
{
    public LongerPowerToken()
    {

    }

    public float BlockDuration
    {
        get;
        set;
    }
};

public class LongerPowerTokenGen : StatItemGen
{

    public LongerPowerTokenGen()
        : base()
    {

    }

    public override void CreateAllStats()
    {
        
    }

    public override LootItem Generate()
    {

        if (!CanLootToken())
        {
            return null;
        }

        return new LongerPowerToken()
        {
            BlockDuration = GetBlockDuration()
        };
    }

    private float GetBlockDuration()
    {
        if (CavemenSingleton.LongerPowerTokenManager != null)
        {
            return CavemenSingleton.LongerPowerTokenManager.TokenValue;
        }
        // With no manager, looting is still allowed, so the token is created with a duration of 0.
        return 0f;
    }

    private bool CanLootToken()
    {
        if ( CavemenSingleton.LongerPowerTokenManager != null)
        {
            return CavemenSingleton.LongerPowerTokenManager.CanLootToken();
        }
        return true;
    }
};
