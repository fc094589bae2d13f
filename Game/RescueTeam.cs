/*
 * The rescue team shown in the in-game scene, reached through Instance while its scene lives.
 * StopFx asks every effect on it and under it to stop.
 */
using UnityEngine;

public class RescueTeam : MonoBehaviour
{
    private static InGameScene.InGameSceneAccessor _accessor = null;

    public static RescueTeam Instance
    {
        get { return _accessor == null ? null : _accessor.InGameSceneInstance.RescueTeamInstance; }
    }

    private void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.RescueTeamInstance = this;
    }

    private void OnDestroy()
    {
        _accessor.DismissAccessor();
        _accessor = null;
    }

    public void StopFx()
    {
        foreach (AbstractStoppableFx fx in GetComponentsInChildren<AbstractStoppableFx>())
        {
            fx.StopFx();
        }
    }
}
