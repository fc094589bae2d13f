/*
 * Sets the ramp texture on the effect material every frame, then blits the camera image through
 * that material.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Color Correction (Ramp)")]
public class ColorCorrectionEffect : ImageEffectBase {
	public Texture  textureRamp;
	void OnRenderImage (RenderTexture source,RenderTexture destination){
		material.SetTexture("_RampTex",textureRamp);
		Graphics.Blit(source,destination,material);		
	}

}
