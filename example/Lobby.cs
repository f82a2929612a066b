// "__GameLobby": the lobby scene with the fewest objects, prefabs and inspector values the lobby scripts look up.
// The main camera sees the menus (start, options, players' centre strip, arena choice, store); each shuttle has its own
// camera, shown in a screen quarter while CameraManager displays the shuttles, with the centre cross left to the main
// camera. Camera moves are clips whose events (CameraController, ShuttleCam) bring the stage in and out.
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// Viewport rectangles, one per shuttle camera and indexed like the shuttles, each 0.45 of the
	/// width and height with its origin at the bottom-left corner: 0 is top-left (x 0–0.45, y
	/// 0.55–1), 1 top-right, 2 bottom-left, 3 bottom-right, so a 0.1-wide band between them stays
	/// uncovered.
	/// </summary>
	static readonly Rect[] shuttleRects = { new Rect(0, 0.55f, 0.45f, 0.45f), new Rect(0.55f, 0.55f, 0.45f, 0.45f), new Rect(0, 0, 0.45f, 0.45f), new Rect(0.55f, 0, 0.45f, 0.45f) };

	/// <summary>
	/// The lobby's manager components all share the LobbyPrime object; the locals kept here are how
	/// the steps below wire those components together.
	/// </summary>
	static void Lobby() {
		GameObject prime = new GameObject("LobbyPrime");
		prime.AddComponent<AudioSource>();
		GameLobby lobby = prime.AddComponent<GameLobby>();
		MenuController menu = prime.AddComponent<MenuController>();
		Settings settings = prime.AddComponent<Settings>();
		GameData data = prime.AddComponent<GameData>();
		GameStore store = prime.AddComponent<GameStore>();
		prime.AddComponent<Utility>();
		Effects effects = prime.AddComponent<Effects>();
		MousePrime mouse = prime.AddComponent<MousePrime>();
		TouchPrime touch = prime.AddComponent<TouchPrime>();
		// MenuController reaches the option toggles through this Settings component, whose btn
		// fields are filled in the menus section further down.
		menu.settings = settings;

		// Cameras: "Main Camera" under the CameraAnimate rig, the GUI camera, the camera manager with its doors.
		GameObject rig = new GameObject("CameraRig");
		CameraAnimate cameraAnimate = rig.AddComponent<CameraAnimate>();
		cameraAnimate.blackScreen = rig.AddComponent<GUITexture>();
		// The rig stays at the origin, so this camera sits 10 units behind the menus, which are
		// built at z = 0 around the origin, and faces +z toward them.
		GameObject mainCamera = Child(rig, "Main Camera", new Vector3(0, 0, -10));
		mainCamera.tag = "MainCamera";
		Camera mainCam = mainCamera.AddComponent<Camera>();
		// Each clip's end event uses the clip's own name as its function, so CameraController on
		// this object receives StartToPlayers or ArenaToRearPlayers when that move finishes.
		mainCamera.AddComponent<Animator>().runtimeAnimatorController = Clips(Clip("StartToPlayers", "StartToPlayers"), Clip("ArenaToRearPlayers", "ArenaToRearPlayers"));
		mainCamera.AddComponent<CameraController>();
		// Mouse and touch presses are both cast from the main camera.
		mouse.mainCamera = touch.mainCamera = mainCam;
		GameObject guiCamera = new GameObject("GUI Camera");
		guiCamera.transform.position = new Vector3(0, 500, 0);
		// Euler(90, 0, 0) looks straight down, as in the arena, so -90 turns this camera to face
		// straight up from 500 units, away from everything else built here.
		guiCamera.transform.rotation = Quaternion.Euler(-90, 0, 0);
		CameraManager cameras = new GameObject("CameraManager").AddComponent<CameraManager>();
		cameras.mainCam = mainCam;
		cameras.guiCam = guiCamera.AddComponent<Camera>();
		// Two door animators, each with its own audio source carrying the "Doors" clip.
		cameras.doors = new[] { Door("DoorLeft"), Door("DoorRight") };
		// Filled in the shuttle loop below, where index i is the same shuttle in lobbyShuttles,
		// lobbySpawns and shuttleRects.
		cameras.shuttleCam = new Camera[4];

		GameObject music = new GameObject("MusicBox");
		music.AddComponent<AudioSource>().clip = new AudioClip { name = "LobbyMusic" };
		lobby.musicBox = music.AddComponent<MusicBox>();
		lobby.shuttlesStage = new GameObject("ShuttlesStage").AddComponent<Animator>();

		// The four shuttles: a lift (the dropper) with the saucer and the spawn point, the launch panel, the AI panel,
		// their buttons and labels, the doors and the shuttle's camera.
		lobby.lobbyShuttles = new LobbyShuttle[4];
		lobby.lobbySpawns = new LobbySpawn[4];
		for (int i = 0; i < 4; i++) {
			GameObject shuttle = new GameObject("Shuttle" + i);
			// Shuttles stand at x = -30, -10, 10 and 30 along z = -100; the 180° turn means a
			// child's local -z lies toward world +z.
			shuttle.transform.position = new Vector3(-30 + 20 * i, 0, -100);
			shuttle.transform.rotation = Quaternion.Euler(0, 180, 0);
			// LobbyShuttle is created with new and filled field by field rather than added as a
			// component; lobbySpawns below works the same way.
			LobbyShuttle s = lobby.lobbyShuttles[i] = new LobbyShuttle();
			GameObject lift = Child(shuttle, "Lift", Vector3.zero);
			s.dropper = Switch(lift);
			// The dropper's single mover carries the lift to LiftDown, 10 units below; the saucer
			// and the spawn point are children of the lift, so they move down with it.
			s.dropper.movers = new[] { new UniversalSwitch.Mover { moveObject = lift, moveTarget = Child(shuttle, "LiftDown", new Vector3(0, -10, 0)) } };
			s.saucerModel = Child(lift, "Saucer", Vector3.zero);
			s.saucerModel.AddComponent<MeshRenderer>();
			s.cannonModel = Child(s.saucerModel, "Cannon", new Vector3(0, 0.3f, 0.8f));
			s.cannonModel.AddComponent<MeshRenderer>();
			s.loc = s.saucerModel.transform;
			// The spawn point sits half a unit above the lift.
			lobby.lobbySpawns[i] = new LobbySpawn { loc = Child(lift, "Spawn", new Vector3(0, 0.5f, 0)).transform };
			s.effectLoc = Child(shuttle, "Effect", new Vector3(0, 1, 0)).transform;
			s.pnlLaunch = Switch(Child(shuttle, "Panel", new Vector3(-2.5f, 0, -2)));
			s.btnLaunch = Press(shuttle, "Join", i, new Vector3(-2.5f, -1, -2));
			// Join and Unjoin share one position, and only Join starts active, so a single button
			// shows there at first; the same holds for JoinAI and UnjoinAI.
			s.btnAbort = Press(shuttle, "Unjoin", i, new Vector3(-2.5f, -1, -2));
			s.btnAbort.gameObject.SetActive(false);
			// Each shuttle's buttons have the same object names, so buttonID i is what identifies
			// which shuttle was pressed.
			s.lblLaunch = Label(shuttle, "LblLaunch" + i, new Vector3(-2.5f, -2, -2), "PLAY " + GameLobby.playerNames[i]);
			s.pnlAI = Child(shuttle, "AI", new Vector3(2.5f, 0, -2)).AddComponent<PnlAI>();
			s.btnJoinAI = Press(shuttle, "JoinAI", i, new Vector3(2.5f, -1, -2));
			s.btnUnjoinAI = Press(shuttle, "UnjoinAI", i, new Vector3(2.5f, -1, -2));
			s.btnUnjoinAI.gameObject.SetActive(false);
			// AILevel is kept in no shuttle field; it is known only by its element name and id.
			Press(shuttle, "AILevel", i, new Vector3(2.5f, 1, -2));
			s.lblAI = Label(shuttle, "LblAI" + i, new Vector3(2.5f, -2, -2), "ADD COMPUTER");
			s.doors = Child(shuttle, "Doors" + i, new Vector3(0, -0.5f, 0)).AddComponent<Animation>();
			// Child resets the local rotation, so this camera inherits the 180° turn: shuttle 2's
			// camera sits at world (10, 1, -92) and looks toward -z at its shuttle.
			GameObject cam = Child(shuttle, "Cam" + i, new Vector3(0, 1, -8));
			Camera shuttleCam = cameras.shuttleCam[i] = cam.AddComponent<Camera>();
			shuttleCam.rect = shuttleRects[i];
			// Disabled at load, so only the main and GUI cameras render until a shuttle camera is
			// turned on.
			shuttleCam.enabled = false;
			string clip = "Shuttle" + i;
			// Only shuttle 0's camera carries the AtPlayers and NotAtPlayer events, NotAtPlayer at
			// the start of its two outbound clips, so each of those fires once per move for all
			// four cameras; the other cameras have just the two outbound clips with end events.
			cam.AddComponent<Animator>().runtimeAnimatorController = i == 0
				? Clips(Clip(clip + "StartToPlayers", "AtPlayers"), Clip(clip + "ArenaToRearPlayers", "AtPlayers"), Clip(clip + "RearPlayersToArena", "RearPlayersToArena", "NotAtPlayer"), Clip(clip + "PlayersToStart", "PlayersToStart", "NotAtPlayer"))
				: Clips(Clip(clip + "RearPlayersToArena", "RearPlayersToArena"), Clip(clip + "PlayersToStart", "PlayersToStart"));
			// ShuttleCam is the component that receives those animation events.
			cam.AddComponent<ShuttleCam>();
		}

		// The main camera's menus. The players' buttons sit in the centre cross, which the shuttle cameras leave free.
		GameObject start = new GameObject("StartMenu");
		// The start menu fills the left of the top row (y 4.5, x -6 to -2), and the options menu
		// fills the right (x 2 to 6) over two rows.
		Press(start, "Start", 0, new Vector3(-6, 4.5f, 0));
		Press(start, "Options", 0, new Vector3(-4, 4.5f, 0));
		Press(start, "QuitApp", 0, new Vector3(-2, 4.5f, 0));
		GameObject options = new GameObject("OptionsMenu");
		Press(options, "CloseOptions", 0, new Vector3(2, 4.5f, 0));
		settings.btnMusic = Toggle(options, "Music", 0, new Vector3(4, 4.5f, 0), "ON", "OFF");
		settings.btnInstructions = Toggle(options, "Instructions", 0, new Vector3(6, 4.5f, 0), "ON", "OFF");
		settings.btnRealtime = Toggle(options, "Realtime", 0, new Vector3(4, 3, 0), "ON", "OFF");
		settings.btnChaotic = Toggle(options, "Chaotic", 0, new Vector3(6, 3, 0), "ON", "OFF");
		GameObject players = new GameObject("PlayersMenu");
		Press(players, "Arenas", 0, new Vector3(0, 3, 0));
		lobby.launchButton = Press(players, "ForceLaunch", 0, new Vector3(0, 0, 0));
		// ForceLaunch starts disabled.
		lobby.launchButton.disabled = true;
		Press(players, "ReturnToMenu", 0, new Vector3(0, -3, 0));
		GameObject arena = new GameObject("ArenaMenu");
		Press(arena, "ReturnToPlayers", 0, new Vector3(-6, 3, 0));
		Button teams = Toggle(arena, "TeamParty", 0, new Vector3(-4, 3, 0), "TEAMS", "FREE FOR ALL");
		// TeamParty is the only toggle with waitForCallback set and the only entry in
		// menu.buttons, and Settings holds the same button as btnTeamParty.
		teams.waitForCallback = true;
		menu.buttons = new[] { teams };
		settings.btnTeamParty = teams;
		settings.btnPowerUpParty = Toggle(arena, "PowerUpParty", 0, new Vector3(-2, 3, 0), "ON", "OFF");
		Press(arena, "Backward", 0, new Vector3(-6, 1.5f, 0));
		Press(arena, "Play", 0, new Vector3(-4, 1.5f, 0));
		Press(arena, "Forward", 0, new Vector3(-2, 1.5f, 0));
		Press(arena, "Store", 0, new Vector3(4, 1.5f, 0));
		// The arena name starts empty; the preview renderer sits one unit behind the button plane.
		lobby.lblArenaName = Label(arena, "LblArenaName", new Vector3(-4, 2.2f, 0), "");
		lobby.previewImageRenderer = Child(arena, "Preview", new Vector3(-4, -0.5f, 1)).AddComponent<MeshRenderer>();

		// The store: its menu and the map-pack store, both hidden until shown.
		store.storeMenu = new GameObject("StoreMenu");
		Press(store.storeMenu, "Cancel", 0, new Vector3(-6, -1.5f, 0));
		Press(store.storeMenu, "UnlockAllArenas", 0, new Vector3(-4, -1.5f, 0));
		Press(store.storeMenu, "OpenMapPackStore", 0, new Vector3(-2, -1.5f, 0));
		Press(store.storeMenu, "RestorePurchases", 0, new Vector3(2, -1.5f, 0));
		// The store menu is hidden only after its buttons are attached, so they start inactive
		// with it.
		store.storeMenu.SetActive(false);
		store.mapPackStore = new GameObject("MapPackStore");
		Press(store.mapPackStore, "BackwardMapPack", 0, new Vector3(-6, -3, 0));
		Press(store.mapPackStore, "BuyMapPack", 0, new Vector3(-4, -3, 0));
		Press(store.mapPackStore, "ForwardMapPack", 0, new Vector3(-2, -3, 0));
		Press(store.mapPackStore, "ReturnToLevelSelection", 0, new Vector3(2, -3, 0));
		store.lblMapPack = Label(store.mapPackStore, "LblMapPack", new Vector3(-4, -4.5f, 0), "");
		store.mapPackStore.SetActive(false);

		// Game data: skins, shuttle colours by team, the maps (0 is the random entry), and the packs that sell the locked ones.
		string[] skins = { "Classic", "Robot", "Ninja", "Pirate", "Alien", "Chef" };
		data.playerSkins = new Skin[skins.Length];
		// Each player skin gets a base material named after the skin and a second material with
		// "Head" appended, for example "Ninja" and "NinjaHead".
		for (int i = 0; i < skins.Length; i++) data.playerSkins[i] = new Skin { name = skins[i], baseSkin = new Material { name = skins[i] }, secondSkin = new Material { name = skins[i] + "Head" } };
		data.platformSkins = new Skin[4];
		// Platform skins follow the four player names, with "Saucer" and "Cannon" materials.
		for (int i = 0; i < 4; i++) data.platformSkins[i] = new Skin { name = GameLobby.playerNames[i], baseSkin = new Material { name = GameLobby.playerNames[i] + "Saucer" }, secondSkin = new Material { name = GameLobby.playerNames[i] + "Cannon" } };
		data.shuttleSkins = new ShuttleSkin[0];
		// Map marks the three unavailable entries as requiring all arenas, and the Random entry
		// loads the same scene name as The Dice.
		data.maps = new[] {
			Map("Random", "RANDOM ARENA", "The Dice", true),
			Map("TheDice", "THE DICE", "The Dice", true),
			Map("BoomSumo", "BOOM SUMO", "Boom Sumo", true),
			Map("PlateTectonics", "PLATE TECTONICS", "Plate Tectonics", true),
			Map("CrumblingFloor", "CRUMBLING FLOOR", "Crumbling Floor", true),
			Map("FallInTheHole", "FALL IN THE HOLE", "Fall In The Hole", true),
			Map("TimeBattle", "TIME BATTLE", "Time Battle", false),
			Map("Pinball", "PINBALL", "Pinball", false),
			Map("Hockey", "HOCKEY", "Hockey", false),
		};
		// The map names in each pack match the mapName of the locked entries: TimeBattle in one
		// pack, Pinball and Hockey in the other.
		store.mapPacks = new[] { Pack("Clockwork Pack", "pack_clockwork", "TimeBattle"), Pack("Arcade Pack", "pack_arcade", "Pinball", "Hockey") };
		// With no maps passed, params gives this pack an empty maps array.
		store.allArenas = Pack("All Arenas", "all_arenas");

		// Prefabs: the lobby player (the WeeOne under a tappable model), the join and leave effects, the ad controller.
		GameObject model = Host.Prefab(new GameObject("LobbyPlayer"));
		model.AddComponent<SphereCollider>().radius = 0.75f;
		GameObject wee = Child(model, "WeeOne", Vector3.zero);
		WeeOne weeOne = wee.AddComponent<WeeOne>();
		Rigidbody body = wee.AddComponent<Rigidbody>();
		body.isKinematic = true;
		// The ragdoll is a single kinematic body on the WeeOne object itself.
		weeOne.ragdollBodies = new[] { body };
		weeOne.bodyRenderers = new Renderer[] { wee.AddComponent<MeshRenderer>() };
		lobby.playerPrefab = model;
		// One spawn effect prefab and one death effect prefab each fill all four player slots.
		GameObject spawn = Host.Prefab(new GameObject("SpawnEffect")), death = Host.Prefab(new GameObject("DeathEffect"));
		effects.spawn = new[] { spawn, spawn, spawn, spawn };
		effects.death = new[] { death, death, death, death };
		GameObject adPlane = Host.Prefab(new GameObject("AdPlane"));
		adPlane.AddComponent<MeshRenderer>();
		// The ad plane and its Close child get colliders of the same thin 10 × 0.01 × 10 size at
		// the same local position.
		adPlane.AddComponent<BoxCollider>().size = new Vector3(10, 0.01f, 10);
		AdPlaneController planeController = adPlane.AddComponent<AdPlaneController>();
		planeController.closeButton = Child(adPlane, "Close", Vector3.zero);
		planeController.closeButton.AddComponent<BoxCollider>().size = new Vector3(10, 0.01f, 10);
		planeController.closeButtonTransform = planeController.closeButton.transform;
		// The ad controller prefab carries the ad library's component alongside AdController,
		// which holds the ad plane prefab.
		GameObject chartboost = Host.Prefab(new GameObject("Chartboost"));
		chartboost.AddComponent<ChartboostSDK.Chartboost>();
		chartboost.AddComponent<AdController>().adPlanePrefab = adPlane;
		lobby.chartboostPrefab = chartboost;
	}

	/// <summary>
	/// Unlike the arena's Obj, this always parents, so parent must not be null; the identity local
	/// rotation makes the child take on the parent's turn.
	/// </summary>
	static GameObject Child(GameObject parent, string name, Vector3 localPosition) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		go.transform.localRotation = Quaternion.identity;
		return go;
	}

	// A button the cameras can hit: its object is named after its element.
	static Button Press(GameObject parent, string element, int id, Vector3 localPosition) {
		GameObject go = Child(parent, element, localPosition);
		go.AddComponent<BoxCollider>();
		Button button = go.AddComponent<Button>();
		button.element = element;
		button.buttonID = id;
		return button;
	}

	/// <summary>
	/// The toggle's TextMesh sits on the button object itself and shows onText or offText.
	/// </summary>
	static Button Toggle(GameObject parent, string element, int id, Vector3 localPosition, string onText, string offText) {
		Button button = Press(parent, element, id, localPosition);
		button.toggle = true;
		button.onText = onText;
		button.offText = offText;
		button.label = button.gameObject.AddComponent<TextMesh>();
		return button;
	}

	/// <summary>
	/// The label gets its own child object at the given local position.
	/// </summary>
	static TextMesh Label(GameObject parent, string name, Vector3 localPosition, string text) {
		TextMesh label = Child(parent, name, localPosition).AddComponent<TextMesh>();
		label.text = text;
		return label;
	}

	// A switch as the inspector leaves it: every list there, empty.
	static UniversalSwitch Switch(GameObject go) {
		UniversalSwitch s = go.AddComponent<UniversalSwitch>();
		s.linkedSwitchs = new UniversalSwitch[0];
		s.movers = new UniversalSwitch.Mover[0];
		s.rotators = new UniversalSwitch.Rotator[0];
		s.pushers = new UniversalSwitch.Pusher[0];
		s.triggerObjects = new UniversalSwitch.TriggerObject[0];
		return s;
	}

	/// <summary>
	/// Each door is a root object whose audio source holds the "Doors" clip.
	/// </summary>
	static Animator Door(string name) {
		GameObject door = new GameObject(name);
		door.AddComponent<AudioSource>().clip = new AudioClip { name = "Doors" };
		return door.AddComponent<Animator>();
	}

	// A one-second clip with an event at its end and, if given, one at its start.
	static AnimationClip Clip(string name, string atEnd, string atStart = null) {
		AnimationClip clip = new AnimationClip { name = name };
		if (atStart != null) clip.AddEvent(new AnimationEvent { time = 0, functionName = atStart });
		clip.AddEvent(new AnimationEvent { time = clip.length, functionName = atEnd });
		return clip;
	}

	/// <summary>
	/// The controller lists the clips in the order given.
	/// </summary>
	static RuntimeAnimatorController Clips(params AnimationClip[] clips) {
		return new RuntimeAnimatorController { animationClips = clips };
	}

	/// <summary>
	/// requireAllArenas is always the inverse of available.
	/// </summary>
	static MapData Map(string mapName, string publicName, string sceneName, bool available) {
		return new MapData { mapName = mapName, publicName = publicName, sceneName = sceneName, available = available, requireAllArenas = !available };
	}

	// A pack with the same ad in the two screen shapes.
	static GameStore.MapPack Pack(string name, string productID, params string[] maps) {
		return new GameStore.MapPack { name = name, productID = productID, maps = maps, ads = new[] {
			new GameStore.Ad { aspect = 4f / 3f, ad = new Texture2D { name = productID + "_4x3" } },
			new GameStore.Ad { aspect = 16f / 9f, ad = new Texture2D { name = productID + "_16x9" } } } };
	}
}
