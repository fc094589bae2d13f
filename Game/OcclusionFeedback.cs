/*
 * Builds an outline copy of a serialized mesh, pushed slightly outward with flipped normals, as a
 * hidden child, and plays a short flash on it. LaunchFeedback shows the outline and restarts its
 * clock. While the game is not paused, Update advances that clock and colors the outline from
 * CoverFeedbackManager until the manager's curve has finished, then hides it.
 * LaunchFeedbackContinuous keeps an active flash near its peak. When the in-game scene starts
 * exiting, the mesh reference is cleared, which stops all of this.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

public class OcclusionFeedback : MonoBehaviour, IMeshExposer
{
    #region Unity API
    [SerializeField]
    protected Mesh _originalMesh;
    /// <summary>
    /// Distance each outline vertex is pushed along its normal, in mesh local units.
    /// </summary>
    float _thickness = 0.01f;

    Material _localOutlineMaterial;
    GameObject _localOutlineObject;
    bool _playing = false;
    float _timeAccu = 0;
	bool _registeredOnExitScene = false;

    void Update()
    {
        if (_originalMesh != null && !InGameScene.Paused && _playing)
        {
            _timeAccu += Time.deltaTime;
            if (CoverFeedbackManager.Instance.IsCoverFeedbackFinished(_timeAccu))
            {
                _playing = false;
                _localOutlineObject.SetActive(false);
            }
            else
            {
                _localOutlineMaterial.SetColor("_Color", CoverFeedbackManager.Instance.GetCoverFeedbackColor(_timeAccu));
            }
        }
    }

	void OnDestroy()
    {
		if (_registeredOnExitScene)
		{
			OnStartExitScene ();
		}
    }
	
    void Start()
    {
        InitMesh();
        ExtraStart();
    }

	#endregion
	
	#region Public API
    public Mesh OriginalMesh { get { return _originalMesh; } }

    public GameObject LocalOutlineObject { get { return _localOutlineObject; } }

    // INIT
    protected virtual void ExtraStart() { }

    /// <summary>
    /// Reads CoverFeedbackManager.Instance, so the manager must already be awake when this Start
    /// runs.
    /// </summary>
    protected void InitMesh()
    {
        if (_originalMesh == null)
            return;
        Mesh outlineMesh = new Mesh();

        List<Vector3> points = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<int> tri = new List<int>();

        points.AddRange(_originalMesh.vertices);
        normals.AddRange(_originalMesh.normals);
        tri.AddRange(_originalMesh.triangles);

        for (int i = 0; i < points.Count; i++)
        {
            // Each vertex moves 0.01 along its unit normal and its normal is inverted; triangles
            // are copied unchanged.
            points[i] = points[i] + normals[i].normalized * _thickness;
            normals[i] = -normals[i];
        }

        outlineMesh.vertices = points.ToArray();
        outlineMesh.normals = normals.ToArray();
        outlineMesh.triangles = tri.ToArray();

        _localOutlineObject = new GameObject();
        _localOutlineObject.transform.rotation = transform.rotation;
        _localOutlineObject.transform.parent = transform;
        _localOutlineObject.transform.localPosition = Vector3.zero;
        _localOutlineObject.transform.localScale = Vector3.one;

        MeshFilter filter = _localOutlineObject.AddComponent<MeshFilter>();
        filter.mesh = outlineMesh;
        MeshRenderer renderer = _localOutlineObject.AddComponent<MeshRenderer>();

        // A copy per outline, so setting "_Color" on one does not change the others.
        _localOutlineMaterial = Instantiate(CoverFeedbackManager.Instance.OutlineMaterial) as Material;
        renderer.material = _localOutlineMaterial;

        _localOutlineObject.SetActive(false);
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
    }


    // SETTER
    public void LaunchFeedback()
    {
        if (_originalMesh == null)
            return;
        _playing = true;
        _timeAccu = 0;
        _localOutlineObject.SetActive(true);
        _localOutlineMaterial.SetColor("_Color", CoverFeedbackManager.Instance.GetCoverFeedbackColor(_timeAccu));
    }

    public void LaunchFeedbackContinuous()
    {
        if (!_playing)
            LaunchFeedback();
        else
        {
            // Once past the peak time (0.05 s by default), the clock is pulled back to the peak,
            // so repeated calls hold the outline at peak color instead of letting it fade.
            if (_timeAccu > CoverFeedbackManager.Instance.CoverFeedbackPeek)
                _timeAccu = CoverFeedbackManager.Instance.CoverFeedbackPeek;
        }
    }

    void OnStartExitScene()
    {
        // A null mesh makes Update, LaunchFeedback and CoverFeedback's gizmo do nothing from now
        // on.
        _originalMesh = null;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene; 
		_registeredOnExitScene = false;
    }
	#endregion
}
