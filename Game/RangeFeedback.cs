/*
 * Draws a dotted ring at a range's distance around the start point on the active terrain and
 * flashes it on request. Awake registers the instance, per range kind, with the in-game scene
 * through a static accessor, so GetInstance can find it. Start lays one dot prefab per arc step on
 * the terrain, tilted to the local slope, and gives every dot one shared material. BlinkFeedback
 * restarts a curve-driven blink that Update plays by lerping that material's tint.
 */
using UnityEngine;
using System.Collections.Generic;

public class RangeFeedback : MonoBehaviour
{

    [SerializeField]
    private float _dotSpacing = 10f;
    [SerializeField]
    private RangeData.ERange _eRange;
    [SerializeField]
    private GameObject _dotPrefab;
    [SerializeField]
    private AnimationCurve _blinkingCurve = new AnimationCurve();
    [SerializeField]
    private Color _unblinkingColor = new Color(1.0f, 1.0f, 1.0f, 0.23f);
    [SerializeField]
    private Color _maxblinkingColor = new Color(1.0f, 0.5f, 0.0f, 1.0f);

    /// <summary>
    /// Replaced in Start by half the x scale of the prefab's first child; it is the offset at which
    /// the terrain is sampled on each side of a dot.
    /// </summary>
    private float _dotOrientationSampleDistance = 1f;

    class RangeDot
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    private Material _sharedMaterial;

    private bool _blinking;
    private float _blinkingTime;
    private float _blinkingDuration;
    private float _blinkingInverseDuration;

    private GameObject _container;

    /// <summary>
    /// The setter changes the container only when the requested state differs, and does nothing
    /// while no container exists.
    /// </summary>
    public bool Activated
    {
        get
        {
            return _container.activeSelf;
        }
        set
        {
            if (_container != null && _container.activeSelf && !value)
            {
                _container.SetActive(false);
            }
            else if (_container != null && !_container.activeSelf && value)
            {
                _container.SetActive(true);

            }

        }
    }

    /// <summary>
    /// Shared by all instances: the first Awake obtains it, and any instance's OnDestroy dismisses
    /// and clears it.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;

    public static RangeFeedback GetInstance(RangeData.ERange eRange)
    {
        if (_accessor == null)
        {
            return null;
        }

        return _accessor.InGameSceneInstance.GetRange(eRange);
    }

    void OnDestroy()
    {
        if (_accessor != null)
        {
            _accessor.DismissAccessor();
        }

        _accessor = null;
    }

    void Awake()
    {
        if (_accessor == null)
        {
            _accessor = InGameScene.GetInGameSceneAccessor();
        }

        _accessor.InGameSceneInstance.RegisterRange(_eRange, this);
    }

    void Start()
    {
        if (Terrain.activeTerrain == null)
        {
            Debug.LogWarning("[Range] we abort here because there are no terrain");
            return;
        }

        // The blink lasts until the time of the curve's last key.
        _blinkingDuration       = _blinkingCurve[_blinkingCurve.length - 1].time;
        _blinkingInverseDuration = 1.0f/_blinkingDuration;

        // Indexed by the enum's value, so E_RANGE_LONG reads entry 1.
        float range = StaticGameData.ranges[(int)_eRange].RangeDistance;
        _container = new GameObject();
        _container.name = "RangeBorder" + _eRange;
        _container.transform.parent = this.transform.parent;     // container transform should be the same than Bunker parent transform.
        

        if ( _dotPrefab == null)
        {
            Debug.LogError("Range feedback has no prefab!!!");
            return;
        }

        _dotOrientationSampleDistance = _dotPrefab.transform.GetChild(0).transform.localScale.x * 0.5f;

        // The circumference divided by the spacing, rounded up; a range of 50 with spacing 10
        // gives 314.16 / 10 → 32 dots, 2π/32 ≈ 0.196 rad (11.25°) apart.
        int countDots = Mathf.CeilToInt(range * 2 * Mathf.PI / _dotSpacing);
        float angle = 2 * Mathf.PI / countDots;

        Vector3 position = Bunker.Instance.GetStartPoint();

        Vector3 upperLimit = Terrain.activeTerrain.transform.position + Terrain.activeTerrain.terrainData.size;
        Vector3 lowerLimit = Terrain.activeTerrain.transform.position;

        List<RangeDot> dots = new List<RangeDot>();
        for (int i = 0; i < countDots; ++i)
        {
            float currentAngle = i * angle;
            Vector3 pos = position + new Vector3(Mathf.Cos(currentAngle) * range, 0, Mathf.Sin(currentAngle) * range);

            // Only dots strictly inside the terrain's x/z bounds are kept, so the ring is cut at
            // the terrain edges.
            if (pos.x > lowerLimit.x && pos.z > lowerLimit.z && pos.x < upperLimit.x && pos.z < upperLimit.z)
            {
                Vector3 PosZero = pos;
                Vector3 PosPX = pos + Vector3.left * _dotOrientationSampleDistance;
                Vector3 PosNX = pos - Vector3.left * _dotOrientationSampleDistance;

                Vector3 PosPZ = pos + Vector3.forward * _dotOrientationSampleDistance;
                Vector3 PosNZ = pos - Vector3.forward * _dotOrientationSampleDistance;

                // SampleHeight is relative to the terrain, so the terrain's own y is added to get
                // world heights.
                PosZero.y   = Terrain.activeTerrain.SampleHeight(pos) + Terrain.activeTerrain.transform.position.y;
                PosPX.y     = Terrain.activeTerrain.SampleHeight(PosPX) + Terrain.activeTerrain.transform.position.y;
                PosNX.y     = Terrain.activeTerrain.SampleHeight(PosNX) + Terrain.activeTerrain.transform.position.y;
                PosPZ.y     = Terrain.activeTerrain.SampleHeight(PosPZ) + Terrain.activeTerrain.transform.position.y;
                PosNZ.y     = Terrain.activeTerrain.SampleHeight(PosNZ) + Terrain.activeTerrain.transform.position.y;

                float heightX = PosPX.y - PosNX.y;
                float heightZ = PosPZ.y - PosNZ.y;

                float averagePX = (PosNX.y + PosPX.y) * 0.5f;
                float averagePZ = (PosNZ.y + PosPZ.y) * 0.5f;

                RangeDot dot    = new RangeDot();
                dot.position    = PosZero;
                // The dot is lifted to the highest of its centre height and the two axis averages.
                dot.position.y  = Mathf.Max(averagePX, averagePZ, PosZero.y);
                dot.rotation = Quaternion.identity;

                // Tilts about forward by the slope along x and about left by the slope along z,
                // each as atan of the height difference over twice the sample distance (0.5 over 1
                // gives ≈26.6°), then turns about up so the dot follows the ring's tangent.
                dot.rotation *= Quaternion.AngleAxis(-Mathf.Atan2(heightX, _dotOrientationSampleDistance * 2) * Mathf.Rad2Deg, Vector3.forward);
                dot.rotation *= Quaternion.AngleAxis(Mathf.Atan2(heightZ, _dotOrientationSampleDistance * 2) * Mathf.Rad2Deg, Vector3.left);
                dot.rotation *= Quaternion.AngleAxis((-currentAngle + Mathf.PI * 0.5f) * Mathf.Rad2Deg, Vector3.up);

                dots.Add(dot);
            }
        }

        // A throwaway instance supplies the material that is copied into one shared material;
        // because every dot uses it, a single SetColor tints the whole ring.
        GameObject mat = (GameObject)Instantiate(_dotPrefab);
        _sharedMaterial = new Material(mat.GetComponentInChildren<Renderer>().material);
        Destroy(mat);

        foreach (RangeDot dot in dots)
        {
            GameObject go = (GameObject)Instantiate(_dotPrefab);
            go.transform.parent = _container.transform;
            go.transform.position = dot.position + Vector3.up * 0.3f;
            go.transform.rotation = dot.rotation;
            go.isStatic = true;

            go.GetComponentInChildren<Renderer>().material = _sharedMaterial;
        }

        // The ring starts at the unblinking colour.
        SetColor(0);
    }

    void Update()
    {
        // The curve is evaluated at elapsed seconds, not at a normalized time, and its value is
        // the lerp ratio; time is clamped at the end so the last key's value is applied once.
        if (_blinking && !InGameScene.Paused)
        {
            _blinkingTime += Time.deltaTime;

            if (_blinkingTime >= _blinkingDuration)
            {
                _blinkingTime = _blinkingDuration;
                _blinking = false;
            }

            float ratio = _blinkingCurve.Evaluate(_blinkingTime);

            SetColor(ratio);

        }
    }

    void SetColor(float ratio)
    {
        if (_sharedMaterial == null)
            return;
        // A ratio of 0 gives the unblinking colour and 1 the maximum blinking colour.
        _sharedMaterial.SetColor("_TintColor", Color.Lerp(_unblinkingColor, _maxblinkingColor, ratio));
    }

    /// <summary>
    /// Calling again during a blink restarts it from time zero.
    /// </summary>
    public void BlinkFeedback()
    {
        if (_dotPrefab == null)
        {
            Debug.LogError("No Dot, Unable to blink!");
            return;
        }

        _blinking       = true;
        _blinkingTime = 0;

    }

}
