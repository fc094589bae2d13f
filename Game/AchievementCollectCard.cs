/// <summary>
/// Achievement analyser that adds itself to, and removes itself from, the event manager's
/// collect-card analysers.
/// </summary>
public class AchievementCollectCard : EventAnalizerCaveman
{
    protected override void Register()
    {
        EventManagerCaveman.Instance.RegisterCollectCardAnalizer(this);
    }

    protected override void Unregister()
    {
        EventManagerCaveman.Instance.UnregisterCollectCardAnalizer(this);
    }
}
