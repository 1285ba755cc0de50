/// <summary>
/// Base of the UI controllers; they get the same Init and events from CoreGameplay as the systems.
/// </summary>
public class IUIController : ISystem
{
	public virtual void OnChangedActiveItem () {}
}
