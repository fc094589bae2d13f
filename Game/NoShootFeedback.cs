/*
 * Scene-wide source of pooled projector objects for two no-shoot cases: no ammo and no visibility.
 * Awake publishes this instance through an InGameScene accessor that the static Instance reads and
 * OnDestroy dismisses, so Instance is null before Awake and after destruction. Start prepares both
 * pools, and only then can GetNoAmmoInstance and GetNoVisibiltyInstance hand out objects.
 */
using UnityEngine;

public class NoShootFeedback : MonoBehaviour
{
    #region Unity API
    private static InGameScene.InGameSceneAccessor _accessor = null;
    void OnDestroy()
    {
        _accessor.DismissAccessor();
        _accessor = null;
    }

    public static NoShootFeedback Instance { get { return _accessor == null ? null : _accessor.InGameSceneInstance.NoShootFeedbackInstance; } }

    void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.NoShootFeedbackInstance = this;
    }
    void Start()
    {
        // Both pools use the same deactivate, activate and deactivate initializers.
        _noVisibilityProjector.Start(gameObject, new Pool.Initializer(Pool.DeactivateBasicFunction), new Pool.Initializer(Pool.ActivateBasicFunction), new Pool.Initializer(Pool.DeactivateBasicFunction));
        _noAmmoProjector.Start(gameObject, new Pool.Initializer(Pool.DeactivateBasicFunction), new Pool.Initializer(Pool.ActivateBasicFunction), new Pool.Initializer(Pool.DeactivateBasicFunction));
    }
    #endregion

    #region Public API
    [SerializeField]
    Pool _noVisibilityProjector = new Pool();
    [SerializeField]
    Pool _noAmmoProjector = new Pool();

    public GameObject GetNoAmmoInstance()
    {
        return _noAmmoProjector.GetInstance();
    }

    public GameObject GetNoVisibiltyInstance()
    {
        return _noVisibilityProjector.GetInstance();
    }
    #endregion
}
