using System.Globalization;
using UnityEngine;
using Xunit;
using static World;

// The tutorial, ads between maps, analytics, music and sound, cameras and effects, run from the start on
// typed input, and the rules they rest on.
public class Extras {
	static readonly string[] humanAndCpu = { "human", "cpu" }, twoHumans = { "human", "human" };
	static int Begun() { return Host.output.FindAll(l => l == "[text] Banner: BEGIN!").Count; }
	// The scene GotoNextMap loads after the given one: the next available map, wrapping round.
	static string After(string scene) {
		int[] levels = GameLobby.ValidLevels();
		for (int i = 0; i < levels.Length; i++)
			if (GameData.gd.maps[levels[i]].sceneName == scene) return GameData.gd.maps[levels[(i + 1) % levels.Length]].sceneName;
		return null;
	}
	static void PressNext() { World.Type("key Escape", "wait 1", "tap Next", "wait 0.5"); }

	// Next with ads on shows the network interstitial, whose dismissal loads the next map; then our own ad swings
	// in and pauses the game, and a click on it goes to the lobby's store at the advertised pack.
	[Fact]
	public void AdsBetweenMapsInterstitialThenOurAdClickedToTheStore() {
		World.Match(humanAndCpu);
		string first = Application.loadedLevelName;
		AdController.instance.ourAdChance = 1;
		PressNext();
		Assert.True(Saw("[log] Chartboost interstitial shown at Default"));
		Assert.Equal(After(first), Application.loadedLevelName);
		World.Until(() => Begun() == 2, 5);
		PressNext();
		World.Type("wait 1");
		GameObject plane = GameObject.Find("AdPlane(Clone)");
		Assert.Equal(new Vector3(0, 110, 0), plane.transform.position);
		Assert.True(GamePrime.instance.gamePaused && Time.timeScale == 0);
		GameStore.MapPack pack = GameStore.gs.mapPacks[AdController.clickedAd];
		Assert.Equal(pack.productID + "_4x3", plane.renderer.material.mainTexture.name);
		World.Type("tap AdPlane(Clone)", "wait 0.5");
		Assert.Equal("__GameLobby", Application.loadedLevelName);
		Assert.Contains(GA.events, e => e.eventName == "Purchase:AdClick:" + pack.name);
		Assert.True(Saw("[text] LblMapPack: " + pack.name) && GameStore.gs.mapPackStore.activeSelf);
		NoErrors();
	}

	// Closing our ad unpauses and loads the next map; with ads off, Next loads it with no ad at all.
	[Fact]
	public void OurAdClosesToTheNextMapAndNoAdShowsWithAdsOff() {
		World.Match(humanAndCpu);
		string first = Application.loadedLevelName;
		AdController.instance.ourAdChance = 1;
		AdController.instance.SetupInterstitial();
		PressNext();
		World.Type("wait 1", "tap Close", "wait 1");
		Assert.Equal(After(first), Application.loadedLevelName);
		Assert.True(Time.timeScale == 1 && !GameObject.Find("AdPlane(Clone)"));
		Assert.False(Saw("[log] Chartboost interstitial shown at Default"));
		GameLobby.showAds = false;
		World.Until(() => Begun() == 2, 5);
		PressNext();
		Assert.Equal(After(After(first)), Application.loadedLevelName);
		Assert.False(Saw("[log] Chartboost interstitial shown at Default") || GameObject.Find("AdPlane(Clone)"));
		NoErrors();
	}

	// With Instructions on, the human's hint screen leads through the turn: touch and drag, aim and fire, tap to
	// explode; the hints ride on the cannon and go dark when the turn ends. The CPU's screen is kept but hidden.
	[Fact]
	public void TutorialHintsLeadTheHumanThroughATurn() {
		World.Match(humanAndCpu);
		World.Until(() => TurnPlayer() == 0, 30);
		TutorialController t = Tutorial.instance.tutorialControllers[0];
		Assert.True(Saw("[text] Hint RED: READY: TOUCH AND DRAG") && t.pullBack.activeSelf);
		Assert.Equal(GameLobby.playerColors[0], t.screen.material.color);
		Assert.Equal(P(0).cannonModel.transform, t.tutorialAnimations.transform.parent);
		Aim(0, P(1).transform.position);
		Assert.True(Saw("[text] Hint RED: AIM: DRAG LEFT AND RIGHT") && t.rotate.activeSelf && !t.pullBack.activeSelf);
		World.Type("wait 2");
		Assert.True(Saw("[text] Hint RED: FIRE: RELEASE TOUCH"));
		World.Type("release");
		Assert.True(Saw("[text] Hint RED: TAP TO EXPLODE!") && t.tap.activeSelf && !t.rotate.activeSelf);
		World.Type("wait 0.2", "tap Ground");
		Assert.False(t.tap.activeSelf);
		World.Until(() => TurnPlayer() == 1, 10);
		Assert.Equal(GameLobby.disabledPlayerColors[0], t.screen.material.color);
		Assert.False(Tutorial.instance.tutorialControllers[1].gameObject.activeSelf || Tutorial.instance.tutorialControllers[1].tutorialAnimations.activeSelf);
		NoErrors();
	}

	[Fact]
	public void InstructionsOffShowNoHints() {
		World.Match(humanAndCpu, "tap Instructions");
		World.Until(() => TurnPlayer() == 0, 30);
		Aim(0, P(1).transform.position);
		World.Type("release");
		Assert.True(Tutorial.instance == null && !GameObject.Find("Tutorial"));
		Assert.DoesNotContain(Host.output, l => l.StartsWith("[text] Hint"));
		NoErrors();
	}

	// Analytics from the lobby's start through the launch and the first turn to a death and the win.
	[Fact]
	public void AnalyticsTrackLobbyLaunchFirstTurnDeathAndWin() {
		World.Match(humanAndCpu);
		int first = WaitTurn();
		string[] names = GA.events.ConvertAll(e => e.eventName).ToArray();
		Assert.Equal(new[] { "Started", "Players:Skin:0", "Settings:Realtime:False", "Settings:Evil_Crates:False", "Players:Count:1", "FirstTurn:" + first }, names);
		Fall(1);
		Vector3 hole = P(1).transform.position;
		World.Until(() => GamePrime.instance.gameWon, 5);
		GA_Event death = GA.events.Find(e => e.eventName == "Death:1");
		Assert.True(Vector3.Distance(hole, death.position.Value) < 1);
		Assert.Contains(GA.events, e => e.eventName == "Plane:Evil" && e.value == 0);
		Assert.Contains(GA.events, e => e.eventName == "Plane:Normal" && e.value == GamePrime.instance.powerUpPrime.normalCount);
		Assert.Equal("Winner:0", GA.events[GA.events.Count - 1].eventName);
		NoErrors();
	}

	[Fact]
	public void UntrackedMatchSendsNoDeathOrWin() {
		World.Match(humanAndCpu);
		GameLobby.trackEvents = false;
		int before = GA.events.Count;
		Fall(1);
		World.Until(() => GamePrime.instance.gameWon, 5);
		Assert.True(GameLobby.players[1].dead && GA.events.Count == before);
	}

	// The lobby music plays and fades out at the launch; the match music starts after its delay, pauses with the
	// pause menu and plays again on Resume.
	[Fact]
	public void MusicPlaysFadesAtLaunchAndPausesWithTheGame() {
		World.Start();
		UnityEngine.Random.seed = 1;
		Host.Start("Menu");
		Host.Run(1.2f);
		World.Type("tap Start", "wait 3", "tap Shuttle0/Join", "tap Shuttle1/JoinAI", "tap Arenas", "wait 1.2");
		Assert.True(Saw("[sound] LobbyMusic"));
		AudioSource lobbyMusic = GameLobby.instance.musicBox.audioSource;
		World.Type("tap Play", "wait 0.5");
		Assert.InRange(lobbyMusic.volume, 0.01f, 0.9f);
		World.Until(() => Saw("[text] Banner: BEGIN!"), 10);
		World.Type("wait 2");
		Assert.True(Saw("[sound] Music") && GamePrime.instance.musicBox.audioSource.volume == 1);
		World.Type("key Escape", "wait 1");
		Assert.True(Saw("[sound paused] Music") && !GamePrime.instance.musicBox.audioSource.isPlaying);
		World.Type("tap Resume");
		Assert.True(GamePrime.instance.musicBox.audioSource.isPlaying);
		NoErrors();
	}

	// Music turned on again in the lobby plays at once; off, the match has no music and nothing to pause. Sounds play by
	// name from the shipped clips; an unknown name is reported.
	[Fact]
	public void MusicOffMeansNoMusicAndSoundsPlayByName() {
		World.Match(humanAndCpu, "tap Music", "tap Music", "tap Music");
		Assert.Equal(2, Host.output.FindAll(l => l == "[sound] LobbyMusic").Count);
		World.Type("wait 2", "key Escape", "wait 1");
		Assert.False(Saw("[sound] Music") || Saw("[sound paused] Music") || GamePrime.instance.musicBox.audioSource.enabled);
		GamePrime.instance.utility.PlaySound("Win", 1);
		GamePrime.instance.utility.PlaySound("Nothing", 1);
		Assert.True(Saw("[sound] sfx_Win") && Saw("[error] There was no sound clip found that matched the name Nothing!"));
	}

	// The match fades in under its banners; the turn's timer arc shrinks from the turn's progress; a ball in
	// flight casts its shadow on the ground; the blast leaves an effect that destroys itself after its duration.
	[Fact]
	public void MatchFadesInWithBannersTurnArcBallShadowAndBlastEffect() {
		World.Match(twoHumans);
		Assert.True(Saw("[text] Banner: GET READY ") && Saw("[animator] Banner: Started"));
		Assert.Equal(0, GamePrime.instance.cameraAnimate.blackScreen.color.a);
		int s = WaitTurn();
		World.Type("wait 1");
		BuildCircleMesh arc = P(s).turnIndicator.circle;
		Mesh ring = arc.GetComponent<MeshFilter>().mesh;
		int early = ring.vertices.Length;
		World.Type("wait 4");
		Assert.InRange(arc.startAngle, 176f, 184f);
		float a = arc.startAngle * Mathf.Deg2Rad;
		Assert.True(Vector3.Distance(new Vector3(Mathf.Sin(a), 0, Mathf.Cos(a)) * arc.radius, ring.vertices[1]) < 0.01f && ring.vertices.Length < early);
		Aim(s, P(1 - s).transform.position);
		World.Type("release", "wait 0.1");
		// The muzzle flash is turned 90 degrees about Y.
		Assert.Equal(90, GameObject.Find("CannonFire(Clone)").transform.eulerAngles.y, 1);
		Transform shadow = P(s).myCurrentCannonBall.shadowWidget.transform.Find("Shadow");
		Assert.Equal(0.5f, shadow.position.y, 3);
		Assert.Equal(0.4f, shadow.renderer.material.color.a, 3);
		World.Type("tap Ground");
		GameObject poof = GameObject.Find("Poof(Clone)");
		Assert.NotNull(poof);
		World.Type("wait 1.9");
		Assert.True(poof);
		World.Type("wait 0.2");
		Assert.False(poof);
		NoErrors();
	}

	// The small effect scripts no start scene carries, built in a running match: the fly camera, turners, the particle
	// layer, the map's fog and a map spawned with its lightmaps.
	[Fact]
	public void SmallEffectScriptsWorkInAMatch() {
		World.Match(humanAndCpu);
		Transform fly = null, rotor = null, swing = null, eye = null, layer = null;
		Texture2D lightmap = new Texture2D();
		Host.Build(() => {
			fly = new GameObject("FlyCam").AddComponent<FlyCamera>().transform;
			rotor = new GameObject("Rotor").AddComponent<SimpleRotate>().transform;
			rotor.GetComponent<SimpleRotate>().speed = 90;
			swing = new GameObject("Swing").AddComponent<SimpleOscillate>().transform;
			eye = new GameObject("Eye").transform;
			eye.position = new Vector3(10, 0, 0);
			eye.gameObject.AddComponent<SimpleLookat>().target = P(0).transform;
			layer = new GameObject("Layer").transform;
			layer.parent = new GameObject("Clouds").transform;
			layer.parent.position = new Vector3(0, 20, 0);
			layer.gameObject.AddComponent<ParticleLayer>().layerhieght = 50;
			MapRenderSettings fog = new GameObject("Fog").AddComponent<MapRenderSettings>();
			fog.fogColour = Color.red;
			fog.fogMode = FogMode.Linear;
		});
		GamePrime.instance.lightmapInfo = new[] { new LightmapInfo { name = GameLobby.loadMapName, lightmapTextures = new[] { lightmap } } };
		GamePrime.instance.SpawnMap(Host.Prefab(new GameObject("Map")));
		Input.SetKey(KeyCode.LeftShift, true);
		Input.SetAxis("FlyCam Vertical", 1);
		World.Type("wait 1");
		Assert.InRange(fly.position.z, 29.5f, 30.5f);
		Input.SetKey(KeyCode.LeftShift, false);
		Input.SetAxis("FlyCam Vertical", 0);
		Input.SetAxis("FlyCam Mouse X", 1);
		World.Type("wait 1");
		Assert.InRange(fly.eulerAngles.y, 88f, 92f);
		Assert.InRange(Quaternion.Angle(Quaternion.Euler(0, -180, 0), rotor.rotation), 0f, 2f);
		Assert.Equal(Mathf.PingPong(Time.time * 5, 15), swing.localEulerAngles.z, 1);
		Assert.InRange(Vector3.Angle(eye.forward, P(0).transform.position - eye.position), 0f, 0.1f);
		Assert.Equal(new Vector3(0, 70, 0), layer.position);
		Assert.True(RenderSettings.fog && RenderSettings.fogMode == FogMode.Linear && RenderSettings.fogStartDistance == 135 && RenderSettings.fogColor.Equals(Color.red));
		Assert.True(LightmapSettings.lightmaps[0].lightmapFar == lightmap && GameObject.Find("GamePrime/Map(Clone)"));
		NoErrors();
	}
}
