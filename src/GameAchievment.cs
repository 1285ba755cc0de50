/// <summary>
/// Achievements the game can award, from first map to buying extras.
/// </summary>
public enum GameAchievment
{
	FirstMap,
	Get10Gold,
	Get100Gold,
	Get1000Gold,
	GetKilledByShark,
	GoToSleep,
	BuyAnyExtras
}
