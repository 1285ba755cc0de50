using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIInventory : IUIController
{
	public static UIInventory Singleton;

	public List<UIQuickInventoryItem> QuickInventoryItems = new List<UIQuickInventoryItem>();

	public GameObject Window_Inventory;
	public GameObject Window_Buildable;
	public Text TxtBuildableName;

	void Awake()
	{
		Singleton = this;
	}

	public void API_ResetUIQuickInventory()
	{
		foreach (UIQuickInventoryItem q in QuickInventoryItems)
		{
			if (q != null)
				q.HoldingItemType = ItemType.None;
		}
	}

	//the slots show, in order, the useable items of the inventory's sorted types
	public void RefreshQuickInventory(List<ItemType> types)
	{
		API_ResetUIQuickInventory();
		int i = 0;
		foreach (ItemType t in types)
		{
			if (i < QuickInventoryItems.Count && ItemSystem.isItemUseable(t))
				QuickInventoryItems[i++].HoldingItemType = t;
		}
	}

	public void ShowBuildableWindow()
	{
		if (Window_Buildable != null)
			Window_Buildable.SetActive(true);
	}

	public void HideBuildableWindow()
	{
		if (Window_Buildable != null)
			Window_Buildable.SetActive(false);
	}

	//shows the name of the buildable selected with the hammer
	public void ReRenderBuildableWindow()
	{
		if (TxtBuildableName == null)
			return;
		Buildable b = BuildSystem.Singleton != null ? BuildSystem.Singleton.getActiveBuildable() : null;
		TxtBuildableName.text = b != null ? UINewItemQueue.HELPER_FormatFixEnumStringToSpaced(b.type.ToString()) : "";
	}

	public void HideAllWindows()
	{
		if (Window_Inventory != null)
			Window_Inventory.SetActive(false);
		HideBuildableWindow();
	}

	//the buildable window is not important; only the inventory window is
	public bool IsAnyImportantWindowOpen()
	{
		return Window_Inventory != null && Window_Inventory.activeSelf;
	}
}
