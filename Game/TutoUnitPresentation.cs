/*
 * Tutorial that introduces a unit family. When a spawned character's type belongs to
 * _familyConcerned, it asks to start, aims the camera at that character and shows the popup when
 * the camera arrives. IsFamilyOf maps each UnitFamily to a predicate over
 * Character.ECharacterType. The families overlap, so one type can satisfy several of them. This
 * tutorial has no arrow effect.
 */
using UnityEngine;

public class TutoUnitPresentation : ConditionnalTuto
{
  /// <summary>
  /// The families are overlapping groups of types: for example, E_HUMAN_THROWING_MALE_SUPER counts
  /// as Human, Thrower and SuperUnit.
  /// </summary>
  public enum UnitFamily
  {
    Human,
    Thrower,
    Tiger,
    Mammoth,
    Triceratops,
    TRex,
    SuperUnit,
    LegendaryUnit,
  }


  [SerializeField]
  private UnitFamily _familyConcerned;
  private Character _newCharacter;
  private bool _inCamera = false;

  [SerializeField]
  private Vector3 _aimOffset = new Vector3( 0, 0, 2 );

  protected override void RegisterCallback()
  {
    CharacterControllerSpawn.UnitHasSpawn += UnitHasSpawn;
  }

  protected override void UnregisterCallback()
  {
    CharacterControllerSpawn.UnitHasSpawn -= UnitHasSpawn;
  }

  protected override void SpecificStart()
  {
    // CameraHasEnded is the completion callback; with the initializer offset (0,0,2), a character
    // at (4,0,1) is aimed at (4,0,3).
    CavemenSingleton.CameraControllerInstance.AimPoint( _newCharacter.transform.position + _aimOffset, CameraHasEnded );
    _inCamera = true;
  }

  public void UnitHasSpawn( Character ch )
  {
    // A spawn outside the configured family returns here and leaves any earlier chosen character
    // in place.
    if ( IsFamilyOf( ch.characterType, _familyConcerned ) == false )
      return;

    _newCharacter = ch;
    AskStart();
  }

  public void CameraHasEnded()
  {
    // A cancel during the camera move clears _inCamera, so the late camera callback shows no
    // popup.
    if ( _inCamera == false )
      return;

    _inCamera = false;
    ShowPopUp();
  }

  public override void CancelTuto()
  {
    if ( _inCamera == true )
    {
      _inCamera = false;
    }
    else
    {
      // Only the popup needs closing, since this tutorial starts no arrow effect.
      ClosePopup();
    }
  }

  private bool IsFamilyOf( Character.ECharacterType type, UnitFamily family )
  {
    switch ( family )
    {
      case UnitFamily.Human:
        return IsHuman( type );
      case UnitFamily.LegendaryUnit:
        return IsLegendary( type );
      case UnitFamily.Mammoth:
        return IsMammoth( type );
      case UnitFamily.SuperUnit:
        return IsSuper( type );
      case UnitFamily.Thrower:
        return IsThrower( type );
      case UnitFamily.Tiger:
        return IsSabertooth( type );
      case UnitFamily.TRex:
        return IsTRex( type );
      case UnitFamily.Triceratops:
        return IsTriceratops( type );
    }
    // Every declared family has a case, so this is reached only for an undeclared enum value.
    return false;
  }

  /// <summary>
  /// These are the eight SUPER types across humans and animals; each also matches its own family,
  /// for example E_MAMMOTH_SUPER is both Mammoth and SuperUnit.
  /// </summary>
  private bool IsSuper( Character.ECharacterType type )
  {
    return type == Character.ECharacterType.E_HUMAN_THROWING_FEMALE_SUPER
        || type == Character.ECharacterType.E_HUMAN_THROWING_MALE_SUPER
        || type == Character.ECharacterType.E_HUMAN_STANDARD_MALE_SUPER
        || type == Character.ECharacterType.E_HUMAN_STANDARD_FEMALE_SUPER
        || type == Character.ECharacterType.E_SAVERTOOTH_TIGERS_SUPER
        || type == Character.ECharacterType.E_MAMMOTH_SUPER
        || type == Character.ECharacterType.E_TRICERATOPS_SUPER
        || type == Character.ECharacterType.E_T_REX_SUPER;
  }

  /// <summary>
  /// Male and female throwers, base and SUPER; all four also match IsHuman.
  /// </summary>
  private bool IsThrower( Character.ECharacterType type )
  {
    return type == Character.ECharacterType.E_HUMAN_THROWING_FEMALE
        || type == Character.ECharacterType.E_HUMAN_THROWING_MALE
        || type == Character.ECharacterType.E_HUMAN_THROWING_MALE_SUPER
        || type == Character.ECharacterType.E_HUMAN_THROWING_FEMALE_SUPER;
  }

  /// <summary>
  /// Legendary means the three ELITE animal types; each also belongs to its animal family, and no
  /// human type is included.
  /// </summary>
  private bool IsLegendary( Character.ECharacterType type )
  {
    return type == Character.ECharacterType.E_MAMMOTH_ELITE
        || type == Character.ECharacterType.E_TRICERATOPS_ELITE
        || type == Character.ECharacterType.E_T_REX_ELITE;
  }

  private bool IsMammoth( Character.ECharacterType type )
  {
    return type == Character.ECharacterType.E_MAMMOTH_ELITE
        || type == Character.ECharacterType.E_MAMMOTH
        || type == Character.ECharacterType.E_MAMMOTH_SUPER;
  }

  /// <summary>
  /// Only the base and SUPER sabertooth types match; no ELITE type is listed for this family.
  /// </summary>
  private bool IsSabertooth( Character.ECharacterType type )
  {
    return type == Character.ECharacterType.E_SAVERTOOTH_TIGERS
        || type == Character.ECharacterType.E_SAVERTOOTH_TIGERS_SUPER;
  }

  private bool IsTriceratops( Character.ECharacterType type )
  {
    return type == Character.ECharacterType.E_TRICERATOPS
        || type == Character.ECharacterType.E_TRICERATOPS_ELITE
        || type == Character.ECharacterType.E_TRICERATOPS_SUPER;
  }

  private bool IsTRex( Character.ECharacterType type )
  {
    return type == Character.ECharacterType.E_T_REX
        || type == Character.ECharacterType.E_T_REX_ELITE
        || type == Character.ECharacterType.E_T_REX_SUPER;
  }

  /// <summary>
  /// Covers weak, standard and throwing humans of both sexes, plus the SUPER standard and throwing
  /// ones, so every Thrower type is also Human.
  /// </summary>
  private bool IsHuman( Character.ECharacterType type )
  {
    return type == Character.ECharacterType.E_HUMAN_WEAK_FEMALE
        || type == Character.ECharacterType.E_HUMAN_WEAK_MALE
        || type == Character.ECharacterType.E_HUMAN_STANDARD_FEMALE
        || type == Character.ECharacterType.E_HUMAN_STANDARD_MALE
        || type == Character.ECharacterType.E_HUMAN_STANDARD_FEMALE_SUPER
        || type == Character.ECharacterType.E_HUMAN_STANDARD_MALE_SUPER
        || type == Character.ECharacterType.E_HUMAN_THROWING_FEMALE
        || type == Character.ECharacterType.E_HUMAN_THROWING_FEMALE_SUPER
        || type == Character.ECharacterType.E_HUMAN_THROWING_MALE
        || type == Character.ECharacterType.E_HUMAN_THROWING_MALE_SUPER;
  }
}
