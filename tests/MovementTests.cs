using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The player on the start raft (x and z within 2.25; he stands at y 1.1 and walks at 2.8 with the
// hook) and in the sea around it (at y 0.4, swimming at 0.75)
public class MovementTests
{
	static Transform Body => PlayerMovement.Singleton.transform;

	static bool InWater => PlayerMovement.Singleton.isInWater ();

	static GroundType Ground => (GroundType)typeof (PlayerMovement).GetField ("groundType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (PlayerMovement.Singleton);

	static Touch T (int id, float x, float y, TouchPhase phase, float dx = 0) => new Touch (id, new Vector2 (x, y), phase, new Vector2 (dx, 0));

	static void Play (int mode)
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		Game.UI.SetControllingMode (mode);
		Game.Seconds (1);
		At (0, 1.1f, 0);
		Assert.False (InWater);
	}

	static void PressScreen ()
	{
		Input.SetMouseButton (0, true, false);
		Game.UI.OnPointerDownSafe ();
		Input.SetMouseButton (0, false, false);
	}

	static void At (float x, float y, float z)
	{
		Vector3 p = Body.position;
		Assert.True (Vector3.Distance (new Vector3 (x, y, z), p) < 0.005f, $"player at {p.x:F3}, {p.y:F3}, {p.z:F3}");
	}

	static float Highest (int frames)
	{
		float top = 0;
		for (int i = 0; i < frames; i++) {
			Game.Frames (1);
			top = Mathf.Max (top, Body.position.y);
		}
		return top;
	}

	[Fact]
	public void TouchesMoveTurnAndJumpThePlayer ()
	{
		Play (0);
		PressScreen ();
		Input.SetTouches (T (1, 300, 300, TouchPhase.Began), T (2, 1000, 300, TouchPhase.Began));
		Game.Frames (1);
		Input.SetTouches (T (1, 300, 350, TouchPhase.Moved), T (2, 1003, 300, TouchPhase.Moved, 3));
		Game.Frames (1);
		// the fingers rest: the body keeps moving, the view stops turning
		Input.SetTouches (T (1, 300, 350, TouchPhase.Stationary), T (2, 1003, 300, TouchPhase.Stationary));
		Game.Seconds (1);
		Assert.Equal (5, PlayerMovement.Singleton.getRotX (), 3); // 3 px * 1/30 s * 50
		Assert.Equal (5, Game.Yaw (Body), 1);
		Assert.Equal (5, Game.Yaw (Camera.main.transform), 1);
		// a 50 px drag is half the stick: half of 2.8 per second
		Assert.Equal (1.4f * 31 / 30, new Vector2 (Body.position.x, Body.position.z).magnitude, 2);
		Assert.True (Body.position.x > 0.02f);

		Input.SetTouches (T (1, 300, 350, TouchPhase.Ended));
		Game.Frames (1);
		Vector3 stop = Body.position;
		Input.SetTouches (T (3, 10, 10, TouchPhase.Began));
		Game.Frames (1);
		Input.SetTouches ();
		Assert.InRange (Highest (15), 1.5f, 2.1f);
		Game.Seconds (2);
		Assert.Equal (stop, Body.position);
	}

	[Fact]
	public void TouchesCountOnlyWhilePressedAndNotOnTheJumpButton ()
	{
		Play (0);
		Input.SetMouseButton (1, true, false);
		Game.UI.OnPointerDownSafe ();
		Input.SetTouches (T (1, 300, 300, TouchPhase.Began));
		Game.Frames (1);
		Input.SetTouches (T (1, 300, 400, TouchPhase.Moved));
		Game.Seconds (1);
		At (0, 1.1f, 0);

		// a touch that begins on the jump button only jumps
		PressScreen ();
		Input.SetTouches (T (1, 10, 10, TouchPhase.Began));
		Game.Frames (1);
		Input.SetTouches (T (1, 10, 110, TouchPhase.Moved));
		Game.Seconds (2);
		At (0, 1.1f, 0);

		Input.SetTouches (T (2, 300, 300, TouchPhase.Began));
		Game.Frames (1);
		Input.SetTouches (T (2, 300, 400, TouchPhase.Moved));
		Game.Frames (3);
		Assert.True (PlayerMovement.Singleton.movePad.enabled);
		Input.SetMouseButton (0, false, true);
		Game.UI.OnPointerUpSafe ();
		Game.Frames (1);
		float z = Body.position.z;
		Assert.True (z > 0.05f);
		Game.Seconds (1);
		Assert.Equal (z, Body.position.z);
		Assert.False (PlayerMovement.Singleton.movePad.enabled);
	}

	[Fact]
	public void JoystickWalksOffTheRaftSwimsTurnsAndJumpsBackOnBoard ()
	{
		Play (1);
		Assert.True (Game.UI.JoystickSystem.activeSelf);
		Assert.False (Game.UI.ArrayControlSystem.activeSelf);
		Input.SetTouches (T (0, 100, 100, TouchPhase.Stationary));
		Vector3 stick = RaftJoystick.Singleton.transform.position;
		RaftJoystick.Singleton.OnDrag (new PointerEventData { position = new Vector2 (stick.x, stick.y + 200) });
		Game.Seconds (0.5f);
		At (0, 1.1f, 1.4f);
		Assert.Equal (GroundType.WoodRaft, Ground);

		// off the edge into the sea, where he swims
		Game.Seconds (1);
		Assert.True (InWater);
		Assert.Equal (0.4f, Body.position.y, 3);
		Assert.Equal (GroundType.Water, Ground);
		float z = Body.position.z;
		Game.Seconds (1);
		Assert.Equal (z + 0.75f, Body.position.z, 3);

		// turned left and looking 80 degrees up, he still swims at full speed
		Game.UI.OnDragOnTapDetector (new PointerEventData { delta = new Vector2 (-6, 48) });
		Game.Seconds (2);
		Assert.Equal (-10, PlayerMovement.Singleton.getRotX (), 3);
		Assert.Equal (350, Game.Yaw (Body), 1);
		Assert.Equal (0.985f, Camera.main.transform.forward.y, 3);
		Assert.True (Body.position.x < -0.05f);

		// the raft's side stops a swimmer, and a jump takes him back on board
		RaftJoystick.inputDir = new Vector3 (0, 0, -1);
		Game.Seconds (5);
		Assert.InRange (Body.position.z, 2.25f, 2.3f);
		Game.UI.OnJumpBtnDown ();
		Game.Seconds (0.5f);
		Assert.Equal (1.1f, Body.position.y, 3);
		Assert.False (InWater);

		Input.SetTouches ();
		Game.Frames (1);
		Vector3 stop = Body.position;
		Game.UI.OnJumpBtnDown ();
		Assert.InRange (Highest (15), 1.5f, 2.1f);
		Game.Seconds (2);
		Assert.Equal (stop, Body.position);
	}

	[Fact]
	public void ArrowButtonsMoveAndStrafe ()
	{
		Play (2);
		Assert.True (Game.UI.ArrayControlSystem.activeSelf);
		Assert.False (Game.UI.JoystickSystem.activeSelf);
		ArrayController arrows = ArrayController.Singleton;
		Input.SetTouches (T (0, 100, 100, TouchPhase.Stationary));
		arrows.Array_Up_Down ();
		Game.Seconds (0.5f);
		arrows.Array_Up_Up ();
		arrows.Array_Right_Down ();
		Game.Seconds (0.5f);
		At (1.4f, 1.1f, 1.4f);
		arrows.Array_Right_Up ();
		arrows.Array_Left_Down ();
		arrows.Array_Bottom_Down ();
		Input.SetTouches ();
		Game.Seconds (1);
		At (1.4f, 1.1f, 1.4f);
		Assert.Equal (Vector2.zero, ArrayController.moveVec);
	}

	[Fact]
	public void LaddersAreClimbedLeftAtTheTopAndDropped ()
	{
		Play (1);
		// the hammer builds one on the deck's cell in front (z 0.75 to 2.25), from the deck up to 3
		InventorySystem.Singleton.addItem (ItemType.Hammer, 1);
		Game.Hold (ItemType.Hammer);
		Game.UI.Clicked_SetBuildingElementPrev ();
		Game.Use ();
		Input.SetTouches (T (0, 100, 100, TouchPhase.Stationary));
		RaftJoystick.inputDir = new Vector3 (0, 0, 1);
		Game.Seconds (1);
		// walked into it at z 0.28, he climbs straight up; the stick's right moves him along its right
		At (0, 2, 0.28f);
		RaftJoystick.inputDir = new Vector3 (1, 0, 0);
		Game.Seconds (0.5f);
		At (0.5f, 2, 0.28f);
		// a ladder destroyed under the player no longer holds him
		BuildSystem.Singleton.deleteOnGrid (BuildableType.Ladder, 0, 0, 1, 0);
		RaftJoystick.inputDir = Vector3.zero;
		Game.Seconds (1);
		Assert.Equal (1.1f, Body.position.y, 3);

		// built again: above its top + 0.8 he walks on, builds a floor in front one level up and steps onto it
		Game.Use ();
		RaftJoystick.inputDir = new Vector3 (0, 0, 1);
		Game.Seconds (3.5f);
		Assert.InRange (Body.position.y, 3.8f, 3.84f);
		Game.UI.Clicked_SetBuildingElement ();
		Game.Use ();
		Game.Seconds (1);
		RaftJoystick.inputDir = Vector3.zero;
		Game.Seconds (1);
		Assert.Equal (3.1f, Body.position.y, 3);
		Assert.InRange (Body.position.z, 2.25f, 3.75f);
		// off its far side into the sea
		RaftJoystick.inputDir = new Vector3 (0, 0, 1);
		Game.Seconds (1.5f);
		Assert.True (InWater);

		// turned round, he climbs out of the sea on the ladder at the deck's edge and steps off onto the raft
		RaftJoystick.inputDir = Vector3.zero;
		Game.UI.OnDragOnTapDetector (new PointerEventData { delta = new Vector2 (108, 0) });
		Game.Seconds (1);
		RaftJoystick.inputDir = new Vector3 (0, 0, 1);
		Game.Seconds (4);
		Assert.InRange (Body.position.y, 0.6f, 3.84f);
		Assert.Equal (2.75f, Body.position.z, 2);
		Game.Seconds (4);
		Assert.Equal (1.1f, Body.position.y, 3);
		Assert.InRange (Body.position.z, -2.25f, 0.25f);
	}
}
