/*
 * Turns each path object into a node of a directed graph of splines linked through m_NextPaths,
 * and answers routing questions about that graph. The first Start (or an accessibility query)
 * scans the scene, gives every path an id, fills a shared static weight matrix and an id-to-path
 * dictionary, then walks the links to record edges. The query methods treat Dijkstra.path as a
 * predecessor table, following it from a target id back toward this path's id. Destruction raises
 * three events in a fixed order. The editor gizmos draw the spline's width, its links and its
 * shoot zones.
 */
using UnityEngine;
using System.Collections.Generic;
using DijkstraAlg;

public class ValbezoPath : MonoBehaviour {

    /// <summary>
    /// Next id to hand out, and after a build also the size of each matrix dimension; it starts at
    /// 1, so the ids assigned here are never 0.
    /// </summary>
    static private int m_IdCounter = 1;
    /// <summary>
    /// Multiplier for edge keys: the edge from id 3 to id 7 is stored under 3 + 1000 * 7 = 7003.
    /// These keys stay apart from plain id keys only while ids remain below this value.
    /// </summary>
    static private readonly int MAXPOSSIBLENODE = 1000;

    private bool bDestroyed = false;
    [SerializeField]
    private bool _finishByALadder = false;
    public delegate void HasBeenDestroyedCallback(ValbezoPath destroyedNode);
    public event HasBeenDestroyedCallback EarlyThisPathHasBeenDestroyed;
    public event HasBeenDestroyedCallback ThisPathHasBeenDestroyed;
    public static event HasBeenDestroyedCallback APathHasBeenDestroyed;
    public bool Destroyed { get { return bDestroyed; } }
    /// <summary>
    /// The flag makes repeat calls no-ops, so listeners hear about a destruction once.
    /// </summary>
    public void DestroyThisPath()
    {
        if (!bDestroyed)
        {
            bDestroyed = true;
            UpdateDijstrakGraphForThisPath();
            FireDestroyEvent();
        }
    }
    /// <summary>
    /// Per-instance listeners run before the static one, and the "early" event runs before the
    /// normal one.
    /// </summary>
    void FireDestroyEvent()
    {
        if (EarlyThisPathHasBeenDestroyed != null)
        {
            EarlyThisPathHasBeenDestroyed(this);
        }

        if (ThisPathHasBeenDestroyed != null)
        {
            ThisPathHasBeenDestroyed(this);
        }
        if (APathHasBeenDestroyed != null)
        {
            APathHasBeenDestroyed(this);
        }
    }

    public bool FinishByALadder { get { return _finishByALadder; } }

    [SerializeField]
    ValbezoPath[] m_NextPaths;
    [SerializeField]
    DestinationZone[] m_ShootZones;
    [SerializeField]
    NoStopShootZone m_NoStopShootZones;
    [SerializeField]
    float m_SplineWidth = 1f;
    [SerializeField]
    float m_SplineGizmoDef = 60;
    [SerializeField]
    ValbezoPathType m_PathType = ValbezoPathType.E_StandardPath;
    [SerializeField]
    int m_DijsktraId = -1;

    BaseSpline.SplineIterator m_iter;
    UniSplineComponent m_splinecmp;
    public ValbezoPath[] NextPaths { get {return m_NextPaths; } set { m_NextPaths = value; } }
    public DestinationZone[] ShootZones { get { return m_ShootZones; } }
    public ValbezoPathType PathType { get { return m_PathType; } }

    /// <summary>
    /// Shared by all paths and indexed [fromId, toId]; an entry holds the length of the source
    /// spline, and pairs with no link keep the default 0.
    /// </summary>
    static float[,] m_aDijkstraGraph;
    bool m_bVisited = false;

    /// <summary>
    /// Holds both plain id keys (id to path) and edge keys (fromId + MAXPOSSIBLENODE * toId to the
    /// target path).
    /// </summary>
    static Dictionary<int, ValbezoPath> m_PathsByStartAndEndIndexes;

    #region path reset
    static public void ResetDijkstra()
    {
        m_IdCounter = 1;
        m_aDijkstraGraph = null;
        m_PathsByStartAndEndIndexes = null;
    }
    #endregion

    /// <summary>
    /// Looks up the component on every call and caches it in m_splinecmp; it returns null rather
    /// than adding a component when none is found.
    /// </summary>
    public UniSpline Spline {
        get {
            m_splinecmp = (UniSplineComponent) gameObject.GetComponent("UniSplineComponent");
            
            if(m_splinecmp != null) {
                return m_splinecmp.Spline;
            }
            else return null;
        }
    }

    public float SplineWidth { get { return m_SplineWidth; } }

    /// <summary>
    /// Runs only while the matrix is null. Existing ids are read first so that newly assigned ids
    /// cannot clash with serialized ones.
    /// </summary>
    static void BuildDijkstraGraph()
    {
        if (m_aDijkstraGraph == null)
        {
            Object[] allPaths = FindSceneObjectsOfType(typeof(ValbezoPath));
            foreach (ValbezoPath CurCmp in allPaths)
                if (CurCmp.m_DijsktraId >= m_IdCounter)
                    m_IdCounter = CurCmp.m_DijsktraId + 1;
            if (m_PathsByStartAndEndIndexes == null)
                m_PathsByStartAndEndIndexes = new Dictionary<int, ValbezoPath>();
            foreach (ValbezoPath CurCmp in allPaths)
            {
                if (CurCmp.m_DijsktraId < 0)
                    CurCmp.m_DijsktraId = m_IdCounter++;
                m_PathsByStartAndEndIndexes[CurCmp.m_DijsktraId] = CurCmp;
            }
            m_aDijkstraGraph = new float[m_IdCounter, m_IdCounter];
        }
        else
            return;

        // Every path is used as a root, so paths unreachable from the others still get their
        // outgoing edges recorded.
        Object[] sceneObject = FindSceneObjectsOfType(typeof(ValbezoPath));
        foreach (ValbezoPath CurCmp in sceneObject)
            CheckChildrenForDijkstra(CurCmp);
    }

    static void DestroyDijkstraGraph()
    {
        m_aDijkstraGraph = null;
    }

    /// <summary>
    /// Depth-first walk. m_bVisited stops cycles in the links from recursing forever, and null
    /// entries in m_NextPaths are skipped.
    /// </summary>
    static void CheckChildrenForDijkstra(ValbezoPath CurCmp)
    {
        CurCmp.m_bVisited = true;

        foreach (ValbezoPath pathCmp in CurCmp.m_NextPaths)
        {
            if (pathCmp != null)
            {
                m_aDijkstraGraph[CurCmp.m_DijsktraId, pathCmp.m_DijsktraId] = CurCmp.Spline.Length;
                m_PathsByStartAndEndIndexes[CurCmp.m_DijsktraId + MAXPOSSIBLENODE * pathCmp.m_DijsktraId] = pathCmp;
                if (!pathCmp.m_bVisited)
                {
                    CheckChildrenForDijkstra(pathCmp);
                }
            }
        }
    }

    private void UpdateDijstrakGraphForThisPath()
    {
    }

    void Awake()
    {
    }

    void Start()
    {
        BuildDijkstraGraph();
    }

    void OnDestroy()
    {
        // Destroying any single path clears the shared matrix; the next IsNodeAccessible or
        // GetPathAccessibility call rebuilds it from the objects still in the scene.
        DestroyDijkstraGraph();
    }

    void Init()
    {
        CheckIterSpline();
        if(m_PathsByStartAndEndIndexes == null)
        {
            m_PathsByStartAndEndIndexes = new Dictionary<int, ValbezoPath>();
        }
    }

    /// <summary>
    /// Creates the iterator once, adding a spline component if there is none. The wrap mode is
    /// forced to Once, which the contour sampling and end-point lookups here rely on.
    /// </summary>
    public void CheckIterSpline()
    {
        if (m_iter == null)
        {
            m_splinecmp = GetComponent<UniSplineComponent>();

            if (m_splinecmp == null)
            {
                m_splinecmp = gameObject.AddComponent<UniSplineComponent>();
            }

            m_iter = m_splinecmp.Spline.GetIterator();
            if (m_splinecmp.Spline.WrapMode != BaseSpline.SplineWrapMode.Once)
            {
                Debug.LogError(" Bade Wrap Mode Used ! " + m_splinecmp.Spline.WrapMode + " " + m_splinecmp.ToString());
                m_splinecmp.Spline.WrapMode = BaseSpline.SplineWrapMode.Once;
            }
        }
    }
   
    /// <summary>
    /// Draws the two edges of the path by sampling the spline every Length / m_SplineGizmoDef. With
    /// length 30 and 60 samples, the step is 0.5 and the points run from offset 0 up to 29.5.
    /// </summary>
    void DrawContour(Color col, bool bDrawChild)
    {
        // Points in the contour loop are in local space, hence the local-to-world matrix; the link
        // drawing further down switches back to identity and uses world positions.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = col;

        if (m_iter != null  && m_SplineWidth > 0)
        {
            Vector3 curpos = m_iter.GetPosition();
            Vector3 lp = curpos;
            Vector3 rp = curpos;

            for (int i = 0; (i) < m_SplineGizmoDef - 1; ++i)
            {

                // The first pass seeds the left and right points from the start of the spline,
                // using a tangent flattened to the XZ plane.
                if (i == 0)
                {
                    m_iter.SetOffset((i) * m_splinecmp.Spline.Length / m_SplineGizmoDef);
                    curpos = m_iter.GetPosition();

                    Vector3 tan = m_iter.GetTangent();
                    tan.y = 0;
                    // Turning the tangent 90 degrees around Y gives the sideways direction; half
                    // the width on each side gives the two edges.
                    Vector3 cr = (Quaternion.Euler(0, 90, 0) * tan.normalized).normalized;
                    cr.y = 0;
                    lp = curpos + cr * (m_SplineWidth / 2);
                    rp = curpos - cr * (m_SplineWidth / 2);
                }

                m_iter.SetOffset((i + 1) * m_splinecmp.Spline.Length / m_SplineGizmoDef);
                Vector3 pt = m_iter.GetPosition();

                Vector3 tan2 = m_iter.GetTangent();
                Vector3 cr2 = (Quaternion.Euler(0, 90, 0) * tan2.normalized).normalized;
                pt = pt + cr2 * (m_SplineWidth/2);

                Gizmos.DrawLine(lp, pt);

                lp = pt;

                // Steps from the left edge point across the full width to reach the right edge
                // point.
                pt = pt - cr2 * m_SplineWidth;
                Gizmos.DrawLine(rp, pt);
                rp = pt;
                curpos = pt;
            }
        }
        // Markers shrink for short splines: a length of 15 gives cubes of size 0.5, and lengths of
        // 30 or more give 1.
        float cubeSize = Mathf.Min(1, m_splinecmp.Spline.Length / 30);
        BaseSpline.SplineIterator it = m_splinecmp.Spline.GetIterator();
        it.Reset();
        Vector3 StartPos = it.GetPosition() + transform.position;
        
        // Resetting a reverse iterator yields the spline's last point, which is where links to the
        // next paths are drawn from.
        it = m_splinecmp.Spline.GetReverseIterator();
        it.Reset();
        Vector3 endPos = it.GetPosition() + transform.position;
        if(!bDrawChild)
            return ;


       if (m_NextPaths == null)
       {
           Debug.LogWarning("NextPath is undefined for " + name);
           return;
       }
       
        Gizmos.matrix = Matrix4x4.identity;
       Gizmos.color = Color.green;
       Gizmos.DrawCube(endPos, Vector3.one*cubeSize);
       for (int i = 0; i < m_NextPaths.Length; i++)
       {
           if (m_NextPaths[i] != null)
           {
               m_NextPaths[i].CheckIterSpline();
               BaseSpline.SplineIterator it2 = m_NextPaths[i].Spline.GetIterator();
               it2.Reset();
               // Blue lines join this path's end to the start of each next path, with a red cube
               // marking that start.
               Vector3 endPos2 = it2.GetPosition() + m_NextPaths[i].transform.position;
               Gizmos.color = Color.blue;
               Gizmos.DrawLine(endPos, endPos2);
               Gizmos.color = Color.red;
               Gizmos.DrawCube(endPos2, Vector3.one * cubeSize);
           }
       }

        for (int i = 0; i < m_ShootZones.Length; i++)
        {
            if(m_ShootZones[i] != null)
            {
                // Shoot zones are drawn at ground level (y = 0) and joined to the path's end by
                // red lines.
                Vector3 shootpos = new Vector3(m_ShootZones[i].transform.position.x, 0, m_ShootZones[i].transform.position.z);
                Gizmos.color = Color.red;
                Gizmos.DrawLine(endPos, shootpos);
                Gizmos.color = Color.red;
                Gizmos.DrawCube(shootpos, Vector3.one * cubeSize);
            }
        }
    }

    void OnDrawGizmos()
    {
	CheckIterSpline();
		// Only tunnel and teleport paths get icons, one at each end of the spline.
		if (PathType == ValbezoPathType.E_TunnelPath || PathType == ValbezoPathType.E_TeleportPath)
		{
			BaseSpline.SplineIterator it = m_splinecmp.Spline.GetIterator();
			it.Reset();
			Vector3 StartPos = it.GetPosition() + transform.position;

			it = m_splinecmp.Spline.GetReverseIterator();
			it.Reset();
			Vector3 endPos = it.GetPosition() + transform.position;

			if (PathType == ValbezoPathType.E_TunnelPath)
			{
				Gizmos.DrawIcon(StartPos, "TunnelIn.png", false);
				Gizmos.DrawIcon(endPos, "TunnelOut.png", false);
			}
			else
			{
				Gizmos.DrawIcon(StartPos, "teleport.png", false);
				Gizmos.DrawIcon(endPos, "teleport.png", false);
			}
		} 
    }

    void OnDrawGizmosSelected()
    {
        // Init makes sure m_splinecmp and the iterator exist before DrawContour uses them.
        Init();
		
		m_splinecmp.Spline.DrawingGizmo = true;
		DrawContour(Color.green, true);
		m_splinecmp.Spline.DrawingGizmo = false;
		
    }
       
    /// <summary>
    /// Walks the predecessor chain back from nDestId until it reaches the node whose predecessor is
    /// this path, which is the next step to take. With path[9]=5 and path[5]=2 on a path with id 2,
    /// the walk goes 9 then 5 and returns the path with id 5. Returns null when no path is
    /// registered under the id reached.
    /// </summary>
    public ValbezoPath ComputeNextDestination(int nDestId)
    {
        int nNextNodeId = nDestId;
        if (Dijkstra.path[nNextNodeId] == m_DijsktraId)
        {
            nNextNodeId = nDestId;
        }
        else
        {
            // The walk also stops on a non-positive id, which is the end of the chain.
            while (nNextNodeId > 0 && Dijkstra.path[nNextNodeId] != m_DijsktraId)
            {
                nNextNodeId = Dijkstra.path[nNextNodeId];
            }
        }
        ValbezoPath newDestCmp = null;
        bool bSuccessfullyParsed = m_PathsByStartAndEndIndexes.TryGetValue(nNextNodeId,out newDestCmp);

        if (bSuccessfullyParsed)
        {
            return newDestCmp;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns true when the chain from nNodeId reaches an entry whose predecessor is this path's
    /// id; returns false if it ends at a non-positive id first.
    /// </summary>
    public bool IsNodeAccessible(int nNodeId)
    {
        if (m_aDijkstraGraph == null)
        {
            BuildDijkstraGraph();
        }

        if (m_DijsktraId == nNodeId)
        {
            return true;
        }

        int nPathId = nNodeId;
        while (nPathId > 0 && Dijkstra.path[nPathId] != m_DijsktraId)
        {
            nPathId = Dijkstra.path[nPathId];
        }
        if (nPathId > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Builds the list [this, paths along the chain from the target back toward this path], using
    /// the edge keys. With this id 2, path[9]=5 and path[5]=2, the result is [this, path 9, path
    /// 5]. It returns [this] when the target is this path and an empty list when the target is
    /// unreachable.
    /// </summary>
    public List<ValbezoPath> GetPathAccessibility(int nNodeId)
    {
        if (m_aDijkstraGraph == null)
        {
            BuildDijkstraGraph();
        }

        ValbezoPath fromCmp;

        List<ValbezoPath> cmpList = new List<ValbezoPath>();
        cmpList.Add(this);

        if (m_DijsktraId == nNodeId)
        {
            return cmpList;
        }

        int nPathId = nNodeId;
        while (nPathId > 0 && Dijkstra.path[nPathId] != m_DijsktraId)
        {
            bool bSuccessfullyParsed = m_PathsByStartAndEndIndexes.TryGetValue(Dijkstra.path[nPathId] + MAXPOSSIBLENODE * nPathId, out fromCmp);
            if (bSuccessfullyParsed)
            {
                cmpList.Add(fromCmp);
        }
            nPathId = Dijkstra.path[nPathId];
        }
        if (nPathId > 0)
        {
            // Adds the edge that leaves this path; Contains guards against adding it twice.
            bool bSuccessfullyParsed = m_PathsByStartAndEndIndexes.TryGetValue(Dijkstra.path[nPathId] + MAXPOSSIBLENODE * nPathId, out fromCmp);
            if (bSuccessfullyParsed && !cmpList.Contains(fromCmp))
            {
                cmpList.Add(fromCmp);
            }
            return cmpList;
        }
        else
        {
            cmpList.Clear();
            return cmpList;
        }
    }

    /// <summary>
    /// Chooses which gizmo icons OnDrawGizmos draws; standard paths get none.
    /// </summary>
    public enum ValbezoPathType
    {
        E_StandardPath = 0,
        E_TunnelPath = 1,
        E_TeleportPath = 2
    }
}
