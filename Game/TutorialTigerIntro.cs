/*
 * Introduces an enemy character. StartTuto disables gestures and power use, then aims the camera
 * at a point 8 units lower on z than the spawn point. When the camera move ends, a character is
 * instantiated at the spawn point, given difficulty-based stats and started in a wave, and a popup
 * is shown; closing the popup calls the end callback. EnemyHasBeenKilled resets and destroys that
 * instance.
 */
using UnityEngine;

public class TutorialTigerIntro : AbstractTuto
{
    [SerializeField]
    private Character _characterPrefab;
    private Character _characterInstance;
    [SerializeField]
    private Transform _spawnPoint;

    private TutoEnded _endCallback;

    public Character CharacterInstance { get { return _characterInstance; } }

    public override void Init()
    {
    }

    public override void StartTuto(TutoEnded callback)
    {
        EnablePowers(false);

        CavemenSingleton.CameraControllerInstance.AimPoint(new Vector3(_spawnPoint.position.x, _spawnPoint.position.y, _spawnPoint.position.z - 8), CameraMoveEnded);

        _endCallback = callback;
    }

    private void EnablePowers(bool enabled)
    {
        DoubleSlideDownGesture.DoubleSlideDownEnabled = enabled;
        LongPressGesture.LongPressEnabled = enabled;
        TapGesture.TapGestureEnabled = enabled;
        // Powers stay disabled after this step ends; this class never calls EnablePowers(true).
        PowerController.Consummable = enabled;
    }

    private void CameraMoveEnded()
    {
        InitTutoRequirements();
    }

    private void InitTutoRequirements()
    {
        InitCharacter();
        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("19-TigersIntro", PopupClosed);
    }

    private void InitCharacter()
    {
        _characterInstance = Instantiate(_characterPrefab) as Character;
        _characterInstance.transform.position = _spawnPoint.position;
        _characterInstance.OverrideStatFromDifficulty();
        _characterInstance.StartInWave();
    }

    public void EnemyHasBeenKilled()
    {
        // Does nothing when no character has been spawned yet.
        if (_characterInstance != null)
        {
            _characterInstance.Reset();
            Destroy(_characterInstance.gameObject);
        }
    }

    public override void PopupClosed()
    {
        if (_endCallback != null)
        {
            _endCallback(this);
        }
    }
}
