/*
 * Turns presses of the number keys 1 to 9 into quick-inventory selection: key n activates the item
 * in slot n, and keys beyond the filled slots do nothing.
 */
using UnityEngine;

public class KeyboardController : MonoBehaviour 
{
	
	// Update is called once per frame
	void Update () 
	{
		for (int i = 1; i <= 9; i++)
		{
			if (Input.GetKeyDown(KeyCode.Alpha0 + i))
				ProcessQuickInvAccessKey(i);
		}
	}

    void ProcessQuickInvAccessKey(int num)
    {
        if (UIInventory.Singleton.QuickInventoryItems.Count >= num)
        {
            PlayerSystem.Singleton.setActiveItem(UIInventory.Singleton.QuickInventoryItems[num - 1].HoldingItemType, true);
        }
    }
}
