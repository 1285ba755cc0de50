/*
 * Shows a short queue of "+count" popups for newly gained items, using a fixed pool of slot
 * objects built in Start. OnNewItem fills the first inactive slot. When none is free, it reuses
 * this transform's first child. RespawnItem places each refreshed slot after its siblings, so the
 * first child is the one that went longest without a refresh. Item names come from item info, or
 * else from the spaced-out enum name.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class UINewItemQueue : MonoBehaviour
{
	public static UINewItemQueue Singleton;

	public Object Prefab_NewItem;

	/// <summary>
	/// The array length set in the inspector fixes the pool size; Start replaces every entry with a
	/// fresh instance.
	/// </summary>
	public NewQueueItem[] Slots;

	private void Start()
	{
		for (int i = 0; i < Slots.Length; i++)
		{
			NewQueueItem slot = ((GameObject)Object.Instantiate(Prefab_NewItem)).GetComponent<NewQueueItem>();
			// Pool slots start unparented and hidden; they are attached to this transform only
			// when first used.
			slot.transform.SetParent(null);
			slot.transform.localScale = Vector3.one;
			slot.alpha = 1f;
			slot.gameObject.SetActive(false);
			Slots[i] = slot;
		}
	}

	private void Awake()
	{
		Singleton = this;
	}

	public static string HELPER_FormatFixEnumStringToSpaced(string stringToFix)
	{
		// Inserts a space at case and letter boundaries: "SaltWaterMug" becomes "Salt Water Mug"
		// and "Mug2" becomes "Mug 2"; pattern whitespace is ignored.
		Regex regex = new Regex("\n                (?<=[A-Z])(?=[A-Z][a-z]) |\n                 (?<=[^A-Z])(?=[A-Z]) |\n                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);
		string result = regex.Replace(stringToFix, " ");
		return result;
	}

	private void RespawnItem(NewQueueItem slot, ItemType itemtype, int count)
	{
		slot.gameObject.SetActive(true);
		slot.gameObject.transform.SetParent(transform);
		slot.gameObject.transform.localScale = Vector3.one;
		slot.alpha = 1f;
		ItemInfo itemInfo = ItemSystem.API_GetItemInfo(itemtype);
		if (itemInfo != null)
		{
			slot.Name.text = itemInfo.Name;
		}
		else
		{
			slot.Name.text = HELPER_FormatFixEnumStringToSpaced(itemtype.ToString());
		}
		slot.Num.text = "+" + count;
		// Moves the slot behind the other slots so it is last in order and last to be recycled.
		slot.gameObject.transform.SetSiblingIndex(Slots.Length);
	}

	public void OnNewItem(ItemType type, int count)
	{
		bool respawned = false;
		foreach (NewQueueItem slot in Slots)
		{
			if (!slot.gameObject.active)
			{
				RespawnItem(slot, type, count);
				respawned = true;
				break;
			}
		}
		if (!respawned)
		{
			Transform child = transform.GetChild(0);
			if (child != null)
			{
				RespawnItem(child.gameObject.GetComponent<NewQueueItem>(), type, count);
			}
			else
			{
				RespawnItem(Slots[Slots.Length - 1], type, count);
			}
		}
	}
}
