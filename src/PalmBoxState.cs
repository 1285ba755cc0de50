/// <summary>
/// Stages of a palm box: seeds start an Empty one, axe harvests Ready.
/// </summary>
public enum PalmBoxState
{
	Empty,
	Growing,
	Ready
}
