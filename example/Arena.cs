// The arena scene every map's scene name loads: the "GamePrime" object with its prefabs and inspector values, the
// cameras and HUD, menus, banner, spawns, ground, a wall and the death zone around the ground. Map mechanics are not
// built here. The camera looks straight down from 140 units (the ads between maps swing in 30 units below it); the
// HUD lies 10 units in front of it, so presses on the HUD are ray-cast from the main camera like presses in the arena.
using UnityEngine;

public static partial class Scenes {
	static void Arena() {
		ArenaKit.Build();
	}

	static class ArenaKit {
		static readonly int map = LayerMask.NameToLayer("Map"), player = LayerMask.NameToLayer("Player"), holes = LayerMask.NameToLayer("Holes"),
			ball = LayerMask.NameToLayer("CannonBall"), crate = LayerMask.NameToLayer("PowerUp"), hudLayer = LayerMask.NameToLayer("Hud");
		const float hudDistance = 10;

		static GameObject Obj(string name, Transform parent, Vector3 localPosition) {
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = localPosition;
			return go;
		}
		static GameObject Prefab(string name) { return Host.Prefab(new GameObject(name)); }
		static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }
		static BoxCollider Box(GameObject go, Vector3 size, bool trigger) {
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			box.isTrigger = trigger;
			return box;
		}
		static SphereCollider Sphere(GameObject go, float radius, bool trigger) {
			SphereCollider sphere = go.AddComponent<SphereCollider>();
			sphere.radius = radius;
			sphere.isTrigger = trigger;
			return sphere;
		}
		static DisplayScreen Screen(string name, Transform parent) {
			GameObject go = Obj(name, parent, Vector3.zero);
			go.AddComponent<TextMesh>();
			return go.AddComponent<DisplayScreen>();
		}
		static AudioClip Clip(string name) { return new AudioClip { name = name }; }
		static Button MenuButton(string element, Transform parent, Vector3 localPosition, bool disabled) {
			GameObject go = Obj(element, parent, localPosition);
			go.layer = hudLayer;
			Box(go, new Vector3(1.8f, 0.2f, 0.8f), false);
			Button b = go.AddComponent<Button>();
			b.element = element;
			b.disabled = disabled;
			return b;
		}

		public static void Build() {
			// Cameras: the main camera shakes under the CameraAnimate rig; the HUD camera keeps the same view.
			GameObject rig = Obj("CameraRig", null, Vector3.zero);
			GameObject mainCamera = Obj("Main Camera", rig.transform, new Vector3(0, 140, 0));
			mainCamera.tag = "MainCamera";
			mainCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
			Add<Camera>(mainCamera);
			Add<CameraShake>(mainCamera);
			Add<AudioListener>(mainCamera);
			CameraAnimate cameraAnimate = Add<CameraAnimate>(rig);
			cameraAnimate.blackScreen = Add<GUITexture>(rig);
			// The ultra win moves the main camera to the winner.
			Add<CameraManager>(rig).mainCam = mainCamera.camera;
			GameObject hudCameraObject = Obj("HUD Camera", null, mainCamera.transform.position);
			hudCameraObject.transform.rotation = mainCamera.transform.rotation;
			Camera hudCamera = Add<Camera>(hudCameraObject);
			hudCamera.depth = 1;
			GameObject hudLoc = Obj("HudLoc", null, mainCamera.transform.position - Vector3.up * hudDistance);

			// The arena: ground, a wall the aim line bounces off, spawns, the crate drop area and the death zone.
			GameObject ground = Obj("Ground", null, new Vector3(0, -1, 0));
			ground.tag = "ground"; ground.layer = map;
			Box(ground, new Vector3(80, 2, 60), false);
			GameObject wall = Obj("Wall", null, new Vector3(0, 1, 27));
			wall.tag = "Map"; wall.layer = map;
			Box(wall, new Vector3(30, 4, 1), false);
			Vector3[] spawnPoints = { new Vector3(-25, 0.5f, 15), new Vector3(25, 0.5f, -15), new Vector3(-25, 0.5f, -15), new Vector3(25, 0.5f, 15) };
			for (int i = 0; i < 4; i++) {
				GameObject spawn = Obj("Spawn" + i, null, spawnPoints[i]);
				spawn.tag = "SmartSpawn";
				spawn.transform.rotation = Quaternion.LookRotation(new Vector3(-spawnPoints[i].x, 0, -spawnPoints[i].z));
				Sphere(spawn, 2, true);
				SmartSpawn smartSpawn = Add<SmartSpawn>(spawn);
				smartSpawn.id = i; smartSpawn.team = i;
				Obj("DropZone", spawn.transform, Vector3.zero);
			}
			Obj("PowerUpSpawn", null, new Vector3(30, 1, 20)).tag = "PowerUpSpawn";
			// Where a CPU player teleports itself out of danger.
			Obj("SafeSpot", null, new Vector3(0, 1, 0)).tag = "SafeSpot";
			// The project's layer matrix: the teleport shot meets only the map and the death strips beyond its edges, and the
			// saucer's hull does not claim crates.
			for (int l = 0; l < 32; l++) if (l != map && l != holes) Physics.IgnoreLayerCollision(LayerMask.NameToLayer("OnlyCollideMap"), l);
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), crate);
			GameObject death = Obj("DeathZone", null, Vector3.zero);
			DeathController deathController = Add<DeathController>(death);
			Add<Utility>(death);
			Vector3[,] strips = { { new Vector3(0, 0, 35), new Vector3(100, 10, 10) }, { new Vector3(0, 0, -35), new Vector3(100, 10, 10) },
				{ new Vector3(45, 0, 0), new Vector3(10, 10, 60) }, { new Vector3(-45, 0, 0), new Vector3(10, 10, 60) } };
			for (int i = 0; i < 4; i++) {
				// The death strips are also the holes the CPU players push their rivals toward.
				GameObject strip = Obj("Hole" + i, death.transform, strips[i, 0]);
				strip.tag = "Holes"; strip.layer = holes;
				Box(strip, strips[i, 1], true);
				Add<DetectDeath>(strip).deathController = deathController;
			}

			// GamePrime first, so its Start spawns the players before HudPrime.Start sets up their HUDs.
			GameObject primeObject = new GameObject("GamePrime");
			GamePrime gamePrime = Add<GamePrime>(primeObject);
			HudPrime hudPrime = Add<HudPrime>(primeObject);
			PowerUpPrime powerUpPrime = Add<PowerUpPrime>(primeObject);
			Add<MousePrime>(primeObject);
			Add<TouchPrime>(primeObject);
			Add<AIControllerPrime>(primeObject);
			Add<Utility>(primeObject);
			MenuController menuController = Add<MenuController>(primeObject);
			Add<AudioSource>(primeObject);

			GameObject poof = Prefab("Poof");
			Add<DurationDestroy>(poof).durationUntilDestroy = 2;
			GameObject effects = Prefab("Effects");
			Effects fx = Add<Effects>(effects);
			fx.death = new[] { poof, poof, poof, poof }; fx.spawn = new[] { poof, poof, poof, poof };
			fx.cratePoof = poof; fx.detonation = poof; fx.detonationSound = Clip("Detonation");
			GameObject randomAudio = Prefab("Audio");
			Add<AudioSource>(randomAudio);
			GameObject music = Obj("Music", null, Vector3.zero);
			Add<AudioSource>(music).clip = Clip("Music");
			GameObject inputBlock = Obj("InputBlock", null, Vector3.zero);

			gamePrime.playerPrefab = PlayerPrefab();
			gamePrime.aiBrain = AIBrain();
			gamePrime.tutorial = Hints();
			gamePrime.inputBlock = inputBlock;
			gamePrime.hudCamera = hudCamera;
			gamePrime.randomAudio = new GameObject[4];
			gamePrime.randomAudioPrefab = randomAudio;
			gamePrime.musicBox = Add<MusicBox>(music);
			gamePrime.effectsPrefab = effects;
			gamePrime.lightmapInfo = new LightmapInfo[0];

			PowerUps(powerUpPrime);
			Huds(hudPrime, hudCamera, hudLoc, menuController);

			GameObject banner = Obj("Banner", null, hudLoc.transform.position);
			Add<TextMesh>(banner);
			FlyingText flyingText = Add<FlyingText>(banner);
			flyingText.displayScreen = Add<DisplayScreen>(banner);
			flyingText.animator = Add<Animator>(banner);
		}

		// The player: the "PlayerPhysics" body with its turret and timer ring, the model that follows it, and the
		// "PlayerTouch" area a press aims from. The body starts touching the ground, so it lands as soon as it wakes.
		static GameObject PlayerPrefab() {
			GameObject root = Prefab("Player");
			GameObject body = Obj("PlayerPhysics", root.transform, Vector3.zero);
			body.tag = "Player"; body.layer = player;
			Sphere(body, 1, false);
			Rigidbody rb = Add<Rigidbody>(body);
			rb.mass = 10; rb.drag = 2; rb.isKinematic = true;
			Add<Utility>(body);
			Add<AudioSource>(body);
			PlayerController pc = Add<PlayerController>(body);
			GameObject turret = Obj("Turret", body.transform, new Vector3(0, 0.5f, 0));
			pc.turret = turret.transform;
			pc.cannonTip = Obj("CannonTip", turret.transform, new Vector3(0, 0, 2)).transform;
			pc.cannonModel = Obj("Cannon", turret.transform, Vector3.zero);
			Add<MeshRenderer>(pc.cannonModel);
			GameObject indicator = Obj("Indicator", body.transform, Vector3.zero);
			Add<MeshFilter>(indicator);
			Add<MeshRenderer>(indicator);
			Add<TurnIndicator>(indicator).circle = Add<BuildCircleMesh>(indicator);
			pc.playerIndicator = indicator;
			GameObject waypoint = Obj("CameraWaypoint", body.transform, new Vector3(0, 15, -15));
			waypoint.transform.rotation = Quaternion.Euler(45, 0, 0);
			pc.cameraWaypoint = waypoint.transform;
			GameObject model = Obj("BoatModel", root.transform, Vector3.zero);
			pc.boatModel = model.transform;
			pc.saucerModel = Obj("Saucer", model.transform, Vector3.zero);
			Add<MeshRenderer>(pc.saucerModel);
			GameObject wee = Wee(Obj("WeeOne", model.transform, new Vector3(0, 1, 0)));
			pc.weeOne = wee.GetComponent<WeeOne>();
			pc.weeOne.weeClone = Wee(Prefab("WeeOne"));
			Sphere(Obj("PlayerTouch", root.transform, Vector3.zero), 2.5f, true);
			// The hull: the child collider a hair dryer pushes the body through.
			GameObject hull = Obj("Hull", body.transform, Vector3.zero);
			hull.tag = "PlayerModel"; hull.layer = LayerMask.NameToLayer("Ignore Raycast");
			Sphere(hull, 0.5f, true);

			pc.mySmartBall = Ball();
			GameObject shown = Prefab("Projectile");
			Add<Animation>(Obj("Model", shown.transform, Vector3.zero));
			pc.projectiles = new GameObject[10];
			for (int i = 1; i < 10; i++) pc.projectiles[i] = shown;
			pc.aimLines = new[] { new Material(), new Material(), new Material(), new Material() };
			GameObject aimPoint = Prefab("AimPoint");
			Add<MeshRenderer>(aimPoint);
			pc.aimPointPrefab = aimPoint;
			pc.immovablePrefab = Prefab("Shield");
			Add<SpringJoint>(pc.anchorHookPrefab = Prefab("AnchorHook"));
			pc.soundEffects = new SoundEffects { takeHit = Clip("TakeHit"), immovable = Clip("Shield"), rotation = Clip("Turret") };
			pc.aimLineMask = 1 << map;
			pc.aimPointMask = 1 << map;
			pc.teleportLayer = 1 << player;
			pc.grappleLayer = (1 << map) | (1 << player) | (1 << crate);
			pc.grappleForce = 50;
			// The inspector's turn length: ten seconds a shot.
			pc.shotTimer = 10;
			return root;
		}

		static GameObject Wee(GameObject wee) {
			WeeOne weeOne = Add<WeeOne>(wee);
			weeOne.weeAnimation = Add<Animation>(wee);
			for (int i = 0; i < 8; i++) {
				Rigidbody part = Add<Rigidbody>(Obj("Body" + i, wee.transform, Vector3.zero));
				part.isKinematic = true;
				weeOne.ragdollBodies[i] = part;
			}
			return wee;
		}

		// The cannonball and its loadouts by power-up id: 0 plain, 1 magnet, 2 giant cannonball, 4 teleport,
		// 6 plunger, 8 hair dryer; the others fire a plain ball.
		static GameObject Ball() {
			GameObject root = Prefab("SmartBall");
			root.tag = "CannonBall"; root.layer = ball;
			Sphere(root, 0.5f, false);
			Add<Rigidbody>(root);
			Add<Utility>(root);
			SmartBall sb = Add<SmartBall>(root);
			sb.bombModel = Obj("Bomb", root.transform, Vector3.zero);
			sb.shadowWidget = Obj("ShadowWidget", root.transform, Vector3.zero);
			Add<ShadowWidget>(sb.shadowWidget).shadowMask = 1 << map;
			Add<MeshRenderer>(Obj("Shadow", sb.shadowWidget.transform, Vector3.zero));
			sb.explosiveLayer = ~0;
			sb.breakLayer = 1 << map;
			// Twice the plain ball, clear of the shooter's own saucer.
			sb.giantCannonballScale = 1;
			sb.giantCannonballPhysics = new PhysicMaterial();
			GameObject model = Prefab("SpecialModel");
			GameObject magnet = Prefab("Magnet");
			GameObject field = Obj("MagnetField", magnet.transform, Vector3.zero);
			Sphere(field, 10, true);
			Add<Utility>(field);
			Add<Magnet>(field);
			GameObject hook = Prefab("Hook");
			Add<SpringJoint>(hook).spring = 0;
			Add<LineRenderer>(hook);
			GrapplingHook grapplingHook = Add<GrapplingHook>(hook);
			grapplingHook.sqrRangeToDestroy = 4; grapplingHook.projectileSpeed = 50;
			GameObject dryer = Prefab("Hairdryer");
			Box(dryer, new Vector3(3, 2, 10), true).center = new Vector3(0, 0, 6);
			Add<Hairdryer>(dryer).pushDirection = new Vector3(0, 0, 500);
			sb.smartBalls = new SmartBallClass[10];
			for (int i = 0; i < 10; i++) sb.smartBalls[i] = new SmartBallClass { special = "", radius = 10, detonates = true, power = 30000 };
			sb.smartBalls[1] = new SmartBallClass { special = "Magnet", radius = 10, detonates = true, power = 1, bombPackage = magnet, projectile = model };
			sb.smartBalls[2] = new SmartBallClass { special = "GiantCannonball", radius = 3, detonates = true, power = 5, projectile = model };
			sb.smartBalls[4] = new SmartBallClass { special = "Teleport", radius = 5, detonates = true, power = 1, projectile = model };
			sb.smartBalls[6] = new SmartBallClass { special = "Grappling", radius = 1, detonates = true, power = 1, bombPackage = hook };
			sb.smartBalls[8] = new SmartBallClass { special = "Hairdryer", radius = 1, detonates = true, power = 1, bombPackage = dryer };
			return root;
		}

		static GameObject AIBrain() {
			GameObject brain = Prefab("AIBrain");
			AIController ai = Add<AIController>(brain);
			ai.aiVariables = new AIController.AIVariables[10];
			for (int i = 0; i < ai.aiVariables.Length; i++) ai.aiVariables[i] = new AIController.AIVariables();
			ai.lineOfSightCheck = 1 << map;
			ai.holeLayer = 1 << holes;
			ai.mapCheck = 1 << map;
			return brain;
		}

		// The hint screens, one prefab a player; the scene's Tutorial turns on when Instructions is on.
		static GameObject Hints() {
			GameObject go = Obj("Tutorial", null, Vector3.zero);
			Tutorial tutorial = Add<Tutorial>(go);
			tutorial.displayScreens = new GameObject[0];
			for (int p = 0; p < 4; p++) {
				GameObject prefab = Prefab("TutorialController");
				TutorialController tc = Add<TutorialController>(prefab);
				tc.displayScreen = Screen("Hint " + GameLobby.playerNames[p], prefab.transform);
				tc.screen = Add<MeshRenderer>(Obj("Screen", prefab.transform, Vector3.zero));
				tc.tutorialAnimations = Obj("Hints", prefab.transform, Vector3.zero);
				tc.pullBack = Obj("PullBack", tc.tutorialAnimations.transform, Vector3.zero);
				tc.rotate = Obj("Rotate", tc.tutorialAnimations.transform, Vector3.zero);
				tc.tap = Obj("Tap", tc.tutorialAnimations.transform, Vector3.zero);
				tc.pullBack.SetActive(false); tc.rotate.SetActive(false); tc.tap.SetActive(false);
				tutorial.tutorialControllerPrefabs[p] = prefab;
			}
			go.SetActive(false);
			return go;
		}

		// The crate tables, the crate, the plane that carries it and the meteor of the rain of fire.
		static void PowerUps(PowerUpPrime prime) {
			string[] names = { "MAGNET", "BOWLINGBALL", "TELEPORT", "PLUNGER", "PROPELLER" };
			int[] ids = { 1, 2, 4, 6, 8 };
			prime.powerUpController = new PowerUpPrime.PowerUpController[ids.Length];
			for (int i = 0; i < ids.Length; i++) prime.powerUpController[i] = new PowerUpPrime.PowerUpController { name = names[i], percentage = 0.2f, powerUpValue = ids[i] };
			prime.powerUpControllerBad = new[] {
				new PowerUpPrime.PowerUpController { name = "EARTHQUAKE", percentage = 0.34f, powerUpValue = 5, instantTrigger = true },
				new PowerUpPrime.PowerUpController { name = "RAINOFFIRE", percentage = 0.33f, powerUpValue = 7, instantTrigger = true },
				new PowerUpPrime.PowerUpController { name = "SHOCKWAVE", percentage = 0.33f, powerUpValue = 9, instantTrigger = true } };
			GameObject crateObject = Prefab("PowerUp");
			crateObject.tag = "PowerUp"; crateObject.layer = crate;
			Box(crateObject, new Vector3(2, 2, 2), false);
			Rigidbody crateBody = Add<Rigidbody>(crateObject);
			crateBody.isKinematic = true;
			// No gravity here: the crate leaves the plane (65 units up) falling, and its drag brings it to rest on the ground.
			crateBody.drag = 2; crateBody.velocity = new Vector3(0, -129, 0);
			Add<Utility>(crateObject);
			Add<AudioSource>(crateObject);
			PowerUp powerUp = Add<PowerUp>(crateObject);
			powerUp.crate = Prefab("Crate");
			powerUp.nuke = Prefab("Nuke");
			powerUp.powerUpSounds = new SmartBallSounds();
			prime.powerUp = crateObject;
			GameObject plane = Prefab("Plane");
			PowerUpBomber bomber = Add<PowerUpBomber>(plane);
			bomber.planeModel = Obj("PlaneModel", plane.transform, Vector3.zero);
			Add<MeshRenderer>(bomber.planeModel);
			Add<AudioSource>(bomber.planeModel);
			bomber.badPlaneTexture = new Texture2D();
			prime.powerUpPlane = plane;
			GameObject meteor = Prefab("Meteor");
			Sphere(meteor, 1, false);
			Add<Rigidbody>(meteor);
			Add<Utility>(meteor);
			Add<Meteor>(meteor).explosionSound = Clip("MeteorStrike");
			prime.meteor = meteor;
		}

		// HUD prefabs with three holsters each, the scoreboards, and the pause and continue menus sliding in from the sides.
		static void Huds(HudPrime hudPrime, Camera hudCamera, GameObject hudLoc, MenuController menuController) {
			hudPrime.hudCamera = hudCamera;
			hudPrime.hudloc = hudLoc;
			hudPrime.menuController = menuController;
			hudPrime.huds = new[] { new HudPrime.Hud(), new HudPrime.Hud(), new HudPrime.Hud(), new HudPrime.Hud() };
			hudPrime.hudObject = new GameObject[4];
			hudPrime.scoreBoardObject = new GameObject[4];
			GameObject widget = Prefab("PowerUpWidget");
			Sphere(widget, 0.3f, true);
			PowerUpWidget powerUpWidget = Add<PowerUpWidget>(widget);
			powerUpWidget.bubble = Obj("Bubble", widget.transform, Vector3.zero);
			for (int p = 0; p < 4; p++) {
				string name = GameLobby.playerNames[p];
				GameObject hud = Prefab("Hud");
				Add<Utility>(hud);
				Add<AudioSource>(hud);
				HudController hc = Add<HudController>(hud);
				hc.powerUpSpawn = Obj("PowerUpSpawn", hud.transform, Vector3.zero).transform;
				hc.tapHand = Obj("TapHand", hud.transform, Vector3.zero);
				hc.powerUpModels = new GameObject[10];
				for (int i = 1; i < 10; i++) hc.powerUpModels[i] = widget;
				hc.displayScreens = new Renderer[3];
				for (int h = 0; h < 3; h++) {
					// Each HUD's local (-x, -z) quarter faces into the screen from its corner.
					GameObject panel = Obj("Panel" + h, hud.transform, new Vector3(-1.2f - 1.2f * h, 0, -1.2f));
					GameObject holsterObject = Obj("Holster" + h, panel.transform, Vector3.zero);
					holsterObject.layer = hudLayer;
					Sphere(holsterObject, 0.5f, false);
					Holster holster = Add<Holster>(holsterObject);
					holster.holsterID = h;
					holster.screen = Obj("Screen", holsterObject.transform, Vector3.zero);
					hc.displayScreens[h] = Add<MeshRenderer>(holster.screen);
					holster.lblPowerup = Screen(name + " holster " + h, holsterObject.transform);
					hc.holsters[h] = holster;
				}
				hudPrime.hudObject[p] = hud;
				GameObject board = Prefab("ScoreBoard");
				ScoreBoard scoreBoard = Add<ScoreBoard>(board);
				scoreBoard.screen = Add<MeshRenderer>(board);
				scoreBoard.lblName = Add<TextMesh>(Obj(name + " score", board.transform, Vector3.zero));
				scoreBoard.winMarks = new[] { Obj("Win0", board.transform, Vector3.zero), Obj("Win1", board.transform, Vector3.zero) };
				hudPrime.scoreBoardObject[p] = board;
			}

			// The menus wait beyond the screen's left and right edges, where HudPrime puts them, and slide 6 units in.
			Vector3 left = hudCamera.ViewportToWorldPoint(new Vector3(0, 0.5f, hudDistance));
			Vector3 right = hudCamera.ViewportToWorldPoint(new Vector3(1, 0.5f, hudDistance));
			GameObject pauseMenu = Obj("PauseMenu", null, left + new Vector3(-3.5f, 0, 0));
			hudPrime.pauseMenu = pauseMenu;
			hudPrime.menuSwitch = Slide(pauseMenu, Obj("PauseMenuIn", null, left + new Vector3(2.5f, 0, 0)));
			string[] menu = { "Resume", "Reset", "Next", "Quit" };
			hudPrime.menuButtons = new Button[menu.Length];
			for (int i = 0; i < menu.Length; i++) hudPrime.menuButtons[i] = MenuButton(menu[i], pauseMenu.transform, new Vector3(0, 0, 1.5f - i), true);
			GameObject continueMenu = Obj("ContinueMenu", null, right + new Vector3(2, 0, 0));
			hudPrime.continueMenu = continueMenu;
			hudPrime.continueSwitch = Slide(continueMenu, Obj("ContinueMenuIn", null, right + new Vector3(-4, 0, 0)));
			hudPrime.continueButtons = new[] { MenuButton("NextRound", continueMenu.transform, new Vector3(0, 0, 0.5f), true), MenuButton("Quit", continueMenu.transform, new Vector3(0, 0, -0.5f), true) };
			hudPrime.pauseButton = MenuButton("PauseButton", null, left + new Vector3(1.75f, 0, 0), false).gameObject;
		}

		static UniversalSwitch Slide(GameObject menu, GameObject target) {
			UniversalSwitch s = Switch(menu);
			s.movers = new[] { new UniversalSwitch.Mover { name = menu.name, moveObject = menu, moveTarget = target, duration = 0.5f } };
			return s;
		}
	}
}
