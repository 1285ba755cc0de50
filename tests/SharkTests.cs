using System.Linq;
using UnityEngine;
using Xunit;

// The shark, from the start raft of a new map; the gold shop's protections last 60 s
public class SharkTests
{
	static Transform Body => PlayerMovement.Singleton.transform;

	static void Buy (PurchaseForGold p)
	{
		UIExtrasItem item = Game.UI.Window_GoldPurchables.transform.Cast<Transform> ().Select (t => t.GetComponent<UIExtrasItem> ()).First (i => i.PurchType == p);
		Main.GiveGold (item.Amount);
		Game.UI.RequestPurchaseForGold (item);
	}

	static void Walk (float z, float seconds)
	{
		RaftJoystick.inputDir = new Vector3 (0, 0, z);
		Game.Seconds (seconds);
		RaftJoystick.inputDir = Vector3.zero;
	}

	[Fact]
	public void TheSharkBitesASwimmerUnlessProtectedAndFleesASpear ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		Game.UI.SetControllingMode (1);
		Input.SetTouches (new Touch (0, new Vector2 (100, 100), TouchPhase.Stationary));
		InventorySystem.Singleton.addItem (ItemType.Spear, 1);
		Buy (PurchaseForGold.DisableSharkAttackPlayer);
		Walk (1, 1.5f);
		Assert.True (PlayerMovement.Singleton.isInWater ());
		Game.Seconds (55);
		Assert.Equal (100, PlayerLifeFunctionsSystem.Singleton.health.cur);

		// bitten once the protection ends, until he is back on board
		Game.Seconds (14);
		Assert.InRange (PlayerLifeFunctionsSystem.Singleton.health.cur, 20, 80);
		Walk (-1, 2);
		Game.UI.OnJumpBtnDown ();
		Walk (-1, 0.5f);
		Assert.False (PlayerMovement.Singleton.isInWater ());
		float health = PlayerLifeFunctionsSystem.Singleton.health.cur;
		Game.Seconds (10);
		Assert.Equal (health, PlayerLifeFunctionsSystem.Singleton.health.cur);

		// a spear sends it off: back in the sea, he is safe until it comes back
		Game.Hold (ItemType.Spear);
		Game.Use ();
		Walk (1, 1);
		Game.Seconds (5);
		Assert.Equal (health, PlayerLifeFunctionsSystem.Singleton.health.cur);
		Game.Seconds (30);
		Assert.True (Game.UI.RevokeDeathWindow.activeSelf);
		Assert.Equal ("YOU’VE BEEN KILLED BY A SHARK!", Game.UI.RevokeWindowDeathReason.text);
	}

	[Fact]
	public void TheSharkBreaksAnEdgePieceOfTheRaftUnlessProtected ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		Game.Seconds (175);
		Assert.Equal ("", Game.UI.SharkDestroyingNotif.text);
		Game.Seconds (20);
		Assert.Equal ("THE SHARK STARTED ATTACKING YOUR RAFT!", Game.UI.SharkDestroyingNotif.text);
		// bought during the attack, the protection ends it
		Buy (PurchaseForGold.DisableSharkAttackRaft);
		Game.UI.SharkDestroyingNotif.text = "";
		Game.Seconds (59);
		Assert.Equal (9, BuildSystem.Singleton.build.Count);
		Assert.Equal ("", Game.UI.SharkDestroyingNotif.text);
		Game.Seconds (30);
		Assert.Equal (8, BuildSystem.Singleton.build.Count);
		Assert.Contains (BuildSystem.Singleton.build, b => b.gridX == 0 && b.gridZ == 0);
	}
}
