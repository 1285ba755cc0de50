/*
 * Keeps directional button state in one static vector: pressing Up or Bottom sets x to 1 or -1,
 * Left or Right sets y to -1 or 1, and each release zeroes that axis.
 */
using UnityEngine;

public class ArrayController : MonoBehaviour
{
	public static Vector2 moveVec;
	public static ArrayController Singleton;
	// Use this for initialization
	void Awake () {
		Singleton = this;
	}
	
	/// <summary>
	/// Clears both axes at once, unlike the release handlers, which each clear only one axis.
	/// </summary>
	public void Reset () {
		moveVec = Vector2.zero;
	}

	public void Array_Up_Down () {
		moveVec.x = 1;
	}
	public void Array_Up_Up () {
		moveVec.x = 0;
	}
	
	public void Array_Bottom_Down () {
		moveVec.x = -1;
	}
	public void Array_Bottom_Up () {
		moveVec.x = 0;
	}
	
	public void Array_Left_Down () {
		moveVec.y = -1;
	}
	public void Array_Left_Up () {
		moveVec.y = 0;
	}
	
	public void Array_Right_Down () {
		moveVec.y = 1;
	}
	public void Array_Right_Up () {
		moveVec.y = 0;
	}
}
