using System.Collections.Generic;
using System.Text;
using UnityEngine;

//counts of the items the player holds
public class InventorySystem : ISystem
{
	public static InventorySystem Singleton;

	public Dictionary<ItemType, int> items = new Dictionary<ItemType, int>();

	public override void Init()
	{
		Singleton = this;
		IsLoaded = true;
		onInventoryModified();
	}

	public void addItem(ItemType type, int count, bool showInQueue = true)
	{
		int n = getItemCount(type) + count;
		if (n > 0)
			items[type] = n;
		else
			items.Remove(type);

		//the hand empties when its last item is taken
		if (n <= 0 && PlayerSystem.Singleton != null && PlayerSystem.Singleton.getActiveItem() == type)
			PlayerSystem.Singleton.setActiveItem(ItemType.None, false);

		//items taken out show no slot
		if (showInQueue && count > 0 && UINewItemQueue.Singleton != null)
			UINewItemQueue.Singleton.OnNewItem(type, count);

		onInventoryModified();
	}

	public int getItemCount(ItemType type)
	{
		int n;
		return items.TryGetValue(type, out n) ? n : 0;
	}

	public void deleteAllItems()
	{
		items.Clear();
		onInventoryModified();
	}

	//writes the inventory as text, one "Name xN" line per held item
	public void onInventoryModified()
	{
		List<ItemType> types = new List<ItemType>(items.Keys);
		types.Sort();
		if (UIInventory.Singleton != null)
			UIInventory.Singleton.RefreshQuickInventory(types);

		if (UIGamePlayMain.Singleton == null)
			return;

		StringBuilder sb = new StringBuilder();
		foreach (ItemType t in types)
		{
			if (items[t] <= 0)
				continue;
			ItemInfo info = ItemSystem.API_GetItemInfo(t);
			if (sb.Length > 0)
				sb.Append('\n');
			sb.Append(info != null ? info.Name : t.ToString()).Append(" x").Append(items[t]);
		}
		UIGamePlayMain.Singleton.API_SetInventoryText(sb.ToString());
	}
}
