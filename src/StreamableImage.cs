using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A picture fetched from an address the first time its window is shown.
/// </summary>
public class StreamableImage : MonoBehaviour
{
	public string url;

	public RawImage image;

	bool bFetched = false;

	public void OnShow ()
	{
		if (bFetched)
			return;
		bFetched = true;
		StartCoroutine (fetch ());
	}

	IEnumerator fetch ()
	{
		WWW www = new WWW (url);
		yield return www;
		if (string.IsNullOrEmpty (www.error))
			image.texture = www.texture;
		else
			Debug.Log ("StreamableImage: " + url + ": " + www.error);
	}
}
