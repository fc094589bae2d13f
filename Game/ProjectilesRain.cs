/*
 * Drops a timed series of power projectiles onto grid cells around a centre cell. MakeRainFall
 * gathers the cells within the radius, and for global rains also the cells on level paths. It then
 * fires one bullet at once and leaves the rest to Update, which fires another each time the
 * inter-bullet timer has run out. Once the set count has been launched, Update raises RainHasEnded
 * and clears _launching, which is what lets a new rain start. The component also registers
 * globally and lends out pooled explosion-detection objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProjectilesRain : MonoBehaviour
{
    private PowerController _powerControl;
    [SerializeField]
    private SimpleFx _soundBurningGlobal;
    [SerializeField]
    private SimpleFx _soundIceGlobal;
    [SerializeField]
    private SimpleFx _soundPiercingGlobal;
    /// <summary>
    /// Defaults of 5 s and 20 bullets give 0.25 s between bullets until a rain supplies its own
    /// values.
    /// </summary>
    private float _durationRain = 5;
    private int _nbBulletRain = 20;
    private GridCell _centerCell;
    private int _nbActiveBullets = 0;
    private int _nbBulletsHaveBeenLaunch = 0;
    private bool _launching = false;

    public bool Launching
    {
        get { return _launching; }
    }

    [SerializeField]
    private Pool _explosionDetectionPool = new Pool();
    private float _radius = 10.0f;

    /// <summary>
    /// Invoked once per rain, with the type it ran with, on the first in-game update after the last
    /// bullet has been launched.
    /// </summary>
    public Action<PowerController.EPowerType> RainHasEnded;

    private PowerController.EPowerType _type = PowerController.EPowerType.E_GLOBAL;
    private List<GridCell> _workArea = new List<GridCell>();
    /// <summary>
    /// Set copy of _workArea, used for fast membership tests while filtering path cells.
    /// </summary>
    private HashSet<GridCell> _workAreaDict = new HashSet<GridCell>();
    /// <summary>
    /// A cell may appear more than once when paths share or repeat cells, which raises its weight
    /// in GetCellDependingOnPath.
    /// </summary>
    private List<GridCell> _cellsOnPath = new List<GridCell>();
    private List<GridCell> _cellsNotOnPath = new List<GridCell>();
    private GameplayTimer _timerBetweenBullet = new GameplayTimer();

    private void Awake()
    {
        CavemenSingleton.ProjectilesRainManager = this;
    }
    private void OnDestroy()
    {
        CavemenSingleton.ProjectilesRainManager = null;
    }
    private void InitExplosion(GameObject go)
    {
        // Used as the pool's init callback, so every explosion prefab must have a SphereCollider;
        // its radius is set to 1 and the object starts deactivated.
        go.GetComponent<SphereCollider>().radius = 1f;
        Pool.DeactivateBasicFunction(go);
    }
    private void Start ()
    {
        InitTimer();
        _timerBetweenBullet.Init();
        _explosionDetectionPool.Start(gameObject, InitExplosion, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
    }
    private void InitTimer()
    {
        // Spacing between bullets; e.g. a 5 s rain of 50 bullets fires one every 0.1 s.
        _timerBetweenBullet.TimerDuration = _durationRain / _nbBulletRain;
    }

    public GameObject GetExplosionInstance()
    {
        return _explosionDetectionPool.GetInstance();
    }

    public void DisposeExplosionInstance(GameObject sender)
    {
        _explosionDetectionPool.DisposeInstance(sender.gameObject);
    }
        
    /// <summary>
    /// Update the script
    /// 
    /// Launch the projectiles rain cut up on several periods depending on the nb of bullets waited.
    /// </summary>
    private void Update ()
    {
        // Outside gameplay nothing advances, including the timer, so a running rain pauses and
        // resumes where it stopped.
        if (!CavemenSingleton.InGameFlow.InGame)
        {
            return;
        }
        if (_launching)
        {
            //Side Tools
            _timerBetweenBullet.Update();

            //Launching control
            if (!_timerBetweenBullet.inTimer && CurrentlyRaining())
            {
                ShootOneBullet();
            }
            else if (!CurrentlyRaining())
            {
                if(RainHasEnded != null)
                    RainHasEnded.Invoke(_type);
                _launching = false;
            }
        }
    }
    private bool CurrentlyRaining()
    {
        return _nbBulletsHaveBeenLaunch < _nbBulletRain;
    }
    private GridCell GetCellRandomly()
    {
        // Uniform over the whole work area; an empty area makes the index throw.
        int indexCell = UnityEngine.Random.Range(0, _workArea.Count);
        return _workArea[indexCell];
    }
    private GridCell GetCellDependingOnPath()
    {
        // Range over ints excludes 100, so values 0 to 79 are 80 of 100 outcomes; the other branch
        // draws from the whole area, path cells included, and is always taken when no path cell
        // lies in the area.
        int RandomNb = UnityEngine.Random.Range(0, 100);

        if (RandomNb < 80 && _cellsOnPath.Count > 0) // 80%chance
        {
            return _cellsOnPath[UnityEngine.Random.Range(0, _cellsOnPath.Count)];
        }
        else //20%chance
        {
            return _workArea[UnityEngine.Random.Range(0, _workArea.Count)];
        }
    }
    private void GetGridCellsPath()
    {
        _cellsOnPath.Clear();
        GameObject levelPrefab = CavemenSingleton.LevelManager.GetLevelPrefab();
        // Path cells come from every HexagonalPath under the current level prefab, kept only when
        // they fall inside the work area.
        HexagonalPath[] pathList = levelPrefab.GetComponentsInChildren<HexagonalPath>();

        foreach (HexagonalPath i_path in pathList)
        {
            foreach (GridCell i_cell in i_path.oCellsPath)
            {
                if (_workAreaDict.Contains(i_cell))
                    _cellsOnPath.Add(i_cell);
            }
        }   
    }

    /// <summary>
    /// Always used to launch rain projectile, depending on type global or non-global
    /// </summary>
    public void MakeRainFall(PowerController powerControl, float radius, GridCell centerCell, float duration, int nbBullet, PowerController.EPowerType type)
    {
        // Requests made while a rain is running are ignored; type, duration and count are stored
        // before forwarding because the other overload reads _type, and InitTimer needs the new
        // duration and count.
        if (_launching)
            return;
        _type = type;
        _durationRain = duration;
        _nbBulletRain = nbBullet;
        InitTimer();
        MakeRainFall(powerControl, radius, centerCell);
    }
    public void MakeRainFall(PowerController powerControl, float radius, GridCell centerCell)
    {
        // Called directly, this overload reuses the type, duration and count left from the
        // previous rain.
        if (!_launching)
        {
            _powerControl = powerControl;
            _radius = radius;
            _centerCell = centerCell;
            _workArea = new List<GridCell>(CavemenSingleton.HexagonalGrid.GetCellsFromArea(_centerCell, _radius));
            _workAreaDict = new HashSet<GridCell>(_workArea);
            if (_type == PowerController.EPowerType.E_GLOBAL)
            {
                GetGridCellsPath();
            }

            _launching = true;
            _nbBulletsHaveBeenLaunch = 0;
            if (_type == PowerController.EPowerType.E_GLOBAL)
            {
                // Only global rains play the looping effect-type sound.
                PlayGlobalPowerSound();
            }

            // The first bullet fires immediately, so the timer gap applies from the second bullet
            // on.
            ShootOneBullet();
        }
    }
    /// <summary>
    /// Shoot (powerControl = launch) 1 projectile
    /// </summary>
    private void ShootOneBullet()
    {
        // The count is raised and the timer restarted before the cell is picked, so Update sees
        // the new state on its next pass.
        _nbBulletsHaveBeenLaunch += 1;
        _timerBetweenBullet.StartTimer();

        GridCell cell;
        if (_type == PowerController.EPowerType.E_GLOBAL)
        {
            cell = GetCellDependingOnPath();
        }
        else
        {
            cell = GetCellRandomly();
        }
        _powerControl.LaunchPowerEffectForRain(cell.transform.position, _type);
    }

    public void PlayGlobalPowerSound()
    {
        // Effect types other than FIRE, ICE and PIERCING, and unassigned sound fields, play
        // nothing.
        switch (_powerControl.EffectType)
        {
            case PowerCard.EEffectType.FIRE:
                if (_soundBurningGlobal != null)
                {
                    _soundBurningGlobal.StartFx();
                }
                break;
            case PowerCard.EEffectType.ICE:
                if (_soundIceGlobal != null)
                {
                    _soundIceGlobal.StartFx();
                }
                break;
            case PowerCard.EEffectType.PIERCING:
                if (_soundPiercingGlobal != null)
                {
                    _soundPiercingGlobal.StartFx();
                }
                break;
            default:
                break;
        }
    }
}
