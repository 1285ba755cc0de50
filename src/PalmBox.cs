/*
 * Runs one planting spot through the Empty, Growing and Ready states. startGrowing picks a random
 * grow time of 180 to 300 seconds and shows the child palm model at zero scale, and Update
 * advances the timer and scales the model up to 2 until it is Ready. Axe hits on a Ready palm give
 * planks or leaves and, after five hits, return the spot to Empty. A floating 3D hint follows the
 * item in hand, and readFrom and writeTo store the state in a fixed order.
 */
using UnityEngine;
using System.IO;
using System;

public class PalmBox : MonoBehaviour {

	[HideInInspector]
	public PalmBoxState state = PalmBoxState.Empty;

	[HideInInspector]
	public MyButton3D but = null;
	GameObject palmModel = null;

	public int health = 200;


	/// <summary>
	/// Separate from the axe counter: once health reaches zero, the whole object is reported and
	/// destroyed, and true is returned.
	/// </summary>
	public bool applyDamage(int d) {
		health -= d;
		if (health <= 0) { // Its dead
			PlayerSystem.Singleton.onObjectDestroyed(gameObject);
			Destroy(gameObject);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Set to 5 when growing starts and lowered only by axe hits on a Ready palm.
	/// </summary>
	int axeHitsLeftToDestroyTree = 0;

	float totalGrowTime = 0;
	float nowGrowTime = 0;

	public void OnDestroy() {
		destroyButton ();
	}
	public void OnClicked3DText() {
		
	}

	public void onAxeHit() {
		if (state != PalmBoxState.Ready)
			return;

		axeHitsLeftToDestroyTree--;


		// Every hit yields something: a coin flip gives 1 to 5 planks or 1 to 2 leaves, because
		// Random.Range with ints excludes its maximum.
		int rnd = UnityEngine.Random.Range (0, 2);
		// The fifth hit hides the model and returns to Empty, so the spot can be planted again.
		if (axeHitsLeftToDestroyTree == 0) {
			palmModel.active = false;
			state = PalmBoxState.Empty;
			destroyButton ();
		}

		if (rnd == 0) {
			int num = UnityEngine.Random.Range(1, 6);
			InventorySystem.Singleton.addItem(ItemType.Plank, num);

			string str = "You've harvested ";
			str += num;
			str += " plank";
			if (num > 1)
				str += "s";
			str += " from the tree";

			if (axeHitsLeftToDestroyTree == 0) {
				str += ", and you have destroyed the tree.";
			} else {
				str += ".";
			}

			
			UIGamePlayMain.Singleton.API_ShowNotification (str);
		} else {
			int num = UnityEngine.Random.Range(1, 3);
			InventorySystem.Singleton.addItem(ItemType.Leaves, num);

			string str = "You've harvested ";
			str += num;
			str += " leaves";
			str += " from the tree";

			if (axeHitsLeftToDestroyTree == 0) {
				str += ", and you have destroyed the tree.";
			} else {
				str += ".";
			}

			
			UIGamePlayMain.Singleton.API_ShowNotification (str);
		}

	}

	/// <summary>
	/// An existing button is reused and only moved and retitled; isHintOnly matters only when a new
	/// one is created.
	/// </summary>
	void setupButton(string s, float height, bool isHintOnly = false){
		if (but == null) {
			if (isHintOnly) {
				but = UIGamePlayMain.Singleton.createHint3D();
			} else {
				but = UIGamePlayMain.Singleton.createButton3D ();
			}
		}
		but.SetButton3DPos(transform.position + Vector3.up * height);
		but.SetOwner (gameObject);
		but.SetButton3DText (s);
		but.gameObject.active = true;
	}

	public void destroyButton(){
		if (but == null)
			return;

		GameObject.Destroy(but.gameObject);
		but = null;
	}

	public void startGrowing() {
		if (state != PalmBoxState.Empty)
			return;
		
		totalGrowTime = UnityEngine.Random.RandomRange (180.0f, 300.0f);
		destroyButton ();

		state = PalmBoxState.Growing;
		palmModel.transform.localScale = Vector3.zero;
		palmModel.active = true;

		axeHitsLeftToDestroyTree = 5;
	}

	void setupPalmModelIfNeeded() {
		if (palmModel == null) {
			// The palm model is the first child; readFrom calls this too, so loading works whether
			// or not Start has run.
			palmModel = transform.GetChild (0).gameObject;
			palmModel.active = false;
		}
	}

	void Start () {
		setupPalmModelIfNeeded ();
	}

	public void onPlayerItemInHand(ItemType t) {
		if (state == PalmBoxState.Empty) {
			if (t == ItemType.Seeds) {
				setupButton ("Hint: Plant the seeds in the ground.", 0.2f, true);
			} else {
				destroyButton ();
			}
		} else if (state == PalmBoxState.Ready) {
			if (t == ItemType.Axe) {
				setupButton ("Hint: Use axe to harvest the palm.", 1.0f, true);
			} else {
				destroyButton ();
			}
		}

	}

	void setPalmScale() {
		if (state == PalmBoxState.Ready) {
			palmModel.transform.localScale =  Vector3.one * 2.0f;
		} else {
			// Scale follows growth progress: 90 of 180 seconds gives 0.5, so the model is 1.0 on
			// each axis.
			float scale = nowGrowTime / totalGrowTime;

			palmModel.transform.localScale =  new Vector3 (scale * 2.0f, scale * 2.0f, scale * 2.0f);
		}
	}
	
	void Update () {
		if (state == PalmBoxState.Growing) { // Tree is growing
			nowGrowTime += Time.deltaTime;
			if (nowGrowTime >= totalGrowTime) {
				// The timer resets on reaching Ready, and the scale then jumps to the full 2.
				nowGrowTime = 0;
				state = PalmBoxState.Ready;
			}
			setPalmScale();
		}
	}

	/// <summary>
	/// Reads fields in the same order writeTo writes them, then rebuilds the model's visibility and
	/// scale from the loaded state.
	/// </summary>
	public void readFrom(BinaryReader br) {
		setupPalmModelIfNeeded ();
	
		state = (PalmBoxState)br.ReadInt32 ();

		axeHitsLeftToDestroyTree = br.ReadInt32 ();

		totalGrowTime = br.ReadSingle ();
		nowGrowTime = br.ReadSingle ();

		if (state != PalmBoxState.Empty) {
			palmModel.active = true;
			setPalmScale();
		} else {
			palmModel.active = false;
		}

	}
	public void writeTo(BinaryWriter bw) {
		bw.Write ((int)state);

		bw.Write (axeHitsLeftToDestroyTree);

		bw.Write (totalGrowTime);
		bw.Write (nowGrowTime);
	}
}
