using UnityEngine;

//one slot of the quick access bar
public class UIQuickInventoryItem : MonoBehaviour
{
	public ItemType HoldingItemType;
}
