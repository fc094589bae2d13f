/*
 * Base for a tutorial that waits for a game event, asks the manager to run it, shows a popup and
 * saves its completion under _saveEntry. Init reads the stored done flag and subscribes through
 * RegisterCallback only while the tutorial is undone. AskStart forwards to the manager. StartTuto
 * unsubscribes and enters the in-game tutorial state before calling SpecificStart. PopupClosed
 * saves done, runs SpecificStop, leaves the tutorial state and calls the manager's end callback.
 * ArrowEffectData holds the offsets, size and target for one feedback arrow.
 */
using Valbezo.Game;
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ConditionnalTuto : AbstractTuto
{
  [SerializeField]
  private string _saveEntry;
  [SerializeField]
  private string _popupName;

  private TutoEnded _endCallback;
  private ConditionalTutoManager _manager;

  /// <summary>
  /// Starts as done, so a tutorial whose save entry is null never subscribes, and AskStart ignores
  /// it.
  /// </summary>
  private bool _tutoDone = true;


  public override void Init()
  {
    if ( _saveEntry != null)
    {
      UserSettings.Instance.GetStoredValue( EEnvDict.eProgress, _saveEntry, out _tutoDone );
    }

    if ( _tutoDone == false )
    {
      RegisterCallback();
    }
  }

  public void SetManager( ConditionalTutoManager manager )
  {
    _manager = manager;
  }
  
  protected abstract void RegisterCallback();
  protected abstract void UnregisterCallback();
  

  protected void AskStart()
  {
    if ( _tutoDone == true )
      return;

    _manager.TutoAskToStart( this );
  }

  public override void StartTuto( TutoEnded callback )
  {
    _endCallback = callback;
    CavemenSingleton.InGameFlow.StartTuto();
    // Unsubscribing before the specific start keeps the trigger from re-requesting this tutorial
    // while it runs.
    UnregisterCallback();

    SpecificStart();
  }

  protected virtual void SpecificStart()
  {
  }

  protected void ShowPopUp( bool block )
  {
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto( _popupName, PopupClosed, block );
  }

  protected void ShowPopUp()
  {
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto( _popupName, PopupClosed );
  }

  protected void ShowPopUp( List<LootItem> list )
  {
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto( _popupName, list, PopupClosed );
  }

  public override void PopupClosed()
  {
    UserSettings.Instance.SetStoredValue( EEnvDict.eProgress, _saveEntry, true );
    _tutoDone   = true;

    SpecificStop();

    CavemenSingleton.InGameFlow.StopTuto();
    if ( _endCallback != null )
      _endCallback( this );
  }

  protected virtual void SpecificStop()
  {
  }

  protected void ClosePopup()
  {
    CavemenSingleton.TutorielPopupManager.PopupHasBeenDisplayed();
  }

  public void ResetTuto()
  {
    UserSettings.Instance.SetStoredValue( EEnvDict.eProgress, _saveEntry, false );
    // Subscribes only if the tutorial was done, because an undone one set up by Init is already
    // subscribed and a second += would deliver each event twice.
    if ( _tutoDone == true )
    {
      RegisterCallback();
    }
    _tutoDone = false;
  }
  
  public void DisableTuto()
  {
    UserSettings.Instance.SetStoredValue( EEnvDict.eProgress, _saveEntry, true );
    if ( _tutoDone == false )
    {
      UnregisterCallback();
    }
    _tutoDone = true;
  }

  public abstract void CancelTuto();
}


[Serializable]
public class ArrowEffectData
{
  [SerializeField]
  private Vector3 _offset;
  [SerializeField]
  private Vector3 _offsetTarget;
  /// <summary>
  /// Not serialized; each tutorial assigns the target just before it starts its arrow effect.
  /// </summary>
  private Transform _target;
  [SerializeField]
  private float _size = 1;

  public Vector3 Offset { get { return _offset; } set { _offset = value; } }
  public Vector3 OffsetTarget { get { return _offsetTarget; } set { _offsetTarget = value; } }
  public Transform Target { get { return _target; } set { _target = value; } }
  public float Size { get { return _size; } set { _size = value; } }
}
