/*
 * Runs one water purifier through three states. Using a salt water mug starts it via
 * startPurifier. It then counts down 30 seconds in Update while the fire and source water show.
 * When ready it offers a pickup button that gives a drinkable water mug and returns it to empty.
 * One floating 3D button or hint is created on demand, reused, and destroyed when no longer needed
 * or when the object is destroyed. State and remaining time are saved and restored as an int32
 * followed by a float.
 */
using System.IO;
using UnityEngine;

public class WaterPurifier : MonoBehaviour
{
	[HideInInspector]
	public WaterPurifierState state;

	[HideInInspector]
	public float timeLeft;

	[HideInInspector]
	public MyButton3D but;

	private GameObject fire;

	public void OnDestroy()
	{
		destroyButton();
	}

	private void setupButton(string s, bool isHintOnly = false)
	{
		// An existing button is reused as is, so isHintOnly only matters when no button exists
		// yet.
		if (but == null)
		{
			if (isHintOnly)
			{
				but = UIGamePlayMain.Singleton.createHint3D();
			}
			else
			{
				but = UIGamePlayMain.Singleton.createButton3D();
			}
		}
		but.SetButton3DPos(transform.position + Vector3.up);
		but.SetOwner(gameObject);
		but.SetButton3DText(s);
		but.gameObject.active = true;
	}

	public void destroyButton()
	{
		if (but != null)
		{
			Object.Destroy(but.gameObject);
			but = null;
		}
	}

	public void onPlayerItemInHand(ItemType t)
	{
		// Hints appear only while empty; holding any other item removes the hint.
		if (state == WaterPurifierState.Empty)
		{
			if (t == ItemType.EmptyMug)
			{
				setupButton("Hint: Fill mug with salt water and use on the purifier.", true);
			}
			else if (t == ItemType.SaltWaterMug)
			{
				setupButton("Hint: Use salt water mug here to purify water.", true);
			}
			else
			{
				destroyButton();
			}
		}
	}

	private void setState(WaterPurifierState s)
	{
		switch (s)
		{
		// The empty case leaves the fire untouched and shows no button.
		case WaterPurifierState.Empty:
			transform.FindChild("mug_water_src").gameObject.active = false;
			transform.FindChild("mug_water_dst").gameObject.active = false;
			transform.FindChild("mug_body_dst").gameObject.active = false;
			break;
		case WaterPurifierState.Purifying:
			// The purifying and ready cases need fire, so setupFireIfNeeded must run before them,
			// as readFrom does.
			fire.active = true;
			transform.FindChild("mug_water_src").gameObject.active = true;
			transform.FindChild("mug_water_dst").gameObject.active = false;
			transform.FindChild("mug_body_dst").gameObject.active = true;
			break;
		case WaterPurifierState.Ready:
			fire.active = false;
			transform.FindChild("mug_water_src").gameObject.active = false;
			transform.FindChild("mug_water_dst").gameObject.active = true;
			transform.FindChild("mug_body_dst").gameObject.active = true;
			setupButton("Pickup drinkable water.");
			break;
		}
		state = s;
	}

	public void startPurifier()
	{
		if (state == WaterPurifierState.Empty)
		{
			destroyButton();
			timeLeft = 30f;
			setState(WaterPurifierState.Purifying);
		}
	}

	private void setupFireIfNeeded()
	{
		if (fire == null)
		{
			fire = transform.Find("Fire").gameObject;
			fire.active = false;
		}
	}

	private void Start()
	{
		// Setup runs only for the empty state; a loaded purifying or ready state has already been
		// applied by readFrom.
		if (state == WaterPurifierState.Empty)
		{
			setState(WaterPurifierState.Empty);
			setupFireIfNeeded();
		}
	}

	public void OnClicked3DText()
	{
		if (state == WaterPurifierState.Ready)
		{
			destroyButton();
			InventorySystem.Singleton.addItem(ItemType.DrinkableWaterMug, 1, false);
			// The new mug is put in hand only when the player holds nothing.
			if (!PlayerSystem.Singleton.hasActiveItem())
			{
				PlayerSystem.Singleton.setActiveItem(ItemType.DrinkableWaterMug, false);
			}
			setState(WaterPurifierState.Empty);
		}
	}

	private void Update()
	{
		if (state == WaterPurifierState.Purifying)
		{
			timeLeft -= Time.deltaTime;
			// With timeLeft at 30, about 30 seconds of frames pass before the purifier turns ready
			// and shows the pickup button.
			if (timeLeft < 0f)
			{
				Debug.Log("PURRREADY!!");
				setState(WaterPurifierState.Ready);
			}
		}
	}

	public void readFrom(BinaryReader br)
	{
		setupFireIfNeeded();
		// Fields are read in the same order writeTo writes them: state as int32, then timeLeft as
		// float.
		state = (WaterPurifierState)br.ReadInt32();
		timeLeft = br.ReadSingle();
		setState(state);
	}

	public void writeTo(BinaryWriter bw)
	{
		bw.Write((int)state);
		bw.Write(timeLeft);
	}
}
