/*
 * Component with an empty constructor, Start and Update; it holds no state.
 */
using UnityEngine;

public class NewItemsQueue : MonoBehaviour {

	public NewItemsQueue () {
	}

	void Start () {
	}

	void Update () {
	}

}
