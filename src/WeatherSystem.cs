/*
 * Drives random fog changes. Every 120 seconds, starting 120 seconds after Awake, UpdateWeather
 * picks a new target density. Update then blends the time-of-day fog from the starting density
 * toward that target over 120 seconds and keeps the fog colour in line with the ambient sky
 * colour. SetClearSky, SetVeryFoggy and SetMediumFoggy set a target straight away instead of
 * waiting.
 */
using UnityEngine;

public class WeatherSystem : ISystem
{
	public static WeatherSystem Singleton;

	private float targetFogDensity;

	private float startFogDensity;

	private float currentWeatherTime;

	private float weatherChangeTime = 120f;

	private void Awake()
	{
		Singleton = this;
		IsLoaded = true;
		InvokeRepeating("UpdateWeather", weatherChangeTime, weatherChangeTime);
	}

	private void UpdateWeather()
	{
		currentWeatherTime = 0f;
		// With rnd from 0 to 99, values 96–99 (4%) give thick fog, 76–95 (20%) give light fog, and
		// the other 76% clear it.
		int rnd = Random.Range(0, 100);
		startFogDensity = CoreGameplay.Singleton.timeofdaymanager.FogDensity;
		if (rnd > 95)
		{
			CoreGameplay.Singleton.timeofdaymanager.FogColor = RenderSettings.ambientSkyColor;
			targetFogDensity = Random.Range(0.3f, 0.5f);
		}
		else if (rnd > 75)
		{
			CoreGameplay.Singleton.timeofdaymanager.FogColor = RenderSettings.ambientSkyColor;
			targetFogDensity = Random.Range(0.01f, 0.1f);
		}
		else
		{
			CoreGameplay.Singleton.timeofdaymanager.FogColor = RenderSettings.ambientSkyColor;
			targetFogDensity = 0f;
			// Clearing starts halfway through the blend: a start density of 0.4 drops straight to
			// about 0.2, then to 0 over the next 60 seconds.
			currentWeatherTime = weatherChangeTime / 2f;
		}
	}

	public void SetClearSky()
	{
		currentWeatherTime = 0f;
		startFogDensity = 0f;
		CoreGameplay.Singleton.timeofdaymanager.FogColor = RenderSettings.ambientSkyColor;
		targetFogDensity = 0f;
		currentWeatherTime = 0f;
	}

	public void SetVeryFoggy()
	{
		currentWeatherTime = Random.Range(0.5f, 0.8f);
		startFogDensity = CoreGameplay.Singleton.timeofdaymanager.FogDensity;
		CoreGameplay.Singleton.timeofdaymanager.FogColor = RenderSettings.ambientSkyColor;
		targetFogDensity = currentWeatherTime;
	}

	public void SetMediumFoggy()
	{
		currentWeatherTime = Random.Range(0.01f, 0.1f);
		startFogDensity = CoreGameplay.Singleton.timeofdaymanager.FogDensity;
		CoreGameplay.Singleton.timeofdaymanager.FogColor = RenderSettings.ambientSkyColor;
		targetFogDensity = currentWeatherTime;
	}

	private void Update()
	{
		CoreGameplay.Singleton.timeofdaymanager.FogColor = RenderSettings.ambientSkyColor;
		// Mathf.Lerp clamps t to 0–1, so the fog stays at the target once 120 seconds have passed.
		float t = currentWeatherTime / weatherChangeTime;
		// With both current and target density at zero, the timer stops and the fog is left alone.
		if (CoreGameplay.Singleton.timeofdaymanager.FogDensity != 0f || targetFogDensity != 0f)
		{
			CoreGameplay.Singleton.timeofdaymanager.FogDensity = Mathf.Lerp(startFogDensity, targetFogDensity, t);
			CoreGameplay.Singleton.timeofdaymanager.UpdateFog();
			currentWeatherTime += Time.deltaTime;
		}
	}
}
