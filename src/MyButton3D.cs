/*
 * Screen-space button that follows a world point and shrinks with camera distance. It hides behind
 * the camera or beyond 3.5 units, and clicks send OnClicked3DText to the owner.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyButton3D : MonoBehaviour
{

	Button b;
    Vector3 p;
	GameObject owner;

	public bool bIsHintOnly;

	float fadeStartDist = 3;
	float fadeEndDist = 3.5f;

	void Awake()
	{
		
	}


	// Use this for initialization
	void Start ()
	{
		b = GetComponent<Button> ();
    }

    public void SetButton3DPos(Vector3 v)
	{
		p = v;
	}

    public void MyOnClick()
    {
        owner.SendMessage("OnClicked3DText");
    }

	public void SetOwner(GameObject go)
	{
		owner = go;
	}

    public void SetButton3DText(string s)
    {
		// Fetched here as well, because text may be set before Start runs.
		if (b == null) {
			b = GetComponent<Button> ();
		}
       	b.transform.GetChild(0).gameObject.GetComponent<Text>().text = s;
    }

	// Update is called once per frame
	void Update ()
    {
		Vector3 ScreenPos = Camera.main.WorldToScreenPoint(p);
		float dist = Vector3.Distance (Camera.main.transform.position, p);
		if ((ScreenPos.z < 0.01f) || (dist > fadeEndDist)) {
			b.transform.localScale = Vector3.zero;
			b.enabled = false;
		} else {
			b.enabled = true;

			// The factor falls linearly to zero at fadeEndDist: at 1.75 units it is 0.5, giving
			// 0.4 of the canvas scale.
			float coef = 1 - ((dist / fadeEndDist));
			b.transform.localScale = Vector3.one*UIGamePlayMain.Singleton.GetCanvasScalerScreenScale() * coef * 0.8f;
			b.transform.position = ScreenPos;
		}

    }
}
