/*
 * Sets auto-rotation from build flags in Awake, then in OnEnable picks the scene to load next and
 * either starts loading it at once or, when consent applies, hands ShowDialog and LaunchNextScene
 * to TermsCOPPA as callbacks. LaunchNextScene hides the buttons, shows the progress bar and starts
 * an asynchronous load, and Update copies that load's progress into the bar each frame. A
 * coroutine waits for the load to finish and then destroys the consent UI object. The static
 * IsReady flag turns true once the dialog is shown or this component is destroyed.
 */
using UnityEngine;
using System.Collections;
using Valbezo;

public class COPPAManager : MonoBehaviour
{
    #region properties
    [SerializeField]
    private GameObject _COPPANGUI;
    [SerializeField]
    private UISlider _loadingFilledSprite;
    [SerializeField]
    private UIButton[] _buttons;
    [SerializeField]
    private UILabelValbezo _description;

    private AsyncOperation _loadingLevel;
    private string _nextSceneName;

    /// <summary>
    /// Static, so one value is shared by all instances and kept after this object is gone; the code
    /// here only ever sets it to true.
    /// </summary>
    private static bool _isReady = false;
    public static bool IsReady
    {
        get { return _isReady; }
    }

    #endregion properties

    #region unity_methods
    protected void Awake()
    {
        if (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.screen.autorotateLandscape"))
        {
            Debug.Log("[Screen] Auto Rotate Landscape");
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;
        }

        // Checked after the landscape flag, so when both flags are true the portrait settings are
        // the ones left in effect.
        if (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.screen.autorotatePortrait"))
        {
            Debug.Log("[Screen] Auto Rotate Portrait");
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
    }

    protected void OnEnable()
    {
        QualityConfigSystem.Instance.Initialize();

        if (_loadingFilledSprite != null)
        {
            _loadingFilledSprite.sliderValue = 0.0f;
            _loadingFilledSprite.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("[COPPAManager] Loading sprite not defined!");
        }

        _nextSceneName = BuildConfigVariables.Instance.GetVariable("valbezo.game.firstScene");

        if (_nextSceneName == null)
        {
            Debug.LogError("[COPPAManager] valbezo.game.firstScene is not registered! Will be stuck in that scene...");
        }

        // When this flag is false the scene becomes "Loader" whatever the configured first scene
        // is, so the null check above only matters when the flag is true.
        if (!BuildConfigVariables.Instance.GetVariableAsBool("valbezo.authoring.asset.bundle.not.used"))
        {
            _nextSceneName = "Loader";
        }

        // Show COPPA screen directly only for COPPA enabled nations
        if (!Valbezo.TermsCOPPA.Instance.IsEnabled())
        {
            Debug.Log("[COPPAManager] COPPA not enabled (country=" + Valbezo.PlatformBridge.Instance.GetLocalCountry() + "), going directly to yeti level");
            LaunchNextScene(true);
        }
        else
        {
            Valbezo.TermsCOPPA.Instance.Initialize(ShowDialog, LaunchNextScene);
        }
    }

    protected void Update()
    {
        if (_loadingLevel != null && _loadingFilledSprite != null)
        {
            // Copies the load's progress, which runs from 0 towards 1, into the bar each frame
            // until this object is destroyed.
            _loadingFilledSprite.sliderValue = _loadingLevel.progress;
        }
    }
    #endregion unity_methods


    #region internal
    private void ShowDialog()
    {
        Valbezo.TermsCOPPA.Instance.Show();
        _isReady = true;
    }

    private void UpdateText()
    {
        if (_description != null)
        {
            _description.KeyLoc = "Loader_Title";
        }
    }

    private void LaunchNextScene(bool b)
    {
        Debug.Log("[COPPAManager] Loading Next Level");

        if (_buttons != null)
        {
            foreach (UIButton button in _buttons)
            {
                button.gameObject.SetActive(false);
            }
        }

        UpdateText();

        if (_loadingFilledSprite != null)
        {
            _loadingFilledSprite.gameObject.SetActive(true);
        }

        // Kept in a field so that Update can read its progress and the coroutine can wait on it.
        _loadingLevel = Application.LoadLevelAsync(_nextSceneName);

        StartCoroutine(LaunchNextSceneCoroutine());
    }

    protected void OnDestroy()
    {
        _isReady = true; // It was checked in time, so it does not matter anymore ...
    }

    private IEnumerator LaunchNextSceneCoroutine()
    {
        // Yielding an AsyncOperation resumes the coroutine only after the load has finished.
        yield return _loadingLevel;
        Debug.Log("[COPPAManager] Level loaded, destroying myself");
        Destroy(_COPPANGUI);
    }
    #endregion internal
}
