/*
 * Fades a queue entry by lowering alpha 0.01 each frame, then detaches and deactivates it once
 * alpha drops below zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewQueueItem : MonoBehaviour {

	public Text Name;
	public Text Num;
	public float alpha;
	public CanvasGroup cnvsGroup;

	void Update() {
		alpha -= 0.01f;
		if (alpha < 0) {
			cnvsGroup.alpha = 0;
			gameObject.transform.SetParent (null);
			gameObject.SetActive (false);
		}

		cnvsGroup.alpha = alpha;

	}
}
