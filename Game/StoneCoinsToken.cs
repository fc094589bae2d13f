/*
 * Defines a loot item carrying stone coins, and its generator. The generator scales a registered
 * coin stat by the multiplier from CavemenSingleton.StoneCoinsTokenManager.
 */
using Valbezo.Game;

public class StoneCoinsToken : LootItem
{
    public StoneCoinsToken()
    {

    }

    public int StoneCoins
    {
        get;
        set;
    }

};

public class StoneCoinsTokenGen : StatItemGen
{

    public StoneCoinsTokenGen()
        : base()
    {

    }

    public override void CreateAllStats()
    {
        CreateStat<FixedStat<int>>("stoneCoin");
    }

    public override LootItem Generate()
    {
        StoneCoinsToken stoneCoinsToken = new StoneCoinsToken();

        float stonecoins = ((ISingleStat<int>)GetStat("stoneCoin")).GetValue();

        float stoneCoinsMultiplier = GetStoneCoinsMultiplier();

        // Truncates toward zero: 15 coins with a multiplier of 1.5 give 22. Without a manager, the
        // multiplier is 1. Unlike the other token generators, this one never returns null.
        stoneCoinsToken.StoneCoins = (int)(stonecoins * stoneCoinsMultiplier);

        return stoneCoinsToken;
    }

    private float GetStoneCoinsMultiplier()
    {
        if (CavemenSingleton.StoneCoinsTokenManager != null)
        {
            return CavemenSingleton.StoneCoinsTokenManager.TokenValue;
        }
        return 1f;
    }
};
