/*
 * Builds, indexes and queries a grid of hexagonal GridCell children laid out in columns, with odd
 * columns raised by half a cell. CreateChilds replaces all children with cells placed wherever a
 * downward raycast hits a terrain-tagged collider, and stores them in a flat array at index x *
 * _NBRow + y. Awake rebuilds that array from existing children, registers the grid in
 * CavemenSingleton and fires OnGridCellListFilled. GetMyNeighbors reads the array, while point and
 * screen lookups go through hex arithmetic or a scan of children, and area queries flood-fill
 * through each cell's NeighbourCells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.CavemanWars.Scripts.TowerDefence.Player.Grid;
using UnityEngine;

public class HexagonalGrid : MonoBehaviour
{
    /// <summary>
    /// Column and row counts. Cell (x, y) lives at oLocalGridCellList[x * _NBRow + y], so both
    /// counts must match the ones the cells were created with.
    /// </summary>
    public int _NBColumn;
    public int _NBRow;
    public float _CellHeight;
    /// <summary>
    /// _CellWidth is a hexagon's full width, _InnerRectWidth the width of its flat top and bottom
    /// edges, and _CellHeight its full height; columns are (_CellWidth + _InnerRectWidth) / 2
    /// apart.
    /// </summary>
    public float _CellWidth;
    public float _InnerRectWidth;

    public float _AnchorPointX;
    public float _AnchorPointY;

    public float _AnchorCellX;
    public float _AnchorCellY;

    [SerializeField]
    private GridCell _Cell;

    [SerializeField]
    private GridCell[] oLocalGridCellList;

    private int _OldNBRow;
    private int _OldNBColumn;

    private static Vector3 oBufferedPos;

    public bool DisplayGridGizmo = false;

    /// <summary>
    /// Raised once, from Awake; code that subscribes later should check CellListAlreadyFilled
    /// instead.
    /// </summary>
    public System.Action OnGridCellListFilled;
    public bool CellListAlreadyFilled = false;

    public MeshFilter CalibrationMesh { get; set; }

    public List<Vector3> CalibrationPoints { get; set; }

    private void OnDestroy()
    {
        CavemenSingleton.HexagonalGrid = null;
    }

    void Start()
    {
    }

    void Update()
    {

    }

    void Awake()
    {
        CavemenSingleton.HexagonalGrid = this;
        _OldNBRow = _NBRow;
        _OldNBColumn = _NBColumn;
        // Every child cell's _XPos * _NBRow + _YPos must fall inside this array; slots without a
        // child stay null, as CreateChilds leaves them.
        oLocalGridCellList = new GridCell[_NBRow*_NBColumn];
        foreach (var cell in GetComponentsInChildren<GridCell>())
        {
            oLocalGridCellList[cell._XPos*_NBRow + cell._YPos] = cell;
        }
        if (OnGridCellListFilled != null)
            OnGridCellListFilled();
        CellListAlreadyFilled = true;
    }

    // position is given as a point in the plane of the anchor cell
    public void LocalToHexgridCoordinate(float x, float y, out int row, out int column)
    {
        // The plane is first cut into boxes half a cell high and one column spacing wide; each box
        // holds a slanted hexagon edge that separates two cells.
        row = (int)(y / (_CellHeight / 2));
        column = (int)(x / (_CellWidth / 2 + _InnerRectWidth / 2));
			
        float localY = y - row * _CellHeight/2;
        float localX = x - column * (_CellWidth/2 + _InnerRectWidth/2);

        // When row and column have the same parity the edge slopes the other way, so localY is
        // mirrored and one test handles both cases.
        if (((row & 0x1) ^ (column & 0x1)) == 0)
        {
            localY = _CellHeight/2 - localY;
        }

        // 1 when the point lies past the slanted edge, which moves it into the next column. With
        // height 2, width 2 and inner width 1, the point (1.4, 0.5) starts in box row 0, column 0;
        // the test gives 0.25 < 0.9, so 1, and the result is row 0, column 1.
        int isAfterFirstBissect = localY * (_CellWidth/2 - _InnerRectWidth/2) < _CellHeight / 2 * (localX - _InnerRectWidth / 2) ? 1 : 0;

        // Adds one half-height band when the parities call for it; halving then turns bands into
        // whole cell rows, which are offset by half a cell in odd columns.
        row = row + ((column ^ row ^ isAfterFirstBissect) & 0x1);
        row = row / 2;
        column = column + isAfterFirstBissect;
    }

    /// <summary>
    /// Scans every child for a matching _XPos and _YPos, and returns null when none matches, such
    /// as off the grid or where CreateChilds made no cell.
    /// </summary>
    public GridCell GetCellAtCoordinates(float x, float y)
    {
        int row = 0, column = 0;
        LocalToHexgridCoordinate(x,y, out row, out column);
        foreach (Transform child in transform)
        {
            GridCell childCell = child.gameObject.GetComponent<GridCell>();
            if (childCell != null && childCell._XPos == column && childCell._YPos == row)
            {
                return childCell;
            }
        }
        return null;
    }

    private void GetCellsFromArea(Vector3 centerPosition, GridCell currentCell, float radius, ref HashSet<GridCell> cells)
    {
        // Flood fill: a neighbour is added and explored only if its centre is within radius of
        // centerPosition, so the result is the connected region of in-range cells around the
        // start. The set also stops cells from being revisited.
        foreach (GridCell cell in currentCell.NeighbourCells)
        {
            if (cell == null || cells.Contains(cell))
                continue;

            float distance = (centerPosition - cell.transform.position).magnitude;
            
            if (distance > radius)
                continue;

            cells.Add(cell);
            GetCellsFromArea(centerPosition, cell, radius, ref cells);
        }
    }

    public ICollection<GridCell> GetCellsFromArea(GridCell mainCell, float areaRadius)
    {
        HashSet<GridCell> cells = new HashSet<GridCell>();
        // The main cell is included whatever the radius.
        cells.Add(mainCell);
        GetCellsFromArea(mainCell.transform.position, mainCell, areaRadius, ref cells);
        return cells;
    }

    [Obsolete("Not optimized : use GetCellsFromArea(GridCell, float) instead")]
    public IList<GridCell> GetCellsFromArea(Vector3 position, float areaRadius)
    {
        IList<GridCell> cells = new List<GridCell>();
        foreach (GridCell cell in GridCells())
        {
            // Checks every child with a strict distance test, unlike the inclusive test of the
            // flood fill.
            if ((position - cell.transform.position).magnitude < areaRadius)
            {
                cells.Add(cell);
            }
        }
        return cells;
    }

    /// <summary>
    /// Lazily yields the direct children that carry a GridCell, in hierarchy order.
    /// </summary>
    public IEnumerable<GridCell> GridCells()
    {
        foreach (Transform child in transform)
        {
            GridCell childCell = child.gameObject.GetComponent<GridCell>();
            if (childCell != null)
            {
                yield return childCell;
            }
        }
    }

    /// <summary>
    /// Collects neighbours up to deep rings out through NeighbourCells; deep of 1 or less gives
    /// only the immediate ring. For deep 2 or more the start cell is included too, as its
    /// neighbours' neighbour, and the number of calls grows up to sixfold per level.
    /// </summary>
    public List<GridCell> GetNeighborCells(GridCell cell, int deep)
    {
        HashSet<GridCell> neighbors = new HashSet<GridCell>();
        for(int i = 0; i < 6; ++i)
        {
            if(cell.NeighbourCells[i] != null)
            {
                neighbors.Add(cell.NeighbourCells[i]);
                if (deep > 1)
                {
                    neighbors.UnionWith(GetNeighborCells(cell.NeighbourCells[i], deep - 1));
                }
            }
        }
        return new List<GridCell>(neighbors);
    }

    private Vector3? FromScreenToLocalGround(Vector2 position2d)
    {
        // compute current position in XY plane
        Camera cam = CavemenSingleton.CameraControllerInstance.gameObject.camera;
        if (cam == null)
            return null;

        Ray ray = cam.ScreenPointToRay(position2d);
        Vector3 rayOrigin = ray.origin;
        // Intersects the camera ray with the world plane y = 0. The dot with up is the ray
        // direction's vertical part, so t = -origin.y / dir.y; for example, origin height 10 and
        // dir.y -0.5 give t 20. A missing camera or a ray parallel to the ground yields null.
        float angleRayGround = Vector3.Dot(new Vector3(0, 1, 0), ray.direction);
        if (angleRayGround == 0)
            return null;

        Vector3 convertedPosition = ray.GetPoint(-rayOrigin.y / angleRayGround);
        // The result is relative to the grid's position, as GetCellAtCoordinates expects.
        convertedPosition -= transform.position;
        return convertedPosition;
    }

    public GridCell GetCellFromScreenCoordinates(Vector2 position2d)
    {
        Vector3? position = FromScreenToLocalGround(position2d);

        if (position == null)
            return null;

        Vector3 position3d = position.GetValueOrDefault();
        // The ground plane's z is passed as the grid's second coordinate.
        GridCell gridCell = GetCellAtCoordinates(position3d.x, position3d.z);

        return gridCell;
    }

    /// <summary>
    /// Brute-force search over all children by squared distance in world space. It returns null if
    /// there are no cells, and the first of equally close cells wins.
    /// </summary>
    public GridCell GetClosestCellToPoint(Vector3 position)
    {
        IEnumerable<GridCell> Cells = GridCells();
        GridCell closestCell = null;
        float minDistanceSqr = Mathf.Infinity;
        foreach (GridCell cell in Cells)
        {
            Vector3 diff = position - cell.transform.position;
            float distanceSqr = diff.sqrMagnitude;
            if (distanceSqr < minDistanceSqr)
            {
                closestCell = cell;
                minDistanceSqr = distanceSqr;
            }
        }
        return closestCell;
    }

    public GridCell GetClosestCellToCenterScreen(Vector2 position2d)
    {
        Camera cameraInstance = CavemenSingleton.CameraControllerInstance.gameObject.camera;
        if (cameraInstance == null)
            return null;

        // The ray always goes through the viewport centre. The hit point stays in world space
        // because GetClosestCellToPoint compares world positions.
        Ray ray = cameraInstance.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.0f));
        Vector3 rayOrigin = ray.origin;
        float angleRayGround = Vector3.Dot(new Vector3(0, 1, 0), ray.direction);
        if (angleRayGround == 0)
            return null;

        Vector3 position = ray.GetPoint(-rayOrigin.y/angleRayGround);
        GridCell gridCell = GetClosestCellToPoint(position);

        return gridCell;
    }

    /// <summary>
    /// Re-reads each child's terrain from the tag of the collider below it; other tags or a miss
    /// leave the type as it was.
    /// </summary>
    public void RecomputeTerrainType()
    {
        foreach (Transform child in transform)
        {
            GridCell childCell = child.gameObject.GetComponent<GridCell>();
            RaycastHit aHitInfo;
            if (Physics.Raycast(child.position + new Vector3(0, .5f, 0), -Vector3.up, out aHitInfo))
            {
                if (aHitInfo.collider.tag == "Forest")
                {
                    childCell.CellTerrainType = TerrainType.eForest;
                }
                else if (aHitInfo.collider.tag == "Plain")
                {
                    childCell.CellTerrainType = TerrainType.ePlain;
                }
                else if (aHitInfo.collider.tag == "Desert")
                {
                    childCell.CellTerrainType = TerrainType.eDesert;
                }
            }
        }
    }


    public void CreateChilds()
    {
        List<GameObject> aToBeErased = new List<GameObject>();
        foreach (Transform child in transform)
        {
            aToBeErased.Add(child.gameObject);
        }
        // Children are gathered first because destroying them while enumerating the transform
        // would change the collection being iterated.
        aToBeErased.ForEach(child => DestroyImmediate(child));

        oLocalGridCellList = new GridCell[_NBColumn * _NBRow];

        for (int y = 0; y < _NBRow; ++y)
        {
            for (int x = 0; x < _NBColumn; ++x)
            {
                // Odd columns are raised half a cell; with width 2, inner width 1 and height 2,
                // cell (3, 1) lands at x 4.5, z 3 from the grid origin, at world height 0.
                Vector3 localCellPosition = new Vector3(transform.position.x + x * ((_CellWidth - _InnerRectWidth) / 2 + _InnerRectWidth), 0, transform.position.z + y * _CellHeight + (x % 2) * _CellHeight / 2);

                RaycastHit aHitInfo;
                if (Physics.Raycast(localCellPosition + new Vector3(0, .5f, 0), -Vector3.up, out aHitInfo))
                {
                    // Only Mountain, Forest, Plain and Desert colliders get a cell; any other hit,
                    // or no hit at all, leaves the slot null.
                    if (aHitInfo.collider.tag != "Mountain" && aHitInfo.collider.tag != "Forest" && aHitInfo.collider.tag != "Plain" && aHitInfo.collider.tag != "Desert")
                    {
                        oLocalGridCellList[x * _NBRow + y] = null;
                        continue;
                    }

                    // The cell is placed 0.05 above height 0 and that spot is kept in
                    // _FreezePosition; a Mountain hit keeps the ePlain default.
                    GridCell cellGameObject = Instantiate(_Cell, localCellPosition + new Vector3(0, 0.05f, 0), Quaternion.identity) as GridCell;
                    cellGameObject._XPos = x;
                    cellGameObject._YPos = y;
                    cellGameObject.HexGrid = this;
                    cellGameObject.transform.parent = transform;
                    cellGameObject.CellTerrainType = TerrainType.ePlain;
                    cellGameObject._FreezePosition = localCellPosition + new Vector3(0, 0.05f, 0);

                    if (aHitInfo.collider.tag == "Forest")
                    {
                        cellGameObject.CellTerrainType = TerrainType.eForest;
                    }
                    else if (aHitInfo.collider.tag == "Plain")
                    {
                        cellGameObject.CellTerrainType = TerrainType.ePlain;
                    }
                    else if (aHitInfo.collider.tag == "Desert")
                    {
                        cellGameObject.CellTerrainType = TerrainType.eDesert;
                    }

                    oLocalGridCellList[x * _NBRow + y] = cellGameObject;
                }
            }
        }
    }

    /// <summary>
    /// Slots run 0 upper-left, 1 up (+y), 2 upper-right, 3 lower-right, 4 down and 5 lower-left.
    /// Odd columns are raised half a cell, so their side neighbours are at rows y + 1 and y, while
    /// even columns' side neighbours are at y and y - 1. Neighbours off the grid or never created
    /// stay null, and oLocalGridCellList must already be filled by Awake or CreateChilds.
    /// </summary>
    public GridCell[] GetMyNeighbors(GridCell cell)
    {
        GridCell[] neighbors = new GridCell[6];
        int x = cell._XPos;
        int y = cell._YPos;
        if (x % 2 == 1)
        {
            if (y + 1 < _NBRow && x - 1 >= 0)
                neighbors[0] = oLocalGridCellList[(x - 1)*_NBRow + (y + 1)];
            if (y + 1 < _NBRow)
                neighbors[1] = oLocalGridCellList[(x)*_NBRow + y + 1];
            if (y + 1 < _NBRow && x + 1 < _NBColumn)
                neighbors[2] = oLocalGridCellList[(x + 1) * _NBRow + y + 1];
            if (x + 1 < _NBColumn)
                neighbors[3] = oLocalGridCellList[(x + 1)*_NBRow + y];
            if (y - 1 >= 0)
                neighbors[4] = oLocalGridCellList[(x)*_NBRow + y - 1];
            if (x - 1 >= 0)
                neighbors[5] = oLocalGridCellList[(x - 1)*_NBRow + y];
        }
        else
        {
            if (x - 1 >= 0)
                neighbors[0] = oLocalGridCellList[(x - 1)*_NBRow + (y)];
            if (y + 1 < _NBRow)
                neighbors[1] = oLocalGridCellList[(x)*_NBRow + y + 1];
            if (x + 1 < _NBColumn)
                neighbors[2] = oLocalGridCellList[(x + 1)*_NBRow + y];
            if (x + 1 < _NBColumn && y - 1 >= 0)
                neighbors[3] = oLocalGridCellList[(x + 1)*_NBRow + y - 1];
            if (y - 1 >= 0)
                neighbors[4] = oLocalGridCellList[(x)*_NBRow + y - 1];
            if (x - 1 >= 0 && y - 1 >= 0)
                neighbors[5] = oLocalGridCellList[(x - 1)*_NBRow +  y - 1];
        }
        return neighbors;
    }
}
