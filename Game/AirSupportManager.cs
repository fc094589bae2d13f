/*
 * The in-game air support: what a map can drop (EDropType) and the scene's single manager,
 * reached through Instance while its in-game scene lives. LaunchedOrWaiting tells whether a drop
 * is under way; nothing in the game launches one, so it stays false.
 */
using UnityEngine;

public class AirSupportManager : MonoBehaviour
{
    public enum EDropType
    {
        E_DROP_TYPE_CRATE_NORMAL,
        E_DROP_TYPE_CRATE_HEALTH,
        E_DROP_TYPE_CRATE_AMMO,
        E_DROP_TYPE_BOMBS_NAPALM,
        E_DROP_TYPE_BOMBS_EXPLOSIVE,
    }

    private static InGameScene.InGameSceneAccessor _accessor = null;

    private bool _launchedOrWaiting = false;

    public static AirSupportManager Instance
    {
        get { return _accessor == null ? null : _accessor.InGameSceneInstance.AirSupportManagerInstance; }
    }

    public bool LaunchedOrWaiting
    {
        get { return _launchedOrWaiting; }
    }

    private void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.AirSupportManagerInstance = this;
    }

    private void OnDestroy()
    {
        _accessor.DismissAccessor();
        _accessor = null;
    }
}
