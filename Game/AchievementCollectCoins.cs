/// <summary>
/// Achievement analyser whose Register and Unregister overrides hook it into the event manager's
/// coin-collection analysers.
/// </summary>
public class AchievementCollectCoins : EventAnalizerCaveman
{
    protected override void Register()
    {
        EventManagerCaveman.Instance.RegisterCollectCoinsAnalizer(this);
    }

    protected override void Unregister()
    {
        EventManagerCaveman.Instance.UnregisterCollectCoinsAnalizer(this);
    }
    
}
