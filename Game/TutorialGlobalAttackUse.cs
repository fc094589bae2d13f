/*
 * Sets up a scripted global attack. StartTuto disables the top card button, aims the camera at a
 * dummy transform, spawns a random enemy at each spawn point, enables global power updates and
 * blocks consumption. When the camera arrives, the popup is shown, only the double slide down
 * gesture is enabled, and the rain manager's end event is watched. A global rain ending destroys
 * the spawned enemies, restores the button, gestures and consumption, and reports completion.
 * Until then a reminder popup returns 20 unpaused seconds after each close.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialGlobalAttackUse : AbstractTuto
{
  private AbstractTuto.TutoEnded      _endCallback;

  [SerializeField]
	List<Transform>                     _spawnPoints;

  private List<Character>             _characterInstanceList;
  
  [SerializeField] 
  Character                           _characterPrefabOne;

  [SerializeField] 
  Character                           _characterPrefabTwo;

  [SerializeField]
  Transform                           _arrowDummy;

  Vector3                             _aimOffset = new Vector3(0f,0f,-5f);

  private bool                        _inTuto;

  private bool                        _popupHasBeenClosed;
  private float                       _popupTimer = 0f;

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
	{
    _endCallback = callback;
    CavemenSingleton.HUDInGameController._topCardButton.Enabled = false;
    CavemenSingleton.CameraControllerInstance.AimPoint(_arrowDummy.transform.position + _aimOffset, CameraHasEnded);
    CreateAllEnemies();
    PowerController.GlobalUpdateEnabled = true;
    PowerController.Consummable = false;
  }

  void CreateAllEnemies()
  {
    // Both prefabs are checked because each spawn picks one of the two at random.
    if (_characterPrefabOne == null || _characterPrefabTwo == null)
    {
      Debug.LogError("TutorialGlobalAttackUse: could not instantiate a null prefab");
      return;
    }

    _characterInstanceList = new List<Character>();

    foreach (Transform sp in _spawnPoints)
    {      
      Character   enemy;
      // Random.value lies between 0 and 1, so each prefab has about an even chance at each spawn
      // point.
      bool        order = Random.value < 0.5f;

      if (order)
        enemy = Instantiate(_characterPrefabOne) as Character;
      else
        enemy = Instantiate(_characterPrefabTwo) as Character;

      // Subscribed so that a character that really dies is deactivated; CleanCharacters removes
      // this handler before destroying the character.
      enemy.SomethingHappenToThisCharacter += EnemyKilled;
      
			enemy.transform.position = sp.position;
			_characterInstanceList.Add(enemy);

			StartCharacter(enemy);
    }
  }
  
  void CameraHasEnded()
  {
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("17b-GlobalAttackUse", PopupClosed);
    _inTuto = true;

    DoubleSlideDownGesture.DoubleSlideDownEnabled = true;
    // Long press and tap are turned off here and are turned back on only in EndTuto.
    LongPressGesture.LongPressEnabled = false;
    TapGesture.TapGestureEnabled = false;
    PowerController.Consummable = false;

    CavemenSingleton.ProjectilesRainManager.RainHasEnded += RainHasEnded;
  }
  
  void StartCharacter(Character ch)
  {
    ch.OverrideStatFromDifficulty();
    ch.StartInWave();
    ch.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_IDLE;  
    ch.gameObject.SetActive(true);  
  }
    
	void StopCharacter(Character ch)
	{
		// Dead enemies are deactivated rather than destroyed here; they stay in
		// _characterInstanceList until CleanCharacters destroys them.
		ch.controller.SetNextController(null);
		ch.gameObject.SetActive(false);
	}
    
  public void EnemyKilled(GameObject character, Character.ECharacterEventType eEventType)
  {
    if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED)
    {
      Character   c = character.GetComponent<Character>();
      StopCharacter(c);
    }
  }

  void RainHasEnded(PowerController.EPowerType type)
  {
    // Rains of other power types keep the tutorial running and the handler subscribed.
    if (type == PowerController.EPowerType.E_GLOBAL)
    {
      CavemenSingleton.ProjectilesRainManager.RainHasEnded -= RainHasEnded;
      EndTuto();
    }
  }

  void CleanCharacters()
  {
    foreach (Character c in _characterInstanceList)
    {
      c.SomethingHappenToThisCharacter -= EnemyKilled;
      c.Reset();
      Destroy(c.gameObject);
    }
    _characterInstanceList.Clear();
  }

  void EndTuto()
  {
    CleanCharacters();    
    CavemenSingleton.HUDInGameController._topCardButton.Enabled = true;
    LongPressGesture.LongPressEnabled = true;
    TapGesture.TapGestureEnabled = true;
    PowerController.Consummable = true;

    if (_endCallback != null)
    {
      _endCallback(this);
    }

    // Cleared after the callback, which stops the reminder timer in Update.
    _inTuto = false;
  }

  public override void PopupClosed()
  {    
    _popupHasBeenClosed = true;
  }

  void Update()
  {
    if (CavemenSingleton.InGameFlow.Paused || !_inTuto)
      return;

    if (_popupHasBeenClosed)
    {
      _popupTimer += Time.deltaTime;
      if (_popupTimer > 20f)
      {
        _popupTimer = 0f;
        _popupHasBeenClosed = false;
        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("10b-GlobalAttackUse", PopupClosed);
      }
    }
  }
}
