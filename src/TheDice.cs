/*
 * Scrolls the main texture offset of each listed renderer every LateUpdate at that renderer's own
 * rate, wrapping each offset with modulo 1. uvOffset and uvAnimationRate need at least as many
 * entries as animateMaterial.
 */
using UnityEngine;

public class TheDice : MonoBehaviour
{
	public Renderer[] animateMaterial;
	public Vector2[] uvAnimationRate;
	public Vector2[] uvOffset;

	public void LateUpdate ()
	{
		AnimateUV();
	}

	public void AnimateUV ()
	{
		for(int i = 0; i < animateMaterial.Length; i++)
		{
			uvOffset[i].x += uvAnimationRate[i].x * Time.deltaTime;
			uvOffset[i].y += uvAnimationRate[i].y * Time.deltaTime;
			uvOffset[i].x = uvOffset[i].x % 1;
			uvOffset[i].y = uvOffset[i].y % 1;
			animateMaterial[i].material.SetTextureOffset ("_MainTex", uvOffset[i]);
		}
	}
}
