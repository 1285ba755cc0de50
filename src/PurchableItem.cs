using UnityEngine;

/// <summary>
/// A store offer for real money; its button hands it to MainSystem.BuyIap.
/// </summary>
public class PurchableItem : MonoBehaviour
{
	public PurchableItemType PurchType;
}
