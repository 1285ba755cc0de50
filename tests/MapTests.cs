using System.IO;
using UnityEngine;
using Xunit;

public class MapTests
{
	[Fact]
	public void NewMapStartsOnTheRaftWithTheHookAndIsSaved ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");

		Assert.Equal (1, Game.Count (ItemType.Hook));
		Assert.Equal (ItemType.Hook, PlayerSystem.Singleton.getActiveItem ());
		Assert.Equal (9, BuildSystem.Singleton.build.Count);
		Assert.Equal (1f, PlayerLifeFunctionsSystem.Singleton.getFracFood (), 2);
		Assert.True (GameObject.FindGameObjectsWithTag ("Items").Length >= 15);
		Assert.True (File.Exists (Path.Combine (Game.DataDir, "Bay.sav")));
		Assert.True (Game.UI.Hud.activeSelf);
		Assert.False (Game.UI.MapLoadingScreen.activeSelf);
		Assert.True (PlayerMovement.Singleton.gameObject.activeInHierarchy);
	}
}
