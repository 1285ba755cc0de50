using UnityEngine;

//one slot of the quick access bar
public class UIQuickInventoryItem : MonoBehaviour
{
	public ItemType HoldingItemType;

	//the slot's button puts its item in hand
	public void OnClicked()
	{
		PlayerSystem.Singleton.setActiveItem(HoldingItemType, true);
	}
}
