/*
 * Records invited friends in PlayerPrefs as per-id flags; an unseen id reads 0, meaning not
 * invited.
 */
using UnityEngine;

public static class FriendsDataSystem
{
	public static bool IsInvited (string friendId)
	{
		return PlayerPrefs.GetInt ("invited_" + friendId) == 1;
	}

	public static void SetInvited (string friendId)
	{
		PlayerPrefs.SetInt ("invited_" + friendId, 1);
	}
}
