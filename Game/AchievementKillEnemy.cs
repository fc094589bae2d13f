/// <summary>
/// Achievement analyser that registers and unregisters itself with the event manager's enemy-kill
/// analysers.
/// </summary>
public class AchievementKillEnemy : EventAnalizerCaveman
{
    protected override void Register()
    {
        EventManagerCaveman.Instance.RegisterEnemyKillAnalizer(this);
    }

    protected override void Unregister()
    {
        EventManagerCaveman.Instance.UnregisterEnemyKillAnalizer(this);
    }
}
