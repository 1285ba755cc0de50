using System.IO;
using UnityEngine;

/// <summary>
/// Keeps a picture of each map beside its save, shown as the map's preview in the map list.
/// </summary>
public class InGameScreenshoot : MonoBehaviour
{
	public static InGameScreenshoot Singleton;

	void Awake ()
	{
		Singleton = this;
	}

	static string path (string mapId)
	{
		return Path.Combine (Application.persistentDataPath, mapId + ".png");
	}

	// No open map (null or empty id) takes no picture
	public void TakeMapScreenshoot (string mapId)
	{
		if (string.IsNullOrEmpty (mapId))
			return;
		ScreenCapture.CaptureScreenshot (path (mapId));
	}

	public Texture GetMapScreenshoot (string mapId)
	{
		if (!File.Exists (path (mapId)))
			return null;
		Texture2D tex = new Texture2D (2, 2);
		tex.LoadImage (File.ReadAllBytes (path (mapId)));
		return tex;
	}
}
