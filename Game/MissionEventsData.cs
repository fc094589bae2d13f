/// <summary>
/// Plain data carried by game events into EventManagerCaveman. PowerController fills
/// PowerKillEventData when one of its hits turns a living Character dead.
/// </summary>
public class CollectCardEventData : EventData
{
    public bool IsPassiveCard { get; set; }
}
public class CollectCoinEventData : EventData
{
    public int StoneCoins { get; set; }
}
public class HutEventData : EventData
{
    public bool TookDamage { get; set; }
}
public class PowerKillEventData : EventData
{
    public PowerCard.EEffectType EffectType { get; set; }
    public PowerCard.EProjectileType ProjectileType { get; set; }
    public Character.ECharacterType CharacType { get; set; }
    public PowerController.EPowerType PowerType { get; set; }
}
