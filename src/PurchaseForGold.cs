/// <summary>
/// Effects bought with gold: refills, time of day, shark protection and fog.
/// </summary>
public enum PurchaseForGold
{
	FullFood,
	FullHealth,
	FullWater,
	SetDay,
	SetNight,
	DisableSharkAttackPlayer,
	DisableSharkAttackRaft,
	SetClearSky,
	SetMediumFoggyWeather,
	SetVeryFoggyWeather
}
