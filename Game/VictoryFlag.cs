/*
 * Shows and plays the animation of a flag when a mission ends in victory. The alternative flag is
 * chosen when a build configuration variable equals "true", the current language is Russian and
 * that flag is assigned; otherwise the normal flag is used if assigned.
 */
using UnityEngine;

public class VictoryFlag : MonoBehaviour
{

    [SerializeField]
    private GameObject _russianFlag;
    [SerializeField]
    private GameObject _normalFlag;

    /// <summary>
    /// Boolean telling us if this is already registered to the InGame OnExitScene event
    /// </summary>
    private bool _registeredOnExitScene;

    void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    /// <summary>
    /// Both subscriptions are dropped together on scene exit; OnDestroy drops them only if that has
    /// not already happened.
    /// </summary>
    void Awake()
    {
        WaveManager.MissionHasFinishedEvent += MissionHasFinishedEvent;

        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;
    }

    void OnStartExitScene()
    {
        WaveManager.MissionHasFinishedEvent -= MissionHasFinishedEvent;

        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

    /// <summary>
    /// Defeats change nothing, and the difficulty is not consulted.
    /// </summary>
    void MissionHasFinishedEvent(bool bVictory, WaveManager.EDifficulty difficulty)
    {
        if (bVictory)
        {
            // All three conditions must hold; if any fails, the normal flag is used.
            if (
                Valbezo.PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.russianmapavailable") == "true" &&
                ValbezoLocManager.GetCurrentLanguage() == ValbezoLocManager.AvailableLanguages.Russian &&
                _russianFlag != null)
            {
                _russianFlag.SetActive(true);
                _russianFlag.GetComponent<Animation>().Play();
            }
            else
            {
                if (_normalFlag != null)
                {
                    _normalFlag.SetActive(true);
                    _normalFlag.GetComponent<Animation>().Play();
                }
            }
        }
    }
}
