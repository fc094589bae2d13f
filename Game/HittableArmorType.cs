/// <summary>
/// Five armor categories: human, three animal weights and building.
/// </summary>
public enum HittableArmorType
{
    E_HUMAN,
    E_ANIMAL_LIGHT,
    E_ANIMAL_HEAVY,
    E_ANIMAL_EPIC,
    E_BUILDING
}
