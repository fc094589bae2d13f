/*
 * Darkens the whole rendered frame, then redraws chosen objects and soft round discs (Pastille) so
 * they stand out at normal brightness. After the camera renders, OnPostRender draws a full-screen
 * quad whose blend multiplies every pixel by _ratio. It then redraws the highlighted meshes with a
 * blend that divides by _ratio, cancelling the darkening on those pixels. Enable starts a fade of
 * _ratio from 1 down to 0.5, and disabling fades it back to 1 before the effect switches off.
 * Pastilles are textured quads whose alpha falloff limits the brightening to a disc;
 * RemovePastilleWithFade hands one to a fade that Update advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneDownlight : MonoBehaviour
{
    /// <summary>
    /// Holds only a world matrix for the disc quad. It starts as an all-zero matrix, so the caller
    /// sets transform to place and size it.
    /// </summary>
    public class Pastille
    {
        public Matrix4x4 transform = new Matrix4x4();
    }

    /// <summary>
    /// Fade state of one pastille; ratio scales its highlight alpha while the fade runs.
    /// </summary>
    private class HighlightedUpdateInfo
    {
        public bool fadingIn;
        public float speed = 1.5f;
        public float ratio = 1f;

        /// <summary>
        /// Moves ratio by dt*speed and returns true once ratio reaches 0 or 1. Example: fading out
        /// at speed 1.5 from 1, a 0.5 s step gives 0.25, and a further 0.2 s step gives -0.05,
        /// which returns true.
        /// </summary>
        public bool Update(float dt)
        {
            if (fadingIn)
                ratio += dt * speed;
            else
                ratio -= dt * speed;

            if (ratio >= 1f || ratio <= 0f)
                return true;

            return false;
        }
    }

    public bool Enable
    {
        get { return _enable; }
        // Setting true turns the effect on and fades down. Setting false leaves _enable as it is
        // and only reverses the fade, so Update raises _ratio to 1 and then switches the effect
        // off.
        set { _enable = value ? true : _enable; _ratioDown = value; }
    }

    /// <summary>
    /// With the downlight blend (Zero, SrcAlpha) each pixel becomes dst * _ratio, so a _ratio of
    /// 0.5 halves every pixel.
    /// </summary>
    private Color ColorDownLight { get { return new Color(0f, 0f, 0f, _ratio); } }
    /// <summary>
    /// Alpha 1/_ratio - 1 on white, with blend (DstColor, SrcAlpha), gives dst * (1 + 1/_ratio - 1)
    /// = dst / _ratio. At _ratio 0.5 the alpha is 1, and the factor of 2 restores pixels the
    /// downlight halved; at _ratio 1 the alpha is 0 and nothing changes.
    /// </summary>
    private Color ColorHighLight { get { return new Color(1f, 1f, 1f, 1 / _ratio - 1); } }

    private Material _materialDownLight;
    private Material _materialHighLight;
    private Material _materialHighLightWithTexture;

    private bool _enable = false;

    private bool _ratioDown = true;
    /// <summary>
    /// Darkening factor: 1 leaves the frame unchanged, and the fade down stops at 0.5.
    /// </summary>
    private float _ratio = 1f;
    /// <summary>
    /// Units per second, so a full fade between 1 and 0.5 takes one second.
    /// </summary>
    private float _ratioSpeed = 0.5f;

    private HashSet<GameObject> _highlightedObjects = new HashSet<GameObject>();
    /// <summary>
    /// Objects in this set are skipped even when they sit under a highlighted object.
    /// </summary>
    private HashSet<GameObject> _ignoredObjects = new HashSet<GameObject>();

    /// <summary>
    /// Reused target for BakeMesh, so each skinned mesh is captured into the same Mesh at every
    /// draw.
    /// </summary>
    private Mesh _meshForSkinnedMesh;

    private HashSet<Pastille> _highlightedPastilles = new HashSet<Pastille>();
    private Mesh _meshForLitPastille;

    private Texture2D _textureForPastille;
    /// <summary>
    /// Pastilles that are mid-fade. They are drawn from this dictionary, not from
    /// _highlightedPastilles, until the fade ends.
    /// </summary>
    private Dictionary<Pastille, HighlightedUpdateInfo> _updatingHighlightedPastilles =
        new Dictionary<Pastille, HighlightedUpdateInfo>();

    void Awake()
    {
        _meshForSkinnedMesh = new Mesh();

        _meshForLitPastille = new Mesh();
        // Unit quad in the XZ plane, centred on the origin and facing +Y, with UVs spanning the
        // whole texture; a pastille's matrix scales and places it.
        _meshForLitPastille.vertices = new Vector3[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f) };
        _meshForLitPastille.normals = new Vector3[] { new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 1, 0) };
        _meshForLitPastille.uv = new Vector2[] { new Vector3(0, 0), new Vector3(1, 0), new Vector3(1, 1), new Vector3(0, 1) };
        _meshForLitPastille.triangles = new int[] { 3, 1, 0, 2, 1, 3 };

        // Builds a 32x32 white texture whose alpha falls from 1 at the centre to 0 at radius R =
        // 32 * 0.5 * 0.95 = 15.2 pixels, following a = 1 - (d²/R²)². Example: at d = R/√2, d²/R² =
        // 0.5, which squared is 0.25, so a = 0.75.
        int textureSize = 32;
        float textureAlphaFallOffExponent = 2;

        _textureForPastille = new Texture2D(textureSize, textureSize, TextureFormat.ARGB32, true);

        Vector2 textureCenter = new Vector2(textureSize * 0.5f, textureSize * 0.5f);
        float textureAlphaFallOffRadius = textureSize * 0.5f * 0.95f;
        float coefDist = 1 / (textureAlphaFallOffRadius * textureAlphaFallOffRadius);
        Vector2 pos = new Vector2();
        for (int x = 0; x < textureSize; x++)
        {
            for (int y = 0; y < textureSize; y++)
            {
                // Samples at pixel centres so the disc is symmetric about the texture centre (16,
                // 16).
                pos.x = x + 0.5f;
                pos.y = y + 0.5f;

                float sqrDist = (textureCenter - pos).sqrMagnitude;
                float a = Mathf.Clamp01(1 - Mathf.Pow(sqrDist * coefDist, textureAlphaFallOffExponent));

                _textureForPastille.SetPixel(x, y, new Color(1, 1, 1, a));
            }
        }

        // Uploads with mipmaps and drops the CPU copy, so the pixels cannot be read or set
        // afterwards.
        _textureForPastille.Apply(true, true);

        // Full-screen darkening pass. It ignores depth and culling and writes no depth; Blend Zero
        // SrcAlpha multiplies the existing colour by the colour's alpha, and ColorMask RGB leaves
        // destination alpha untouched.
        _materialDownLight = new Material("Shader \"Hidden/SetAlpha1\"" +
                                          "{" +
                                          "\tProperties" +
                                          "\t{" +
                                          "\t\t_Color (\"Main Color\", Color) = (0,0,0,0.5)" +
                                          "\t}" +
                                          "\tSubShader" +
                                          "\t{" +
                                          "\t\tPass" +
                                          "\t\t{" +
                                          "\t\t\tZTest Always" +
                                          "\t\t\tCull Off" +
                                          "\t\t\tZWrite Off" +
                                          "\t\t\tBlend Zero SrcAlpha" +
                                          "\t\t\tColor [_Color]" +
                                          "\t\t\tColorMask RGB" +
                                          "\t\t\tAlphaTest Off" +
                                          "\t\t\tLighting Off" +
                                          "\t\t\tFog { Mode Off }" +
                                          "\t\t}" +
                                          "\t}" +
                                          "}");

        // Highlight pass. LEqual depth testing with Offset 0,-1 lets the redrawn geometry pass
        // against its own already-rendered depth, and the DstColor/SrcAlpha blend brightens the
        // pixels beneath it.
        _materialHighLight = new Material("Shader \"Hidden/SetAlpha2\"" +
                                          "{" +
                                          "\tProperties" +
                                          "\t{" +
                                          "\t\t_Color (\"Main Color\", Color) = (1,1,1,1)" +
                                          "\t}" +
                                          "\tSubShader" +
                                          "\t{" +
                                          "\t\tPass" +
                                          "\t\t{" +
                                          "\t\t\tZTest LEqual" +
                                          "\t\t\tOffset 0,-1" +
                                          "\t\t\tCull Back" +
                                          "\t\t\tZWrite On" +
                                          "\t\t\tColor [_Color]" +
                                          "\t\t\tBlend DstColor SrcAlpha" +
                                          "\t\t\tColorMask RGB" +
                                          "\t\t\tAlphaTest Off" +
                                          "\t\t\tLighting Off" +
                                          "\t\t\tFog { Mode Off }    \t}" +
                                          "\t}" +
                                          "}");

        // Same highlight pass, with the colour combined with a texture.
        _materialHighLightWithTexture = new Material("Shader \"Hidden/SetAlpha3\"" +
                                          "{" +
                                          "\tProperties" +
                                          "\t{" +
                                          "\t\t_Color (\"Main Color\", Color) = (1,1,1,1)" +
                                          "\t\t_MainTex (\"Base (RGB)\", 2D) = \"white\" {}" +
                                          "\t}" +
                                          "\tSubShader" +
                                          "\t{" +
                                          "\t\tPass" +
                                          "\t\t{" +
                                          "\t\t\tZTest LEqual" +
                                          "\t\t\tOffset 0,-1" +
                                          "\t\t\tCull Back" +
                                          "\t\t\tZWrite On" +
                                          "\t\t\tColor [_Color]" +
                                          "\t\t\tBlend DstColor SrcAlpha" +
                                          "\t\t\tColorMask RGB" +
                                          "\t\t\tAlphaTest Off" +
                                          "\t\t\tLighting Off" +
                                          "\t\t\tFog { Mode Off }" +
                                          "\t\t\tSetTexture [_MainTex]" +
                                          "\t\t\t{" +
                                          "\t\t\t\tcombine primary * texture" +
                                          "\t\t\t}    \t}" +
                                          "\t}" +
                                          "}");

        // The textured material is rebuilt with a combiner that keeps the primary colour as RGB
        // and uses primary alpha times texture alpha as alpha, so the texture's alpha sets how
        // much each pixel is brightened. For a pastille the factor is 1 + (1/_ratio - 1) * texture
        // alpha: full restore at the disc centre, none at its edge.
        Destroy(_materialHighLightWithTexture.shader);
        Destroy(_materialHighLightWithTexture);
        _materialHighLightWithTexture = new Material("Shader \"Hidden/SetAlpha3\"" +
                                         "{" +
                                         "\tProperties" +
                                         "\t{" +
                                         "\t\t_Color (\"Main Color\", Color) = (1,1,1,1)" +
                                         "\t\t_MainTex (\"Base (RGB)\", 2D) = \"white\" {}" +
                                         "\t}" +
                                         "\tSubShader" +
                                         "\t{" +
                                         "\t\tPass" +
                                         "\t\t{" +
                                         "\t\t\tZTest LEqual" +
                                         "\t\t\tOffset 0,-1" +
                                         "\t\t\tCull Back" +
                                         "\t\t\tZWrite On" +
                                         "\t\t\tColor [_Color]" +
                                         "\t\t\tBlend DstColor SrcAlpha" +
                                         "\t\t\tColorMask RGB" +
                                         "\t\t\tAlphaTest Off" +
                                         "\t\t\tLighting Off" +
                                         "\t\t\tFog { Mode Off }" +
                                         "\t\t\tSetTexture [_MainTex]" +
                                         "\t\t\t{" +
                                         "\t\t\t\tconstantColor (0,0,0,0)" +
                                         "\t\t\t\tcombine primary, primary * texture" +
                                         "\t\t\t}    \t}" +
                                         "\t}" +
                                         "}");
    }

    void Update()
    {
        // While fading down, _ratio is clamped to [0.5, 1]. While fading back up it rises to 1,
        // where the effect turns itself off.
        if (_enable)
        {
            if (_ratioDown)
            {
                _ratio = Mathf.Clamp(_ratio - _ratioSpeed * Time.deltaTime, 0.5f, 1f);
            }
            else
            {
                _ratio += _ratioSpeed * Time.deltaTime;
                if (_ratio >= 1f)
                {
                    _ratio = 1f;
                    _enable = false;
                }
            }
        }

        float dt = Time.deltaTime;
        // ToList runs each pastille's Update exactly once this frame and lets the loop remove
        // entries from the dictionary it reads. Finished fade-ins rejoin the steady set; finished
        // fade-outs are dropped.
        foreach (var pair in _updatingHighlightedPastilles.Where(p => p.Value.Update(dt)).ToList())
        {
            _updatingHighlightedPastilles.Remove(pair.Key);
            if (pair.Value.fadingIn)
                _highlightedPastilles.Add(pair.Key);
        }
    }

    void OnPostRender()
    {
        // Nothing is darkened or highlighted while the effect is off, pastilles included.
        if (!_enable) return;

        GL.PushMatrix();
        // Orthographic 0..1 coordinates, so the quad below covers the whole viewport.
        GL.LoadOrtho();
        _materialDownLight.SetColor("_Color", ColorDownLight);
        for (int i = 0; i < _materialDownLight.passCount; i++)
        {
            _materialDownLight.SetPass(i);
            GL.Begin(GL.QUADS);
            GL.Vertex3(0, 0, 0.1f);
            GL.Vertex3(1, 0, 0.1f);
            GL.Vertex3(1, 1, 0.1f);
            GL.Vertex3(0, 1, 0.1f);
            GL.End();
        }
        GL.PopMatrix();

        // Pastilles are drawn before objects because DisplayMesh, for alpha-test or later
        // materials, overwrites this material's colour and texture.
        _materialHighLightWithTexture.SetColor("_Color", ColorHighLight);
        _materialHighLightWithTexture.SetTexture("_MainTex", _textureForPastille);

        foreach (var p in _highlightedPastilles)
            DisplayMesh(p);

        foreach (var p in _updatingHighlightedPastilles)
        {
            var c = ColorHighLight;
            // A fading pastille's highlight alpha is scaled by its own ratio, so it blends between
            // no brightening and full brightening.
            c.a *= p.Value.ratio;
            _materialHighLightWithTexture.SetColor("_Color", c);
            DisplayMesh(p.Key);
        }

        _materialHighLight.SetColor("_Color", ColorHighLight);
        foreach (var go in _highlightedObjects)
        {
            var filters = go.GetComponentsInChildren<MeshFilter>();
            foreach (var f in filters)
            {
                DisplayMeshFilter(f);
            }

            var renderers = go.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var r in renderers)
            {
                DisplaySkinnedMesh(r);
            }
        }
    }

    private void DisplaySkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer)
    {
        // Skips inactive, disabled or ignored renderers; BakeMesh captures the current skinned
        // pose into the shared mesh.
        if (skinnedMeshRenderer.gameObject.activeInHierarchy && skinnedMeshRenderer.enabled && !_ignoredObjects.Contains(skinnedMeshRenderer.gameObject))
        {
            skinnedMeshRenderer.BakeMesh(_meshForSkinnedMesh);
            for (int i = 0; i < _materialHighLight.passCount; i++)
            {
                _materialHighLight.SetPass(i);
                Graphics.DrawMeshNow(_meshForSkinnedMesh, skinnedMeshRenderer.transform.position, skinnedMeshRenderer.transform.rotation);
            }
        }
    }

    private void DisplayMeshFilter(MeshFilter meshFilter)
    {
        // Needs an active object with an enabled MeshRenderer that is not in the ignored set.
        if (meshFilter.gameObject.activeInHierarchy && 
            meshFilter.GetComponent<MeshRenderer>() != null && 
            meshFilter.renderer.enabled && 
            !_ignoredObjects.Contains(meshFilter.gameObject))
        {
            // For a renderer in a static batch the mesh is not taken from the MeshFilter. It comes
            // from the first IMeshExposer component with an OriginalMesh, and if there is none
            // only an error is logged.
            if (!meshFilter.renderer.isPartOfStaticBatch)
            {
                DisplayMesh(meshFilter.mesh, meshFilter.GetComponent<MeshRenderer>().material, meshFilter.transform.localToWorldMatrix);
            }
            else
            {
                var components = meshFilter.GetComponents<Component>();
                foreach(var comp in components)
                {
                    if(comp != null && comp is IMeshExposer && ((IMeshExposer)comp).OriginalMesh != null)
                    {
                        DisplayMesh(((IMeshExposer)comp).OriginalMesh, meshFilter.transform.localToWorldMatrix);
                        return;
                    }
                }
                
                Debug.LogError("[SceneDownlight] You are trying to highlight a static mesh! Please add a StaticMeshExposer script on it!");
            }
        }
    }

    private void DisplayMesh(Mesh mesh, Matrix4x4 transformation)
    {
        for (int i = 0; i < _materialHighLight.passCount; i++)
        {
            _materialHighLight.SetPass(i);
            Graphics.DrawMeshNow(mesh, transformation);
        }
    }

    private void DisplayMesh(Mesh mesh, Material mat, Matrix4x4 transformation)
    {
        Material material;

        // Queues of 2450 and above (alpha test and later in Unity's ordering) use the textured
        // material with a white colour and the object's own _MainTex, so that texture's alpha
        // shapes the brightening. Lower queues use the plain highlight material.
        if (mat.renderQueue >= 2450)
        {
            material = _materialHighLightWithTexture;
            _materialHighLightWithTexture.SetColor("_Color", Color.white);
            _materialHighLightWithTexture.SetTexture("_MainTex", mat.GetTexture("_MainTex"));
        }
        else
        {
            material = _materialHighLight;
        }

        for (int i = 0; i < material.passCount; i++)
        {
            material.SetPass(i);
            Graphics.DrawMeshNow(mesh, transformation);
        }
    }

    /// <summary>
    /// Draws the shared unit quad with the pastille's matrix, using whatever colour was last set on
    /// the textured material.
    /// </summary>
    private void DisplayMesh(Pastille p)
    {
        for (int i = 0; i < _materialHighLightWithTexture.passCount; i++)
        {
            _materialHighLightWithTexture.SetPass(i);
            Graphics.DrawMeshNow(_meshForLitPastille, p.transform);
        }
    }

    /// <summary>
    /// Adding the same object twice has no effect, since this is a set.
    /// </summary>
    public void AddHighlighted(GameObject go)
    {
        _highlightedObjects.Add(go);
    }

    public void RemoveHighlighted(GameObject go)
    {
        _highlightedObjects.Remove(go);
    }

    public void AddIgnored(GameObject go)
    {
        _ignoredObjects.Add(go);
    }

    public Pastille AddPastille()
    {
        var p = new Pastille();
        _highlightedPastilles.Add(p);
        return p;
    }

    /// <summary>
    /// Removes the pastille immediately; a pastille already mid-fade is not affected.
    /// </summary>
    public void RemovePastille(Pastille p)
    {
        _highlightedPastilles.Remove(p);
    }

    /// <summary>
    /// Starts a fade-out from ratio 1 at speed 1.5, which lasts about 0.67 s. Calling it again for
    /// a pastille that is still fading throws, since Dictionary.Add rejects a duplicate key.
    /// </summary>
    public void RemovePastilleWithFade(Pastille p)
    {
        _highlightedPastilles.Remove(p);
        _updatingHighlightedPastilles.Add(p, new HighlightedUpdateInfo { fadingIn = false, ratio = 1f, speed = 1.5f });
    }
}
