/// <summary>
/// An item's display name and description; callers show the enum name when none exists.
/// </summary>
public class ItemInfo
{
	public string Name;
	public string Description;

	public ItemInfo(string name, string description)
	{
		Name = name;
		Description = description;
	}
}
