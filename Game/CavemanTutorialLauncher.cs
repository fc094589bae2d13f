/*
 * Runs the sequential tutorial on a first play, then hands over to the conditional tutorials and
 * achievement detectors once it ends. Start only instantiates the sequence, and only while the
 * stored "TutoriallEnded" flag is false. StartCavemanTutorial must be called afterwards to run it,
 * with TutorialHasEnded as its end callback.
 */
using Valbezo.Game;
using UnityEngine;

public class CavemanTutorialLauncher : MonoBehaviour
{
  [SerializeField]
  private SequentialTutoManager _tutoSequence;
  [SerializeField]
  private ConditionalTutoManager _conditionalTutoManager;
  [SerializeField]
  private AchievementManager _achievementManager;

  public SequentialTutoManager TutoSequence
  {
    get
    {
      return _tutoSequence;
    }
  }

  private void Awake()
  {
    CavemenSingleton.CavemanTutorialLauncher = this;
  }
  
  private void OnDestroy()
  {
    CavemenSingleton.CavemanTutorialLauncher = null;
  }

  private void Start()
  {
    bool _tutoDone;
    UserSettings.Instance.GetStoredValue( EEnvDict.Player, "TutorialEnded", out _tutoDone );

    if ( _tutoDone == true )
      return;

    if ( _tutoSequence != null )
    {
      _tutoSequence.InstantiateTutoriel();
    }
  }

  public void StartCavemanTutorial()
  {
    if ( _tutoSequence != null )
    {
      _tutoSequence.Initialize();
      _tutoSequence.StartSequence( TutorialHasEnded );
    }
  }

  public void TutorialHasEnded()
  {
    // Persisting this flag makes both Start here and ConditionalTutoManager.Start take the
    // finished-tutorial path on later launches.
    UserSettings.Instance.SetStoredValue( EEnvDict.Player, "TutorialEnded", true );
    UserSettings.Instance.SetStoredValue( EEnvDict.Player, "LevelToSelect", "Easy" );

    if ( _conditionalTutoManager != null )
    {
      _conditionalTutoManager.InitializeTuto();
    }

    if ( _achievementManager != null )
    {
      _achievementManager.InitializeAchievementDetectors();
    }
  }
}
