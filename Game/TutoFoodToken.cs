/*
 * Tutorial triggered when a food token is dropped. It first moves the camera to the token, then,
 * when the camera arrives, shows an arrow on the token and the popup. _inCamera marks the camera
 * phase so that CancelTuto knows whether an arrow and popup exist yet.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutoFoodToken : ConditionnalTuto
{
  private LootableFoodTokenController _token;
  private bool _inCamera = false;

  [SerializeField]
  private ArrowEffectData _arrowEffect;
  [SerializeField]
  private Vector3 _aimOffset = new Vector3( 0, 0, -2 );

  protected override void RegisterCallback()
  {
    LootableFoodTokenController.OnDroppedEvent += FoodTokenHasBeenDropped;
  }

  protected override void UnregisterCallback()
  {
    LootableFoodTokenController.OnDroppedEvent -= FoodTokenHasBeenDropped;
  }

  protected override void SpecificStop()
  {
    StopArrowEffect();
  }

  public void FoodTokenHasBeenDropped( LootableFoodTokenController token )
  {
    _token = token;
    AskStart();
  }

  protected override void SpecificStart()
  {
    // The aim point is the token position plus _aimOffset; with the initializer value (0,0,-2), a
    // token at (5,0,10) gives (5,0,8).
    CavemenSingleton.CameraControllerInstance.AimPoint( _token.transform.position + _aimOffset, () => CameraHasEnded( _token ) );
    _inCamera = true;
  }
  
  public void CameraHasEnded( LootableFoodTokenController token )
  {
    // A cancel during the camera move clears _inCamera, so the late camera callback shows nothing.
    if ( _inCamera == false )
      return;
    _inCamera = false;

    StartArrowEffect( token.transform );
    ShowPopUp();
  }

  public override void CancelTuto()
  {
    // During the camera phase there is no arrow or popup to remove yet.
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

  private void StartArrowEffect( Transform aim )
  {
    _arrowEffect.Target = aim;
    List<ArrowEffectData> list = new List<ArrowEffectData> { 
      _arrowEffect
    };
    CavemenSingleton.FeedbackArrowManager.StartEffect( "TutoFoodToken", list );
  }

  private void StopArrowEffect()
  {
    CavemenSingleton.FeedbackArrowManager.StopEffect("TutoFoodToken");
  }
}
