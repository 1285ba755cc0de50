using UnityEngine;

/// <summary>
/// Keeps the time of day in hours (0 to 24) and pushes the fog to the renderer.
/// </summary>
public class TimeOfDayManager : MonoBehaviour
{
	public float timeline = 8;

	// Real seconds for one whole day
	public float dayLength = 1200;

	[HideInInspector]
	public float FogDensity = 0;
	[HideInInspector]
	public Color FogColor = Color.white;

	void Update ()
	{
		timeline = (timeline + Time.deltaTime * 24f / dayLength) % 24f;
	}

	public void UpdateFog ()
	{
		RenderSettings.fog = FogDensity > 0;
		RenderSettings.fogDensity = FogDensity;
		RenderSettings.fogColor = FogColor;
	}
}
