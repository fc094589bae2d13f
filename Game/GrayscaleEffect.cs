/*
 * Each frame, sets the ramp texture and ramp offset on the material, then blits the camera image
 * through it to the destination.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Grayscale")]
public class GrayscaleEffect : ImageEffectBase {
	public Texture textureRamp;
	public float rampOffset;

	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		material.SetTexture("_RampTex",textureRamp);
		material.SetFloat("_RampOffset",rampOffset);
		Graphics.Blit (source, destination, material);		
	}	
}
