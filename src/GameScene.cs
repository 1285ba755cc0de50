/*
 * Builds the start scene in code: the camera, the system components on one Systems object, the
 * player, the canvas with its UI controllers and windows, and the prefabs that the systems clone.
 * Prefab templates come from prefab<T>. fill uses reflection to give every still-empty public
 * engine reference of a component a bare object of its own, so UI and movement code always finds
 * something in those fields. The order of steps matters. CoreGameplay is created first, the
 * references are wired before fill runs on a component, and core.systems is set last, in the order
 * Init will follow.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start scene: builds every object that the engine's scene file would hold, with its components
/// and references. Prefabs are kept under an inactive root, so only their clones live in the scene.
/// </summary>
public static class GameScene
{
	static Transform prefabs;

	public static void Load ()
	{
		// First in the scene, so its first Update (which inits every system) runs before theirs
		CoreGameplay core = new GameObject ("CoreGameplay").AddComponent<CoreGameplay> ();
		prefabs = new GameObject ("Prefabs").transform;
		// The root is deactivated before any template is parented to it, so the templates' Awake
		// never runs. Instantiate then gives active root clones.
		prefabs.gameObject.SetActive (false);

		Camera cam = new GameObject ("Main Camera").AddComponent<Camera> ();
		// Camera.main finds the camera through this tag.
		cam.tag = "MainCamera";

		GameObject systems = new GameObject ("Systems");
		core.timeofdaymanager = systems.AddComponent<TimeOfDayManager> ();
		core.iaps = systems.AddComponent<IAPManager> ();
		systems.AddComponent<InGameScreenshoot> ();
		systems.AddComponent<KeyboardController> ();
		SoundSystem sound = systems.AddComponent<SoundSystem> ();
		// SoundSystem's empty engine references get bare objects under Systems.
		fill (sound, systems.transform);

		BuildSystem build = systems.AddComponent<BuildSystem> ();
		// The array is sized to the enum so that (int)type indexes it, as spawnOnGrid requires.
		// Every BuildableType value gets a template in the loop below.
		build.buildablePrefabs = new GameObject[Enum.GetValues (typeof (BuildableType)).Length];
		foreach (BuildableType t in Enum.GetValues (typeof (BuildableType))) {
			Buildable b = prefab<Buildable> (t.ToString ());
			b.type = t;
			// The footprint matches BuildSystem.CellSize at 1.5 by 1.5. Floors are 0.2 thick. A
			// ladder is 3 tall and centred at 1.5, so it spans y 0 to 3 while one level is 2.
			Vector3 size = new Vector3 (1.5f, t == BuildableType.Ladder ? 3 : 0.2f, 1.5f);
			// A ladder stands on its grid point and reaches past the next level
			Vector3 center = new Vector3 (0, t == BuildableType.Ladder ? 1.5f : 0, 0);
			// The renderer bounds give each piece the same box as its collider, even though no
			// mesh is assigned.
			b.gameObject.AddComponent<MeshRenderer> ().localBounds = new Bounds (center, size);
			// On the layer that PlayerMovement.isInWater's ray looks for; a ladder is climbed from inside
			BoxCollider box = b.gameObject.AddComponent<BoxCollider> ();
			box.center = center;
			box.size = size;
			box.isTrigger = t == BuildableType.Ladder;
			b.gameObject.layer = 10;
			build.buildablePrefabs [(int)t] = b.gameObject;
		}

		ItemSystem items = systems.AddComponent<ItemSystem> ();
		// Only these five types get floating templates, and itemPrefabs follows this array's
		// order, not the ItemType values.
		ItemType[] floating = { ItemType.Plank, ItemType.Leaves, ItemType.Scrap, ItemType.Barrel, ItemType.FloatingWoodenBox };
		items.itemPrefabs = new GameObject[floating.Length];
		for (int i = 0; i < floating.Length; i++) {
			Item item = prefab<Item> (floating [i].ToString ());
			item.type = floating [i];
			item.tag = "Items";
			items.itemPrefabs [i] = item.gameObject;
		}

		PlayerSystem player = systems.AddComponent<PlayerSystem> ();
		WaterPurifier purifier = prefab<WaterPurifier> ("WaterPurifier");
		foreach (string child in new[] { "mug_water_src", "mug_water_dst", "mug_body_dst", "Fire" })
			new GameObject (child).transform.SetParent (purifier.transform, false);
		player.pfb_waterPurifier = purifier.gameObject;
		PalmBox palmBox = prefab<PalmBox> ("PalmBox");
		new GameObject ("Palm").transform.SetParent (palmBox.transform, false);
		player.pfb_palmBox = palmBox.gameObject;
		player.pfb_bed = prefab<BedScript> ("Bed").gameObject;
		player.pfb_cooker = prefab<Cooker> ("Cooker").gameObject;
		player.pfb_seedBox = prefab<SeedBox> ("SeedBox").gameObject;
		player.pfb_table = prefab<TableScript> ("Table").gameObject;
		player.pfb_chair = prefab<ChairScript> ("Chair").gameObject;
		player.pfb_bench = prefab<SimpleBenchScript> ("Bench").gameObject;
		player.pfb_standingTorch = prefab<StandingTorchScript> ("StandingTorch").gameObject;
		player.pfb_chest = prefab<Chest> ("Chest").gameObject;

		NetworkManager network = new GameObject ("NetworkManager").AddComponent<NetworkManager> ();
		network.pfb_netPlayer = prefab<NetPlayer> ("NetPlayer").gameObject;

		new GameObject ("Shark").AddComponent<SharkAI> ();

		// The sea bed that a swimmer floats on, deep enough to keep him below PlayerMovement's 0.5 line
		GameObject sea = new GameObject ("GroundCollisionPlane");
		// The plane is 10000 by 10000 units with zero height. At -0.6 it lies 1.1 below the 0.5
		// line.
		sea.transform.position = new Vector3 (0, -0.6f, 0);
		sea.AddComponent<BoxCollider> ().size = new Vector3 (10000, 0, 10000);

		GameObject playerObject = new GameObject ("Player");
		playerObject.AddComponent<CharacterController> ();
		PlayerMovement movement = playerObject.AddComponent<PlayerMovement> ();
		// The camera is wired before fill, so fill leaves this field alone and only fills the rest
		// of PlayerMovement under the canvas.
		movement.c = cam;
		// The life system lives on the player object but is listed in core.systems below, so it
		// still gets Init.
		PlayerLifeFunctionsSystem life = playerObject.AddComponent<PlayerLifeFunctionsSystem> ();

		GameObject canvasObject = new GameObject ("Canvas");
		canvasObject.AddComponent<Canvas> ();
		Transform canvas = canvasObject.transform;
		UIGamePlayMain ui = canvasObject.AddComponent<UIGamePlayMain> ();
		ui.CanvasScalerForCanvas1 = canvasObject.AddComponent<CanvasScaler> ();
		fill (movement, canvas);

		// fill (ui, ...) runs later and fills only references that are still null, so every UI
		// field assigned from here on keeps the object set here.
		ui.NotificationBox = new GameObject ("NotificationBox");
		ui.NotificationBox.transform.SetParent (canvas, false);
		ui.NotificationBox.AddComponent<Image> ();
		ui.NotificationBox.AddComponent<Button> ();
		ui.NotificationText = text ("NotificationText", ui.NotificationBox.transform);
		ui.PrefabButton3D = button3D ("Button3D", canvas);
		ui.PrefabHint3D = button3D ("Hint3D", canvas);

		DefaultButtonHandler mapButton = prefab<DefaultButtonHandler> ("MapButton");
		mapButton.gameObject.AddComponent<Button> ();
		text ("Text", mapButton.transform);
		ui.Prefab_DefaultBtnForMapLoading = mapButton.gameObject;
		ui.ScrollView_GameList = new GameObject ("GameList").AddComponent<ScrollRect> ();
		ui.ScrollView_GameList.transform.SetParent (canvas, false);
		ui.ScrollView_GameList.content = (RectTransform)new GameObject ("Content").transform;
		ui.ScrollView_GameList.content.SetParent (ui.ScrollView_GameList.transform, false);

		// There are five reward days, and day d has amount 2*d, so day 1 gives 2 and day 5 gives
		// 10.
		ui.DailyRewards = new DailyRewardItem[5];
		for (int i = 0; i < 5; i++) {
			DailyRewardItem reward = new GameObject ("DailyReward" + (i + 1)).AddComponent<DailyRewardItem> ();
			reward.transform.SetParent (canvas, false);
			reward.gameObject.AddComponent<CanvasGroup> ();
			reward.day = i + 1;
			reward.amount = 2 * (i + 1);
			reward.Checkmark = new GameObject ("Checkmark");
			reward.Checkmark.transform.SetParent (reward.transform, false);
			reward.TxtAmount = text ("TxtAmount", reward.transform);
			reward.TxtDay = text ("TxtDay", reward.transform);
			ui.DailyRewards [i] = reward;
		}

		// All three previews share one file URI, built from the application's base folder and
		// Art/premium_map.png.
		string placeholder = new Uri (Path.Combine (AppContext.BaseDirectory, "Art", "premium_map.png")).AbsoluteUri;
		ui.streamableImagesToFetch = new StreamableImage[3];
		for (int i = 0; i < 3; i++) {
			StreamableImage preview = new GameObject ("PremiumMapPreview" + (i + 1)).AddComponent<StreamableImage> ();
			preview.transform.SetParent (canvas, false);
			preview.url = placeholder;
			preview.image = preview.gameObject.AddComponent<RawImage> ();
			ui.streamableImagesToFetch [i] = preview;
		}

		// These water objects and stars are created at the scene root without a parent, unlike the
		// canvas children.
		ui.WaterQualitis = new GameObject[3];
		for (int i = 0; i < 3; i++)
			ui.WaterQualitis [i] = new GameObject ("Water" + i);
		ui.RatingStars = new RawImage[5];
		for (int i = 0; i < 5; i++)
			ui.RatingStars [i] = new GameObject ("Star" + (i + 1)).AddComponent<RawImage> ();
		ui.HideWhenNoAds = new GameObject[] { new GameObject ("RemoveAdsBtn") };

		ui.Window_GoldPurchables = new GameObject ("Window_GoldPurchables");
		ui.Window_GoldPurchables.transform.SetParent (canvas, false);
		foreach (PurchaseForGold p in Enum.GetValues (typeof (PurchaseForGold))) {
			UIExtrasItem extra = new GameObject (p.ToString ()).AddComponent<UIExtrasItem> ();
			extra.transform.SetParent (ui.Window_GoldPurchables.transform, false);
			extra.PurchType = p;
			// Amounts go by enum position: values up to FullWater get 10, up to SetNight 5, up to
			// DisableSharkAttackRaft 15, and the rest 8. Reordering PurchaseForGold therefore
			// changes them.
			extra.Amount = p <= PurchaseForGold.FullWater ? 10 : p <= PurchaseForGold.SetNight ? 5 : p <= PurchaseForGold.DisableSharkAttackRaft ? 15 : 8;
			extra.TxtWithAmount = text ("Text", extra.transform);
		}
		Transform store = new GameObject ("Store").transform;
		store.SetParent (canvas, false);
		foreach (PurchableItemType p in Enum.GetValues (typeof (PurchableItemType))) {
			PurchableItem offer = new GameObject (p.ToString ()).AddComponent<PurchableItem> ();
			offer.transform.SetParent (store, false);
			// Each store entry gets only its type set here.
			offer.PurchType = p;
		}

		RaftJoystick joystick = new GameObject ("JoystickSystem").AddComponent<RaftJoystick> ();
		joystick.transform.SetParent (canvas, false);
		ui.JoystickSystem = joystick.gameObject;
		ArrayController arrows = new GameObject ("ArrayControlSystem").AddComponent<ArrayController> ();
		arrows.transform.SetParent (canvas, false);
		ui.ArrayControlSystem = arrows.gameObject;
		// The UI sets the day's reward itself, on an unclaimed day
		fill (ui, canvas, "TodayDailyRewardItem");
		// The windows that the UI opens itself start closed, as the scene file holds them
		foreach (GameObject window in new[] { ui.RevokeDeathWindow, ui.SleepingWindow, ui.Window_GoldPurchables, ui.DailyRewardWindow,
			ui.PremiumMapWindow, ui.ImagePreviewWin, ui.CredtisWindow, ui.Window_GameRating, ui.FBInviteFriendsOfferWindow,
			ui.SteeringInfoScreen, ui.MapLoadingScreen })
			window.SetActive (false);
		// The hook's charge circle starts empty
		ui.FracCircle.fillAmount = 0;

		// The inventory's own references are filled under its object, before the quick slots are
		// made.
		UIInventory inventory = new GameObject ("UIInventory").AddComponent<UIInventory> ();
		inventory.transform.SetParent (canvas, false);
		fill (inventory, inventory.transform);
		// Eight quick slots are appended after fill, which does not touch list fields, so
		// QuickInventoryItems must already hold a list.
		for (int i = 0; i < 8; i++) {
			UIQuickInventoryItem quick = new GameObject ("QuickSlot" + (i + 1)).AddComponent<UIQuickInventoryItem> ();
			quick.transform.SetParent (inventory.transform, false);
			inventory.QuickInventoryItems.Add (quick);
		}

		UIMultiplayer multiplayer = new GameObject ("UIMultiplayer").AddComponent<UIMultiplayer> ();
		multiplayer.transform.SetParent (canvas, false);
		ServerItem row = prefab<ServerItem> ("ServerItem");
		row.gameObject.AddComponent<Button> ();
		row.TxtName = text ("TxtName", row.transform);
		row.TxtPlayers = text ("TxtPlayers", row.transform);
		// The row template is wired before fill, so fill keeps it.
		multiplayer.UIServerItem = row.gameObject;
		fill (multiplayer, multiplayer.transform);
		// The multiplayer windows start closed, like the main UI's.
		foreach (GameObject window in new[] { multiplayer.MultiplayerWindow, multiplayer.MultiplayerWaitingWindow,
			multiplayer.MultiplayerConnectionWindow, multiplayer.ChangeNameWindow, multiplayer.CreateRoomUI, multiplayer.PasswordWindow })
			window.SetActive (false);

		UINewItemQueue queue = new GameObject ("NewItemQueue").AddComponent<UINewItemQueue> ();
		queue.transform.SetParent (canvas, false);
		NewQueueItem slot = prefab<NewQueueItem> ("NewItem");
		slot.Name = text ("Name", slot.transform);
		slot.Num = text ("Num", slot.transform);
		slot.cnvsGroup = slot.gameObject.AddComponent<CanvasGroup> ();
		queue.Prefab_NewItem = slot.gameObject;
		// The queue starts with four slot entries, all null.
		queue.Slots = new NewQueueItem[4];

		// This order is the Init order: MainSystem first and the life system last.
		// CoreGameplay.all then inits the UI controllers after every system.
		core.systems = new ISystem[] {
			systems.AddComponent<MainSystem> (), systems.AddComponent<MapSystem> (), build,
			systems.AddComponent<CraftSystem> (), systems.AddComponent<InventorySystem> (), player,
			items, systems.AddComponent<WeatherSystem> (), life
		};
		core.uiControllers = new IUIController[] { ui, inventory };

		// The player waits, awoken, for a map to be created or loaded
		playerObject.SetActive (false);
	}

	// The network test harness runs in a scene of its own
	public static void LoadNetworkTest ()
	{
		// Only the test manager is created; nothing from Load is made here.
		new GameObject ("TestNetworkManager").AddComponent<TestNetworkManager> ();
	}

	/// <summary>
	/// A fresh object under the inactive root gets T, so the component stays a template whose Awake
	/// waits until it is cloned.
	/// </summary>
	static T prefab<T> (string name) where T : Component
	{
		GameObject go = new GameObject (name);
		go.transform.SetParent (prefabs, false);
		return go.AddComponent<T> ();
	}

	/// <summary>
	/// worldPositionStays is false, so the label sits at its parent's local origin.
	/// </summary>
	static Text text (string name, Transform parent)
	{
		Text t = new GameObject (name).AddComponent<Text> ();
		t.transform.SetParent (parent, false);
		return t;
	}

	// Kept in the canvas but inactive, since the clones are placed beside it
	static Button button3D (string name, Transform canvas)
	{
		// The Text child is added before deactivation, so every clone comes with its label.
		Button b = new GameObject (name).AddComponent<Button> ();
		b.transform.SetParent (canvas, false);
		b.gameObject.AddComponent<MyButton3D> ();
		text ("Text", b.transform);
		b.gameObject.SetActive (false);
		return b;
	}

	// Every public field of an engine type left unset gets a plain object of its own, named after
	// the field, but for those named in skip; unset arrays become empty
	static void fill (Component c, Transform parent, params string[] skip)
	{
		// Only public instance fields are visited; private fields stay as they are.
		foreach (FieldInfo f in c.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
			Type t = f.FieldType;
			// skip is checked first, so a skipped array field also stays null.
			if (Array.IndexOf (skip, f.Name) >= 0)
				continue;
			if (t.IsArray) {
				// An array that is already set, such as DailyRewards, keeps its contents.
				if (f.GetValue (c) == null)
					f.SetValue (c, Array.CreateInstance (t.GetElementType (), 0));
				continue;
			}
			// Plain C# types such as ints or lists are ignored. The engine's == treats a destroyed
			// object as null, so such a field is refilled too.
			if (!typeof (UnityEngine.Object).IsAssignableFrom (t) || (UnityEngine.Object)f.GetValue (c) != null)
				continue;
			GameObject go = new GameObject (f.Name);
			go.transform.SetParent (parent, false);
			// A GameObject or Object field takes the object itself, a Transform field takes its
			// transform, and any other type gets that component added. For example, a Text field
			// named Title becomes an object Title carrying a Text.
			if (t == typeof (GameObject) || t == typeof (UnityEngine.Object))
				f.SetValue (c, go);
			else if (typeof (Transform).IsAssignableFrom (t))
				f.SetValue (c, go.transform);
			else
				f.SetValue (c, go.AddComponent (t));
		}
	}
}
