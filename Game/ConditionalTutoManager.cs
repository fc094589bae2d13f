/*
 * Owns the conditional tutorials and runs at most one of them at a time. It clones each prefab
 * under this object and initializes the clones. A tutorial whose trigger fires calls
 * TutoAskToStart; if another is already running, the request waits in a first-in, first-out queue.
 * TutoHasEnded then starts the next queued tutorial or clears the running slot. At launch, setup
 * happens here only if the sequential tutorial is already finished; otherwise
 * CavemanTutorialLauncher.TutorialHasEnded calls InitializeTuto.
 */
using Valbezo.Game;
using System.Collections.Generic;
using UnityEngine;

public class ConditionalTutoManager : MonoBehaviour
{
  [SerializeField]
  private List<ConditionnalTuto> _tutoListPrefab;

  private List<ConditionnalTuto> _tutoList = new List<ConditionnalTuto>();
  private Queue<ConditionnalTuto> _waitingTutoToStart = new Queue<ConditionnalTuto>();
  private ConditionnalTuto _currentRunningTuto;

  private void Awake()
  {
    CavemenSingleton.ConditionalTutoManager = this;
  }

  private void OnDestroy()
  {
    CavemenSingleton.ConditionalTutoManager = null;
  }

  public void InstantiateTutorials()
  {
    foreach ( ConditionnalTuto tutoPrefab in _tutoListPrefab )
    {
      ConditionnalTuto tutoInstance = Instantiate( tutoPrefab ) as ConditionnalTuto;
      _tutoList.Add( tutoInstance );

      tutoInstance.transform.parent = transform;
    }
  }

  private void Start()
  {
    bool _tutoDone;
    UserSettings.Instance.GetStoredValue( EEnvDict.Player, "TutorialEnded", out _tutoDone );

    if ( _tutoDone == false )
      return;

    InitializeTuto();
  }

  public void InitializeTuto()
  {
    // InstantiateTutorials appends fresh clones of every prefab on each call and keeps the entries
    // already in _tutoList.
    InstantiateTutorials();
    foreach ( ConditionnalTuto tuto in _tutoList )
    {
      tuto.Init();
      tuto.SetManager( this );
    }
  }

  public void TutoAskToStart( ConditionnalTuto tuto )
  {
    Debug.Log( "Tuto " + tuto.gameObject.name + " ask for start." );
    if ( _currentRunningTuto == null )
    {
      Debug.Log( "Start it Directly." );
      _currentRunningTuto = tuto;
      StartCurrentTuto();
    }
    else
    {
      // The Contains check stops a tutorial that fires again while it is waiting from being queued
      // a second time.
      if ( !_waitingTutoToStart.Contains( tuto ) )
        _waitingTutoToStart.Enqueue( tuto );
      Debug.Log( "Wait another tuto !" );
    }
  }

  private void StartCurrentTuto()
  {
    _currentRunningTuto.StartTuto( TutoHasEnded );
  }

  public void TutoHasEnded( AbstractTuto tuto )
  {
    if ( _waitingTutoToStart.Count == 0 )
    {
      _currentRunningTuto = null;
    }
    else
    {
      _currentRunningTuto = _waitingTutoToStart.Dequeue();
      StartCurrentTuto();
    }
  }

  public void StopAllTuto()
  {
   // Cancels the running tutorial, ends the in-game tutorial state and discards every queued
   // request.
   if ( _currentRunningTuto != null )
    {
      _currentRunningTuto.CancelTuto();
      _currentRunningTuto = null;
    }
    CavemenSingleton.InGameFlow.StopTuto();
    _waitingTutoToStart.Clear();
  }

  public void ResetAllTuto()
  {
    foreach ( ConditionnalTuto tuto in _tutoList )
    {
      tuto.ResetTuto();
    }
  }
  
  public void DisabledAllTuto()
  {
    foreach ( ConditionnalTuto tuto in _tutoList )
    {
      tuto.DisableTuto();
    }
  }
}
