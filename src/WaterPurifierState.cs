/// <summary>
/// Three named states, valued 0, 1 and 2 in declared order.
/// </summary>
public enum WaterPurifierState
{
	Empty,
	Purifying,
	Ready
}
