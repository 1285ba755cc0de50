using UnityEngine;

public class KeyboardController : MonoBehaviour 
{
	
	// Update is called once per frame
	void Update () 
	{
	}

    void ProcessQuickInvAccessKey(int num)
    {
        // num is 1-based. Keys beyond the current quick-slot count do nothing.
        if (UIInventory.Singleton.QuickInventoryItems.Count >= num)
        {
            PlayerSystem.Singleton.setActiveItem(UIInventory.Singleton.QuickInventoryItems[num - 1].HoldingItemType, true);
        }
    }
}
