/*
 * Gives the object a floating 3D "Sleep" button that follows it every frame and is destroyed along
 * with it; OnClicked3DText opens the sleeping window.
 */
using UnityEngine;

public class BedScript : MonoBehaviour
{
	[HideInInspector]
	public MyButton3D but;
	[HideInInspector]
	public bool bNoButton = false;
	public void forceButtonHide()
	{
		bNoButton=true;
		destroyButton();
	}

	public void destroyButton()
	{
		if (but==null) return;
		Destroy(but.gameObject);
		but=null;
	}

	public void OnDestroy()
	{
		destroyButton();
	}

	void setupButton(string s)
	{
		// While bNoButton is set, any setup call removes the button instead, so forceButtonHide
		// stays in effect until forceButtonShow clears the flag.
		if (bNoButton)
		{
			destroyButton();
			return;
		}
		// Reuses an existing button and creates one only when none exists.
		if (but==null)
		{
			but=UIGamePlayMain.Singleton.createButton3D();
		}
		but.SetButton3DPos(transform.position+Vector3.up);
		but.SetOwner(gameObject);
		but.SetButton3DText(s);
		but.gameObject.active=true;
	}
	
	public void OnClicked3DText()
	{
		UIGamePlayMain.Singleton.ShowSleepingWindow();
	}
	
	
	public void recreateButton()
	{
		setupButton("Sleep");
	}
	
	public void forceButtonShow()
	{
		bNoButton=false;
		recreateButton();
	}
	
	
	
	void Start () {
		recreateButton();
	}
	// Update is called once per frame
	void Update () {
		if (but!=null)
		{
		// Each frame this places the button 0.4 units above the object, lower than the 1 unit used
		// at setup.
		but.SetButton3DPos(transform.position+Vector3.up*.4f);
			
		}
		
	}
}
