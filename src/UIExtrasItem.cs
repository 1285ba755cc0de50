/*
 * Shows the configured gold amount in the linked text label once at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIExtrasItem : MonoBehaviour {
	
	public PurchaseForGold PurchType ;

	public int Amount ;

	public Text TxtWithAmount ;

	// Use this for initialization
	void Start () {
		TxtWithAmount.text = Amount + " Gold" ;
	}
}
