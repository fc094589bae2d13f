/*
 * Holds one hexagonal grid cell's coordinates, terrain, occupants and neighbour list. Awake takes
 * the neighbours from HexGrid at once if its cell list is already filled. Otherwise it waits for
 * the OnGridCellListFilled event and unsubscribes after that one fill, so HexGrid must be assigned
 * before Awake. Also runs in edit mode.
 */
using UnityEngine;
using Assets.CavemanWars.Scripts.TowerDefence.Player.Grid;

/// <summary>
/// Objet qui gère les infos d'une cellule.
/// </summary>
[ExecuteInEditMode]
public class GridCell : MonoBehaviour
{
    [HideInInspector]
    public int _XPos;
    [HideInInspector]
    public int _YPos;
    
    [SerializeField]
    private TerrainType _CellTerrainType;
    [HideInInspector] 
    public HexagonalGrid HexGrid;

    private GridCell[] _NeighbourCells;  //A l'initiatialisation.
    public GridCell[] NeighbourCells
    {
        get { return this._NeighbourCells; }
    }

    [HideInInspector]
    public Vector3 _FreezePosition;

    public InGameTotem CurrentTotem { get; set; }

    internal TerrainType CellTerrainType
    {
        get { return _CellTerrainType; }
        set { _CellTerrainType = value; }
    }

    /// <summary>
    /// Extra move cost of the terrain: 1 for desert, 0 for every other type.
    /// </summary>
    public int TerranMoveMalus 
    {
        get 
        {
            switch (_CellTerrainType)
            {
                case TerrainType.eDesert:
                    return 1;

                case TerrainType.eForest:
                    return 0;

                case TerrainType.ePlain:
                    return 0;

                default:
                    return 0;
            }   
        }
    }

    public bool CanContainsTower;

    void Awake()
    {
        if (HexGrid.CellListAlreadyFilled)
        {
            this._NeighbourCells = HexGrid.GetMyNeighbors(this.GetComponent<GridCell>());
        }
        else
        {
            HexGrid.OnGridCellListFilled += FillMyself;
        }
    }

    void FillMyself()
    {
        HexGrid.OnGridCellListFilled -= FillMyself;
        this._NeighbourCells = HexGrid.GetMyNeighbors(this.GetComponent<GridCell>());
    }

    void Update()
    {
        // Application.isEditor is also true in play mode inside the editor, so there the cell is
        // pinned to _FreezePosition every frame.
        if (Application.isEditor)
        {
            this.transform.position = this._FreezePosition;
            return;
        }      
    }

    public Character CurrentCharacter { get; set; }
}
