/*
 * Stores an ordered array of points and draws them in the Scene view as gizmos. Small cubes are
 * always drawn, while lines to an anchor, a polyline through the points and wire spheres are each
 * drawn either always or only while selected, per the EditorHelper flags. When
 * m_bGameObjectChildren is set, the points are in the object's local space and the gizmo matrix
 * maps them to world; otherwise they are world coordinates. Setting GameObjectChildren converts
 * the stored points so they keep their world positions. The component can be indexed and
 * enumerated over the points.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Script which allow to create a path visually and use it in code
/// </summary>

/* DestinationPathArray attach to your Game object
 * Then You have to fill points beginning by the start (the closest to your object)
 * The last point is your target.
 */

public class DestinationPathArray : MonoBehaviour, IEnumerable
{

    public EditorHelper editorHelper = new EditorHelper();


    /* ATTRIBUTES */

    //each point of the path
    public Vector3[] points = new Vector3[0];
    [SerializeField, HideInInspector]
    private bool m_bGameObjectChildren = true; // gathered points in the inspector are based on the GameObject, or absolute coordinates?

    void OnDrawGizmos()
    {
        if (points.Length <= 0) return;



        // Sets the anchor for the link-to-father lines: the object's origin, or the last cell of a
        // non-empty HexagonalPath on the same object, converted to local space when points are
        // local.
        Vector3 tempAPos = transform.position;

        if (m_bGameObjectChildren)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            tempAPos = Vector3.zero;
        }
        HexagonalPath hexPath = GetComponent<HexagonalPath>();
        if (hexPath != null && hexPath.oCellsPath.Count > 0)
        {
            tempAPos = hexPath.oCellsPath[hexPath.oCellsPath.Count - 1].transform.position;
            if (m_bGameObjectChildren) tempAPos = transform.worldToLocalMatrix.MultiplyPoint(tempAPos);
        }

            /* DISPLAY LINES */
        Gizmos.color = Color.red;
        // Cubes are drawn on every pass regardless of the helper flags.
        foreach (Vector3 point in points)
        {
            Gizmos.DrawCube(point, new Vector3(0.1f, 0.1f, 0.1f));
        }
        if (editorHelper.DisplayLinkToFather && !editorHelper.DisplayOnlyWhenSelectedLinkToFather)
        {
            Gizmos.color = editorHelper.LinkToFatherColor;
            foreach (Vector3 point in points)
            {
                Gizmos.DrawLine(point, tempAPos);
            }
        }
        // Joins consecutive points in array order, so it needs at least two.
        if (editorHelper.DisplayLinks && !editorHelper.DisplayOnlyWhenSelectedLinks && points.Length > 1)
        {
            Gizmos.color = editorHelper.LinkColor;
            Vector3 oldp = points[0];
            for (int i = 1; i < points.Length; i++)
            {
                Gizmos.DrawLine(oldp, points[i]);
                oldp = points[i];
            }
        }




        if (editorHelper.DisplayPointsAsSphere && !editorHelper.DisplayOnlyWhenSelectedPointsAsSphere)
        {
            Gizmos.color = editorHelper.SphereColor;
            foreach (Vector3 point in points)
            {
                Gizmos.DrawWireSphere(point, editorHelper.SphereSize);
            }
        }
    }

    /// <summary>
    /// Draws only the parts whose only-when-selected flag is set, complementing OnDrawGizmos; here
    /// the anchor is always the object's origin, with no HexagonalPath lookup.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (points.Length <= 0) return;


        Vector3 tempAPos = transform.position;

        if (m_bGameObjectChildren)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            tempAPos = Vector3.zero;
        }
        if (editorHelper.DisplayLinkToFather && editorHelper.DisplayOnlyWhenSelectedLinkToFather)
        {
            foreach (Vector3 point in points)
            {
                Gizmos.color = editorHelper.LinkToFatherColor;
                Gizmos.DrawLine(point, tempAPos);
            }
        }

        if (editorHelper.DisplayLinks && editorHelper.DisplayOnlyWhenSelectedLinks && points.Length > 1)
        {
            Gizmos.color = editorHelper.LinkColor;
            Vector3 oldp = points[0];
            for (int i = 1; i < points.Length; i++)
            {
                Gizmos.DrawLine(oldp, points[i]);
                oldp = points[i];
            }
        }
        if (editorHelper.DisplayPointsAsSphere && editorHelper.DisplayOnlyWhenSelectedPointsAsSphere)
        {
            Gizmos.color = editorHelper.SphereColor;
            foreach (Vector3 point in points)
            {
                Gizmos.DrawWireSphere(point, editorHelper.SphereSize);
            }
        }
    }

    [System.Serializable]
    public class EditorHelper
    {
        public bool DisplayLinks = false;
        public bool DisplayPointIndexes = false;
        public bool DisplayPointsAsSphere = false;

        public bool DisplayLinkToFather = true;
        public bool DisplayOnlyWhenSelectedLinkToFather = true;
        public Color LinkToFatherColor = new Color(0, 1, 0, 1f);

        public bool DisplayOnlyWhenSelectedLinks = true;
        public Color LinkColor = new Color(0, 0, 1f, 1f);

        public bool DisplayOnlyWhenSelectedPointIndexes = true;

        public bool DisplayOnlyWhenSelectedPointsAsSphere = true;

        public float SphereSize = 2f;
        public Color SphereColor = new Color(1f, 0, 0, 1f);

        public int selectedIndex = -1;
    }

    public int Count { get { return points.Length; } }
    /// <summary>
    /// Reading outside the array throws like any array access; writing outside it is silently
    /// ignored.
    /// </summary>
    public Vector3 this[int i]
    {
        get { return points[i]; }
        set
        {
            if (i >= 0 && i < points.Length)
            {
                points[i] = value;
            }
        }
    }

    /// <summary>
    /// Converts the points only when the value actually changes. Example: for an object at (10,0,0)
    /// with no rotation or scale, a local point (1,0,0) becomes (11,0,0) when switching to
    /// absolute.
    /// </summary>
    public bool GameObjectChildren
    {
        get { return m_bGameObjectChildren; }
        set
        {
            // we might be changing coordinate systems, so let's modify the points.

            if (m_bGameObjectChildren && !value)
            {
                TransformPointsToAbsoluteCoordinate();
            }

            if (!m_bGameObjectChildren && value)
            {
                TransformPointsToGameObjectCoordinate();
            }
            m_bGameObjectChildren = value;
        }
    }

    private void TransformPointsToGameObjectCoordinate()
    {
        Matrix4x4 m = transform.worldToLocalMatrix;
        for (int i = 0; i < points.Length; i++)
        {
            // MultiplyPoint3x4 suffices because transform matrices have no projective part.
            points[i] = m.MultiplyPoint3x4(points[i]);
        }
    }

    private void TransformPointsToAbsoluteCoordinate()
    {
        Matrix4x4 m = transform.localToWorldMatrix;
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = m.MultiplyPoint3x4(points[i]);
        }
    }

    /// <summary>
    /// Enumerates the points as boxed Vector3 values in array order.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        return points.GetEnumerator();
    }
}
