/*
 * Builds hittable targets at the points of the attached EditablePointArray and runs a short
 * shooting sequence with them. Awake registers this component with the in-game scene and creates
 * one inactive target per point. ActivateAndMoveCamera then shows the targets, centers the camera
 * on them and highlights each one with a SceneDownlight pastille. As each target dies, TargetDied
 * removes its highlight and fades its pastille. AllDead reports completion, and Finish turns the
 * downlight off and hides the targets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

[RequireComponent(typeof(EditablePointArray))]
public class TargetsHelper : MonoBehaviour {
    [Serializable]
    class TargetInfo
    {
        [HideInInspector]
        public HittableTarget localTarget;
        [HideInInspector]
        public SceneDownlight.Pastille pastille;

        [HideInInspector]
        public Vector3 location = Vector3.zero;
    }

    [SerializeField]
    private HittableTarget _targetPrefab;

    private List<TargetInfo> _targets = new List<TargetInfo>();
    
    /// <summary>
    /// Shared by all instances; set in Awake and dismissed in OnDestroy, after which Instance
    /// returns null.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;

    void OnDestroy()
    {
        _accessor.DismissAccessor();
        _accessor = null;
    }

    public static TargetsHelper Instance
    {
        get
        {
            return (_accessor == null) ? null : _accessor.InGameSceneInstance.TargetsHelperInstance;
        }
    }
    
	void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.TargetsHelperInstance = this;

        // Points are treated as local to this transform, since each target is parented here and
        // placed through localPosition.
        foreach (Vector3 vertice in GetComponent<EditablePointArray>())
        {
            TargetInfo info = new TargetInfo();
            info.location = vertice;
            info.localTarget = Instantiate(_targetPrefab) as HittableTarget;
            info.localTarget.transform.parent = transform;
            info.localTarget.transform.localPosition = info.location;
            info.localTarget.gameObject.SetActive(false);
            _targets.Add(info);
        }
	}

    public void ActivateAndMoveCamera()
    {
        Vector3 cameraPosition = Vector3.zero;
        foreach (TargetInfo info in _targets)
        {
            info.localTarget.gameObject.SetActive(true);
            info.localTarget.Activate();
            cameraPosition += info.localTarget.transform.position;
        }
        
        // Average of the targets' world positions, e.g. targets at (0,0,0) and (4,0,2) give
        // (2,0,1).
        cameraPosition /= (float)_targets.Count;

        CavemenSingleton.CameraControllerInstance.MoveTo(cameraPosition, 0.5f, null);

        SceneDownlight downlight = CavemenSingleton.CameraControllerInstance.GetComponent<SceneDownlight>();
        if (downlight == null)
        {
            // Added when missing; TargetDied and Finish later fetch this same component from the
            // camera.
            downlight = CavemenSingleton.CameraControllerInstance.gameObject.AddComponent<SceneDownlight>();
        }

        downlight.Enable = true;

        foreach (TargetInfo info in _targets)
        {
            downlight.AddHighlighted(info.localTarget.gameObject);

            info.pastille = downlight.AddPastille();

            // Read right to left, the pastille is scaled by 10, lifted 0.25 along the target's
            // local up, then taken to world space by the target's matrix.
            Matrix4x4 transMatrix = Matrix4x4.TRS(0.25f * Vector3.up, Quaternion.Euler(0.0f, 0.0f, 0.0f), Vector3.one);
            info.pastille.transform = info.localTarget.transform.localToWorldMatrix * transMatrix * Matrix4x4.Scale(10.0f * Vector3.one);

            info.localTarget.onHittableDiedEvent += TargetDied;
        }
    }

    private void TargetDied(Hittable obj)
    {
        // Matched by reference against the stored targets; the handler is removed, so each
        // target's death is handled once.
        TargetInfo info = _targets.Find(tInfo => tInfo.localTarget == obj);
        info.localTarget.onHittableDiedEvent -= TargetDied;

        SceneDownlight downlight = CavemenSingleton.CameraControllerInstance.GetComponent<SceneDownlight>();
        downlight.RemoveHighlighted(info.localTarget.gameObject);
        downlight.RemovePastilleWithFade(info.pastille);
        info.pastille = null;
    }

    public bool AllDead
    {
        get
        {
            // Also true when there are no targets, since All returns true on an empty list.
            return _targets.All(info => !info.localTarget.IsAlive);
        }
    }

    public void Finish()
    {
        SceneDownlight downlight = CavemenSingleton.CameraControllerInstance.GetComponent<SceneDownlight>();
        downlight.Enable = false;

        foreach (TargetInfo info in _targets)
        {
            downlight.RemoveHighlighted(info.localTarget.gameObject);
            info.localTarget.gameObject.SetActive(false);
        }
    }
}
