/*
 * Tutorial triggered when a character enters terrain of the configured type. The camera is aimed
 * at that character, and when it arrives an arrow targets the character and the popup appears.
 * _inCamera separates the camera phase from the popup phase, so cancelling during the move leaves
 * no arrow or popup to remove.
 */
using Assets.CavemanWars.Scripts.TowerDefence.Player.Grid;
using System.Collections.Generic;
using UnityEngine;

public class TutoSpecialTerrain : ConditionnalTuto
{
  [SerializeField]
  private TerrainType _terrainType = TerrainType.eDesert;
  private Character _characterToAim;
  private bool _inCamera = false;

  [SerializeField]
  private ArrowEffectData _arrowEffect;
  [SerializeField]
  private Vector3 _aimOffset = new Vector3( 0, 0, -3 );


  protected override void RegisterCallback()
  {
    CharacterIconsFeedback.OnCharacterChangeTerrain += UnitHasChangeTerrain;
  }

  protected override void UnregisterCallback()
  {
    CharacterIconsFeedback.OnCharacterChangeTerrain -= UnitHasChangeTerrain;
  }
  
  protected override void SpecificStart()
  {
    // With the initializer offset (0,0,-3), a character at (2,0,6) gives the aim point (2,0,3).
    CavemenSingleton.CameraControllerInstance.AimPoint( _characterToAim.transform.position + _aimOffset, () => CameraHasEnded( _characterToAim.transform ) );
    _inCamera = true;
  }

  public void UnitHasChangeTerrain( TerrainType terrainType, Character ch )
  {
    if ( terrainType != _terrainType )
      return;

    _characterToAim = ch;
    AskStart();
  }

  public void CameraHasEnded( Transform trans )
  {
    // Returns early after a cancel during the camera move, so nothing is shown.
    if ( _inCamera == false )
      return;

    StartArrowEffect( trans );
    ShowPopUp();
    _inCamera = false;
  }

  protected override void SpecificStop()
  {
    // Unlike most tutorials, the stop step also asks the popup manager to close the popup before
    // removing the arrow.
    ClosePopup();
    StopArrowEffect();
  }

  private void StartArrowEffect( Transform trans )
  {
    _arrowEffect.Target = trans;
    List<ArrowEffectData> list = new List<ArrowEffectData> { 
      _arrowEffect
    };
    CavemenSingleton.FeedbackArrowManager.StartEffect( "TutoSpecialTerrain", list );
  }

  private void StopArrowEffect()
  {
    CavemenSingleton.FeedbackArrowManager.StopEffect("TutoSpecialTerrain");
  }

  public override void CancelTuto()
  {
    if ( _inCamera == true )
    {
      _inCamera = false;
    }
    else
    {
      StopArrowEffect();
      ClosePopup();
    }
  }
}
