using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the scene's systems and UI controllers: each gets Init once, in order, after every object's
/// Awake and Start, and the SendToAll_* calls pass each gameplay event to all of them.
/// </summary>
public class CoreGameplay : MonoBehaviour
{
	public static CoreGameplay Singleton;

	public ISystem[] systems;
	public IUIController[] uiControllers;

	public IAPManager iaps;
	public TimeOfDayManager timeofdaymanager;

	[HideInInspector]
	public bool bIsPlayingFirstTime = false;
	[HideInInspector]
	public bool IsSharkAttackPlayerDisabled = false;
	[HideInInspector]
	public bool IsSharkAttackRaftDisabled = false;

	bool bInitDone = false;

	void Awake ()
	{
		Singleton = this;
		bIsPlayingFirstTime = PlayerPrefs.GetInt ("played_before") == 0;
		PlayerPrefs.SetInt ("played_before", 1);
	}

	// The engine runs every Start of a frame before its Updates, and this object comes first in the
	// scene, so the systems are ready before any other Update.
	void Update ()
	{
		if (bInitDone)
			return;
		bInitDone = true;
		foreach (ISystem s in all ())
			s.Init ();
	}

	IEnumerable<ISystem> all ()
	{
		foreach (ISystem s in systems)
			yield return s;
		foreach (ISystem c in uiControllers)
			yield return c;
	}

	public bool IsUsingGUIScaleFirstTime ()
	{
		return PlayerPrefs.GetInt ("gui_scale_set") == 0;
	}

	public void SetUsingGUISCaleFirstTime ()
	{
		PlayerPrefs.SetInt ("gui_scale_set", 1);
	}

	public float GetDrawDistance ()
	{
		return PlayerPrefs.GetFloat ("draw_distance");
	}

	public void SendToAll_OnMapLoaded () { foreach (ISystem s in all ()) s.OnMapLoaded (); }
	public void SendToAll_OnMenuOpened () { foreach (ISystem s in all ()) s.OnMenuOpened (); }
	public void SendToAll_OnMenuClosed () { foreach (ISystem s in all ()) s.OnMenuClosed (); }
	public void SendToAll_OnUseBegin () { foreach (ISystem s in all ()) s.OnUseBegin (); }
	public void SendToAll_OnUseHeld (float time) { foreach (ISystem s in all ()) s.OnUseHeld (time); }
	public void SendToAll_OnUseEnd (float time) { foreach (ISystem s in all ()) s.OnUseEnd (time); }
	public void SendToAll_OnRotateHeld (float time) { foreach (ISystem s in all ()) s.OnRotateHeld (time); }
	public void SendToAll_OnRotateEnd (float time) { foreach (ISystem s in all ()) s.OnRotateEnd (time); }
}
