/*
 * Spawns one enemy per spawn point, picked at random from two prefabs, aims the camera at a dummy
 * target and asks the player to use the area attack on them. Two counters track progress.
 * Character.OnDieAction raises _enemiesDying; when the last enemy starts dying, it gets a new loot
 * table and the arrow is removed. Each character's REALLY_DIED event raises _enemiesKilled and
 * deactivates that enemy; once all are gone, _mustDestroyAllCharacters makes Update end the step.
 * While the step runs, the popup reappears 20 seconds after each close.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialAreaAttackUse : AbstractTuto
{
    [SerializeField]
    private Character _enemyPrefabOne;
    [SerializeField]
    private Character _enemyPrefabTwo;
    
    [SerializeField]
    private List<Transform> _spawnPoints;

    [SerializeField]
    private ArrowEffectData _arrowEffect;

    [SerializeField]
    private Transform _arrowDummy;

    [SerializeField]
    private Vector3 _aimOffset = new Vector3(0, 0, 2);

    private AbstractTuto.TutoEnded _endCallback;

    private List<Character> _characterInstanceList;

    [SerializeField]
    private LootTableSet _lastCharacterTableSet;

    private int _enemiesDying = 0;
    private int _enemiesKilled = 0;
    /// <summary>
    /// Set from the death event and consumed in Update, so EndTuto and the destruction of the
    /// characters run from Update rather than inside that event.
    /// </summary>
    private bool _mustDestroyAllCharacters = false;

    private bool _inTuto = false;

    /// <summary>
    /// Together with _popupTimer, drives the popup reminder in Update.
    /// </summary>
    private bool _popupHasBeenClosed;
    private float _popupTimer;

    public override void Init()
    {

    }

    public override void StartTuto(AbstractTuto.TutoEnded callback)
    {
        _endCallback = callback;

        TapGesture.TapGestureEnabled = false;
        
        CavemenSingleton.InGameFlow.StartTuto();

        CavemenSingleton.CameraControllerInstance.AimPoint(
               _arrowDummy.transform.position + _aimOffset, 
                   CameraHasEnded);

        // Enemies are created right after AimPoint is called, not in CameraHasEnded.
        CreateAllEnemies();       
    }

    private void CreateAllEnemies()
    {
        _characterInstanceList = new List<Character>();

        foreach (Transform t in _spawnPoints)
        {
            Character c;
            // Each spawn point gets prefab one or prefab two with equal odds.
            if (Random.value < 0.5f) {
                c = Instantiate(_enemyPrefabOne) as Character;
            } else {
                c = Instantiate(_enemyPrefabTwo) as Character;
            }

            c.transform.position = t.position;

            c.SomethingHappenToThisCharacter += EnemyKilled;
            _characterInstanceList.Add(c);

            StartCharacter(c);
        }

        // Subscribed once, after all enemies exist; EnemyDying ignores characters that are not in
        // this step's list.
        Character.OnDieAction += EnemyDying;
    }

    private void CameraHasEnded()
    {
        CavemenSingleton.InGameFlow.StopTuto();
        CavemenSingleton.WaveManagerInstance.WaveManagerRunning = false;
        
        // Update does nothing until this is set, so the reminder timer and the end check start
        // only once the camera move has ended.
        _inTuto = true;

        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("14-AreaAttackUse", PopupClosed);

        LongPressGesture.LongPressEnabled = true;

        StartArrowEffect();

        InGameInputController.CanLootItem = false;
    }

    private void StartArrowEffect()
    {
        _arrowEffect.Target = _arrowDummy;
        List<ArrowEffectData> dataList = new List<ArrowEffectData>();
        dataList.Add(_arrowEffect);

        CavemenSingleton.FeedbackArrowManager.StartEffect("TutorialAreaAttackUse", dataList);
    }

    private void StartCharacter(Character ch)
    {
        ch.OverrideStatFromDifficulty();
        ch.StartInWave();
        ch.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_IDLE;
        ch.gameObject.SetActive(true);
    }

    private void StopCharacter(Character ch)
    {
        ch.controller.SetNextController(null);
        ch.gameObject.SetActive(false);
    }

    public void EnemyDying(Character ch)
    {
        // OnDieAction is static and reports every dying character, so only this step's enemies are
        // counted.
        if (!_characterInstanceList.Contains(ch))
            return;

        _enemiesDying++;
        // With three spawn points, the third enemy to start dying triggers this block, and only
        // that enemy gets _lastCharacterTableSet.
        if (_enemiesDying >= _characterInstanceList.Count)
        {
            ch.ChangeLootTableSet(_lastCharacterTableSet);

            TapGesture.TapGestureEnabled = false;
            LootableItemController<LongerPowerToken>.LootCanDisappear = false;

            Character.OnDieAction -= EnemyDying;

            CavemenSingleton.FeedbackArrowManager.StopEffect("TutorialAreaAttackUse");
        }
    }

    public void EnemyKilled(GameObject character, Character.ECharacterEventType eEventType)
    {
        if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED)
        {
            Character ch = character.GetComponent<Character>();
            ch.SomethingHappenToThisCharacter -= EnemyKilled;
            _enemiesKilled++;
            // The character is only deactivated here; CleanCharacters destroys all of them in
            // EndTuto.
            StopCharacter(ch);
            if (_enemiesKilled >= _characterInstanceList.Count)
            {
                _mustDestroyAllCharacters = true;
            }
        }
    }

    private void EndTuto()
    {
        CleanCharacters();
        
        if (_endCallback != null)
        {
            _endCallback(this);
        }

        _inTuto = false;

        TapGesture.TapGestureEnabled = true;
    }

    private void LootTheToken(GameObject go)
    {
        CavemenSingleton.InGameLootManager.EnemyHasBeenSlained(go, Character.ECharacterEventType.E_CHARACTER_EVENT_DIED);
    }

    private void CleanCharacters()
    {
        // Each character is Reset before its GameObject is destroyed, and the list is then
        // emptied.
        foreach (Character ch in _characterInstanceList) {
            ch.Reset();
            Destroy(ch.gameObject);
        }
        _characterInstanceList.Clear();
    }   

    public override void PopupClosed()
    {
        _popupHasBeenClosed = true;
    }
    
    void Update()
    {
        if (CavemenSingleton.InGameFlow.Paused || !_inTuto)
            return;

        if (_mustDestroyAllCharacters)
        {
            EndTuto();
            // Cleared after EndTuto; since _inTuto is now false, Update returns early from here on
            // anyway.
            _mustDestroyAllCharacters = false;
            return;
        }

        if (_popupHasBeenClosed)
        {
            _popupTimer += Time.deltaTime;
            // Counts only unpaused time; after 20 seconds the popup is shown again and the cycle
            // restarts on the next close.
            if(_popupTimer > 20.0f)
            {
                _popupTimer = 0.0f;
                _popupHasBeenClosed = false;
                CavemenSingleton.TutorielPopupManager.ShowPopupTuto("14-AreaAttackUse", PopupClosed);
            }
        }
    }

    private void UpdateSpawnPointTimer()
    {

    }

    private class SpawnPointInfo
    {
        public Transform SpawnPoint;
        public float FreeTimer = -1.0f;
    }
}
