/// <summary>
/// The two death reasons the game tells apart: Bad and Shark.
/// </summary>
public enum DeathReason
{
	Bad,
	Shark
}
