using System;

/// <summary>
/// Definition container of a tower for a unique level. 
/// </summary>
[Serializable]
public class TotemDPSInformations {
    public Single   FoodTokenBonus;
    public Single   DamageValue = 3f;
    public Single   DamageTime = 3f;
    public Int32    NumberProjectilToLaunch = 1;
    public Int32    EveryXXTurn = 1;
    public Int32    GridCellRange = 2;
    public Single   ProjectilSpeed = 1f;
}
