/*
 * Camera image effects: a shared base component turns itself off when the device lacks image
 * effect support or the shader is missing or unsupported, builds a hidden material from the shader
 * on first use, and destroys it when disabled. Subclasses pass each rendered camera frame through
 * that material in OnRenderImage. Sepia does a plain blit, while twirl and vortex hand their
 * angle, center and radius to ImageEffects.RenderDistortion.
 */
using UnityEngine;

	[AddComponentMenu("")]
	[RequireComponent (typeof(Camera))]
	public class ImageEffectBase : MonoBehaviour {
		public Shader shader;

		//the material created on that basis
		private Material m_Material;
		// Use this for initialization
		protected virtual void Start () {
			//if there is no system supporting, turn off the script
			if (!SystemInfo.supportsImageEffects) {
				enabled = false;
				return;
			}

			//If the shader is not set or not supported, then mute
			if(!shader || !shader.isSupported){
				enabled = false;
			}
		}
	
		protected Material material {
			get {
				// Unity's null check is also true after DestroyImmediate, so after OnDisable a
				// later access builds a fresh material.
				if(m_Material == null) {
					m_Material = new Material(shader);
					// HideAndDontSave keeps the material out of the hierarchy and scene saving, so
					// it must be destroyed by hand, which OnDisable does.
					m_Material.hideFlags = HideFlags.HideAndDontSave;
				}
				return m_Material;
			}
		}
	
		protected virtual void OnDisable() {
		 	if(m_Material) {
				DestroyImmediate(m_Material);
		 	}
		}
	}	

[AddComponentMenu("Image Effects/Sepia Tone")]
[ExecuteInEditMode]
public class SepiaToneEffect : ImageEffectBase {
	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		Graphics.Blit (source, destination, material);
	}
}

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Twirl")]
public class TwirlEffect : ImageEffectBase
{
	public Vector2 radius = new Vector2(0.3f,0.3f);
	//angle
	public float angle = 50f;
	//distortion center
	public Vector2 center = new Vector2(0.5f,0.5f);

	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
	
}

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Vortex")]
public class VortexEffect : ImageEffectBase
{
	public Vector2 radius = new Vector2(0.4f,0.4f);
	//angle
	public float angle = 50f;
	//distortion center
	public Vector2 center = new Vector2(0.5f,0.5f);

	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
