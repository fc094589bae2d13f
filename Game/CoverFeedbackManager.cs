/*
 * Scene-wide holder of the shared outline material and fade curve that occlusion outlines read.
 * Awake publishes this instance through an InGameScene accessor that Instance reads and OnDestroy
 * dismisses. Start prepares a self-disposing pool of feedback objects. GetCoverFeedbackColor
 * blends from black to the base color by the curve value at time t, and IsCoverFeedbackFinished
 * says when t has reached the curve's last key.
 */
using UnityEngine;

public class CoverFeedbackManager : MonoBehaviour 
{

    #region Unity API
    private static InGameScene.InGameSceneAccessor _accessor = null;
    public Material OutlineMaterial { get { return _outlineMaterial; } }
    public float CoverFeedbackPeek { get { return _outlinePeekTime; } }

	void OnDestroy () 
	{
		_accessor.DismissAccessor ();
		_accessor = null;
	}
    /// <summary>
    /// Null before any Awake has run and after OnDestroy has cleared the accessor.
    /// </summary>
    public static CoverFeedbackManager Instance { get { return _accessor == null ? null : _accessor.InGameSceneInstance.CoverFeedbackManagerInstance; } }
    
    void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.CoverFeedbackManagerInstance = this;
    }
    void Start()
    {
        _coverFeedbackPool.AutoDisposablePool = true;
        _coverFeedbackPool.Start(gameObject, new Pool.Initializer(Pool.DeactivateBasicFunction), new Pool.Initializer(Pool.ActivateBasicFunction), new Pool.Initializer(Pool.DeactivateBasicFunction));
    }
    #endregion

    #region Public API
    [SerializeField]
    Material _outlineMaterial;
    [SerializeField]
    Pool _coverFeedbackPool = new Pool();
    [SerializeField]
    AnimationCurve _outlineAnimation = new AnimationCurve();
    [SerializeField]
    float _outlinePeekTime = 0.05f;
    [SerializeField]
    Color _outlineBaseColor;

    public GameObject GetCoverFeedbackInstance()
    {
        return _coverFeedbackPool.GetInstance();
    }

    public Color GetCoverFeedbackColor(float t)
    {
        return Color.Lerp(Color.black, _outlineBaseColor, _outlineAnimation.Evaluate(t));
    }

    public bool IsCoverFeedbackFinished(float t)
    {
        // An empty curve counts as finished at once; with a last key at 0.5, t = 0.6 returns true
        // and t = 0.4 returns false.
        return _outlineAnimation.length == 0 || t >= _outlineAnimation[_outlineAnimation.length - 1].time;
    }
    #endregion
}
