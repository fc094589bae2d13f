// Stand-in for the standard image effects' static helper ImageEffects: nothing is rendered here, so the distortion pass does nothing.
using UnityEngine;

public static class ImageEffects
{
	// Would draw source into destination through the twirl/vortex material with the given angle, centre and radius.
	public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
	{
	}
}
