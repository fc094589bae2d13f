/*
 * Shows the grid cells a long-press power will cover while it charges, and plays the sounds for
 * its effect type. LongPressGesture calls StartFeedback and keeps State, CurrentStep, MaxNbStep
 * and EffectRadius up to date. When CurrentStep changes, Update adds translucent hexagon meshes
 * from a pool for newly covered cells and, once State is loaded, recolors the cells still marked
 * as loading. The long-press end event makes the feedback vanish after a delay. Cancel or any
 * gesture failure clears it at once through EndFeedBack.
 */
using System.Collections.Generic;
using UnityEngine;

public class LongPressFeedback : MonoBehaviour
{
    public LongPressGesture.LongPressState State { get; set; }
    public float EffectRadius { get; set; }
    public int CurrentStep { get; set; }
    public int MaxNbStep { get; set; }

    private GridCell _mainCell;
    private Color _feedbackColor;
    private PowerController _power;
    private Vector2 _startPosition;

    [SerializeField]
    private Pool _meshFeedBackPool = new Pool();
    private GameplayTimer _timer = null;

    [SerializeField]
    private Color _colorLoading = Color.magenta;
    [SerializeField]
    private Color _colorLoaded = Color.red;
    [SerializeField]
    private Color _colorBegin = Color.red;
    /// <summary>
    /// Every cell that currently shows a hexagon, keyed by cell so a cell carries a single mesh;
    /// AddMeshInLoadingCells checks it before adding.
    /// </summary>
    private Dictionary<GridCell, MeshRenderer> _cellsColored = new Dictionary<GridCell, MeshRenderer>();
    /// <summary>
    /// Cells still tinted with the loading color; emptied once they are recolored as loaded.
    /// </summary>
    private HashSet<GridCell> _cellsInLoading = new HashSet<GridCell>();
    /// <summary>
    /// Set by LaunchPower; Update then counts _currentTimeBeforeDisapear up past 0.9 seconds before
    /// clearing the feedback.
    /// </summary>
    private bool _waitForDisapear = false;
    private float _timeBeforeDisapear = 0.9f;
    private float _currentTimeBeforeDisapear = 0f;
    /// <summary>
    /// Last step Update reacted to, so mesh changes happen once per step change; EndFeedBack resets
    /// it to 0 along with CurrentStep.
    /// </summary>
    private int _previousStep = 0;


    [SerializeField]
    private SimpleFx _soundBurningStart;
    [SerializeField]
    private SimpleFx _soundBurningLoop;

    [SerializeField]
    private SimpleFx _soundIceStart;
    [SerializeField]
    private SimpleFx _soundIceLoop;

    [SerializeField]
    private SimpleFx _soundPiercingStart;
    [SerializeField]
    private SimpleFx _soundPiercingLoop;

    /// <summary>
    /// True from Start until OnStartExitScene, so OnDestroy unsubscribes only while still
    /// subscribed.
    /// </summary>
    bool _registeredOnExitScene;
	
	#region Unity API
	
    void OnDestroy()
    {
		if (_registeredOnExitScene)
		{
			OnStartExitScene ();
		}
    }
	
    void Start ()
    {
		_registeredOnExitScene = true;
        _meshFeedBackPool.Start(
            gameObject, 
            new Pool.Initializer(Pool.DeactivateBasicFunction), 
            new Pool.Initializer(Pool.ActivateBasicFunction), 
            new Pool.Initializer(Pool.DeactivateBasicFunction));

        // Release and cancel come from the input controller, and any gesture failure also clears
        // the feedback.
        CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.end += LaunchPower;
        CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.cancel += EndFeedBack;
        Gesture.OnGestureFailure += EndFeedBack;
    }
	
	#endregion

    void OnStartExitScene()
    {
		_registeredOnExitScene = false;
		
		if(CavemenSingleton.InGameInputController != null)
		{
			CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.end -= LaunchPower;
			CavemenSingleton.InGameInputController.weaponSimpleLongPressEvents.cancel -= EndFeedBack;
		}
		Gesture.OnGestureFailure -= EndFeedBack;
    }

    public void StartFeedback(PowerController power, Vector2 position)
    {
        
        // A previous launch still waiting to vanish is cleared now, so its meshes and sounds do
        // not mix with the new press.
        if (_waitForDisapear)
        {
            _waitForDisapear = false;
            _currentTimeBeforeDisapear = 0;
            EndFeedBack();
        }
        _mainCell = power.GetTouchedCell(position);
        _power = power;
        _startPosition = position;
        _timer = new GameplayTimer();
        _timer.StartTimer();
        // The touched cell starts in the begin color and counts as loading, so it turns to the
        // loaded color at the first loaded step change.
        AddMeshHexagoneInLoading(_mainCell, _colorBegin);
        EffectRadius = 0;

        switch (_power.EffectType)
        {
            case PowerCard.EEffectType.FIRE:
                if (_soundBurningStart != null)
                    _soundBurningStart.StartFx();
                if (_soundBurningLoop != null)
                    _soundBurningLoop.StartFx();
                break;
            case PowerCard.EEffectType.ICE:
                if (_soundIceStart != null)
                    _soundIceStart.StartFx();
                if (_soundIceLoop != null)
                    _soundIceLoop.StartFx();
                break;
            case PowerCard.EEffectType.PIERCING:
                if (_soundPiercingStart != null)
                    _soundPiercingStart.StartFx();
                if (_soundPiercingLoop != null)
                    _soundPiercingLoop.StartFx();
                break;
            default:
                break;
        }
    }

    void AddMeshHexagone(GridCell cell, Color c)
    {
        Vector3 pos = cell.transform.position;
        MeshRenderer mesh = _meshFeedBackPool.GetInstance().GetComponent<MeshRenderer>();
        // Y is forced to 0 so the hexagon lies on the ground plane whatever the cell's height.
        mesh.transform.position = new Vector3(pos.x, 0, pos.z);
        // Alpha is fixed at 0.2 for a translucent tint; renderer.material gives each pooled
        // renderer its own material instance, so tinting one hexagon leaves the others unchanged.
        c.a = 0.2f;
        mesh.material.SetColor("_TintColor", c);
        _cellsColored.Add(cell, mesh);
    }

    void AddMeshHexagoneInLoading(GridCell cell, Color c)
    {

        AddMeshHexagone(cell, c);
        _cellsInLoading.Add(cell);
    }

    void ChangeColorMeshHexagone(GridCell cell, Color c)
    {
        MeshRenderer mesh;

        if (_cellsColored.TryGetValue(cell, out mesh))
        {
            c.a = 0.2f;
            mesh.material.SetColor("_TintColor", c);
        }
    }

    void IntepolateColorLoading(MeshRenderer mesh, float ratio)
    {
        mesh.material.SetColor("_TintColor", Color.Lerp(_colorLoading, _colorLoaded, ratio));
    }

    void LaunchPower()
    {
        _waitForDisapear = true;
    }

    /// <summary>
    /// Returns every pooled mesh (the predicate accepts all) and resets both step counters, so the
    /// next press starts from step 0. Only the looping sound of the current power's effect type is
    /// stopped.
    /// </summary>
    void EndFeedBack()
    {
        _cellsColored.Clear();
        _cellsInLoading.Clear();
        _meshFeedBackPool.DisposeAll((p) => { return true;});
        _previousStep = 0;
        CurrentStep = 0;
        if (_power != null)
        {
            switch (_power.EffectType)
            {
                case PowerCard.EEffectType.FIRE:
                    if (_soundBurningLoop != null && _soundBurningLoop.Playing)
                        _soundBurningLoop.StopFx();
                    break;
                case PowerCard.EEffectType.ICE:
                    if (_soundIceLoop != null && _soundIceLoop.Playing)
                        _soundIceLoop.StopFx();
                    break;
                case PowerCard.EEffectType.PIERCING:
                    if (_soundPiercingLoop != null && _soundPiercingLoop.Playing)
                        _soundPiercingLoop.StopFx();
                    break;
                default:
                    break;
            }
        }
    }

    float BlinkOpacity(float t, float d, float radius)
    {
        if (radius > d)
            return 1f;
        float a = 2f;
        float b = d - radius;
        float ratio = 1f - b / d;
        return (ratio / a) * Mathf.Sin((1f / b) * t);
        
    }

    void AddMeshInLoadingCells()
    {
        // Queries one unit beyond the current radius; for example EffectRadius 1.4 asks for the
        // cells within 2.4, and cells already shown are skipped.
        IList<GridCell> cells = _power.GetTouchedCells(_startPosition, EffectRadius + 1);

        foreach (GridCell c in cells)
        {
            if (!_cellsColored.ContainsKey(c))
                AddMeshHexagoneInLoading(c, _colorLoading);
        }
    }

    void ChangeMeshInLoadedCells()
    {
        foreach (GridCell cell in _cellsInLoading)
        {
            ChangeColorMeshHexagone(cell, _colorLoaded);
        }
        // Cleared after recoloring so each cell turns to the loaded color only once.
        _cellsInLoading.Clear();
    }

    void Update ()
    {
        // Nothing is shown until StartFeedback has set a main cell.
        if (_mainCell == null)
            return;
            if (State == LongPressGesture.LongPressState.E_LOADING || State == LongPressGesture.LongPressState.E_LOADED)
            {
                if (_previousStep != CurrentStep)
                {
                    _previousStep = CurrentStep;
                    if (State == LongPressGesture.LongPressState.E_LOADED)
                        ChangeMeshInLoadedCells();
                    // At the last step no further ring is added; for example, with MaxNbStep 3, a
                    // change from step 2 to 3 while loaded only recolors the loading cells.
                    if (CurrentStep != MaxNbStep)
                        AddMeshInLoadingCells();
                }
            }

        if (_waitForDisapear)
        {
            if (_currentTimeBeforeDisapear <= _timeBeforeDisapear)
                _currentTimeBeforeDisapear += Time.deltaTime;
            else
            {
                _waitForDisapear = false;
                _currentTimeBeforeDisapear = 0;
                EndFeedBack();
            }
        }
    }
}
