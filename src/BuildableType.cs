// Values must fit a byte: UDPGameConnection sends them as one. BuildSystem.buildablePrefabs is indexed by them.
public enum BuildableType
{
	Floor,
	Wall,
	Window,
	Balustrade,
	Stairs,
	ItemNet,
	Ladder
}
