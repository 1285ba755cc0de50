using UnityEngine;

/// <summary>
/// Base of the game's systems. CoreGameplay calls Init once, after every object's Awake and Start,
/// and sends each gameplay event to every system.
/// </summary>
public class ISystem : MonoBehaviour
{
	[HideInInspector]
	public bool IsLoaded = false;

	public virtual void Init () {}

	public virtual void OnMapLoaded () {}
	public virtual void OnMenuOpened () {}
	public virtual void OnMenuClosed () {}
	public virtual void OnUseBegin () {}
	public virtual void OnUseHeld (float time) {}
	public virtual void OnUseEnd (float time) {}
	public virtual void OnRotateHeld (float time) {}
	public virtual void OnRotateEnd (float time) {}
}
