/*
 * Builds the arcs followed along a hexagonal path, in this object's local space. RebuildSpline
 * makes one three-point spline per consecutive pair of oCellsPath cells, running from one cell
 * centre through the midpoint raised by HeightFactor to the next. It then builds one such spline
 * from the last path cell to each point of the DestinationPathArray on the same object. Those
 * points are taken as local coordinates, and the grid cell under each is stored in oDestCellsPath,
 * or null where there is none.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexagonalPath : MonoBehaviour
{
    public List<GridCell> oCellsPath;

    public List<GridCell> oDestCellsPath;

    public List<UniSpline> oInterCellsSpline;
    public List<UniSpline> oDestinationCellsSpline;

    public float HeightFactor = 1;

    public void RebuildSpline()
    {
        oInterCellsSpline = new List<UniSpline>();
        GridCell lastCell = null;
		
        foreach (GridCell cell in oCellsPath)
        {
            if (lastCell != null)
            {
                UniSpline spline = new UniSpline();
                spline.AppendPoint(this.transform.worldToLocalMatrix.MultiplyPoint(lastCell.transform.position));
                spline.AppendPoint(this.transform.worldToLocalMatrix.MultiplyPoint(lastCell.transform.position) + (this.transform.worldToLocalMatrix.MultiplyPoint(cell.transform.position) - this.transform.worldToLocalMatrix.MultiplyPoint(lastCell.transform.position)) / 2 + new Vector3(0, HeightFactor, 0));
                spline.AppendPoint(this.transform.worldToLocalMatrix.MultiplyPoint(cell.transform.position));
                spline.Build();
                oInterCellsSpline.Add(spline);
            }
            lastCell = cell;
        }

        DestinationPathArray oPathArray = GetComponent<DestinationPathArray>();
        oDestCellsPath = new List<GridCell>();
        oDestinationCellsSpline = new List<UniSpline>();
        // oCellsPath must hold at least one cell, and a HexagonalGrid must exist in the scene.
        lastCell = oCellsPath[oCellsPath.Count - 1];
        HexagonalGrid grid = FindObjectOfType(typeof(HexagonalGrid)) as HexagonalGrid;
        foreach (Vector3 point in oPathArray.points)
        {
            UniSpline spline = new UniSpline();
            spline.AppendPoint(this.transform.worldToLocalMatrix.MultiplyPoint(lastCell.transform.position));
            spline.AppendPoint(this.transform.worldToLocalMatrix.MultiplyPoint(lastCell.transform.position) + (point - this.transform.worldToLocalMatrix.MultiplyPoint(lastCell.transform.position)) / 2 + new Vector3(0, HeightFactor, 0));
            spline.AppendPoint(point);
            spline.Build();
            oDestinationCellsSpline.Add(spline);
			
            Vector3 worldPointPosition = this.transform.localToWorldMatrix.MultiplyPoint(point);
            // GetCellAtCoordinates needs x and z relative to the grid's position, so the point is
            // moved to world space and the grid origin is subtracted.
            oDestCellsPath.Add(grid.GetCellAtCoordinates(worldPointPosition.x - grid.transform.position.x, worldPointPosition.z - grid.transform.position.z));
        }
    }

    void Start()
    {
    }

    void Update()
    {

    }
}
