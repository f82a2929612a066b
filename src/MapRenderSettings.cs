/*
 * Copies its fog settings into Unity's global RenderSettings once at Start, replacing any fog
 * settings already there.
 */
using UnityEngine;

public class MapRenderSettings : MonoBehaviour
{
	public Color fogColour;
	public FogMode fogMode;

	public bool fog = true;
	public float fogStart = 135.0f;
	public float fogEnd = 165.0f;

	public void Start ()
	{
		RenderSettings.fog = fog;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogStartDistance = fogStart;
		RenderSettings.fogEndDistance = fogEnd;
		RenderSettings.fogColor = fogColour;
	}
}
