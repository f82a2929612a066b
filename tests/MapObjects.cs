using System.Globalization;
using UnityEngine;
using Xunit;
using static World;

// The map objects are built inside a running match of the start's arena scene and driven by the game's own
// turns, shots, blasts and contacts; then the rules those mechanics rest on.
public class MapObjects {
	// Two humans; returns the player whose turn it is.
	static int Match() {
		World.Match(new[] { "human", "human" });
		return WaitTurn();
	}
	static GameObject Obj(string name, Vector3 at, Transform parent = null, string tag = "Untagged") {
		GameObject go = new GameObject(name) { tag = tag };
		go.transform.parent = parent;
		go.transform.position = at;
		return go;
	}
	// A map part: the script with a box collider, a Utility and an audio source.
	static T Box<T>(GameObject go, Vector3 size, bool trigger) where T : MonoBehaviour {
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		go.AddComponent<Utility>();
		go.AddComponent<AudioSource>();
		return go.AddComponent<T>();
	}
	static UniversalSwitch Switch(GameObject go, int budget) {
		UniversalSwitch s = go.GetComponent<UniversalSwitch>() ?? Box<UniversalSwitch>(go, Vector3.one * 2, true);
		s.activationsPerTurn = budget;
		s.linkedSwitchs = new UniversalSwitch[0]; s.movers = new UniversalSwitch.Mover[0]; s.rotators = new UniversalSwitch.Rotator[0];
		s.pushers = new UniversalSwitch.Pusher[0]; s.triggerObjects = new UniversalSwitch.TriggerObject[0];
		return s;
	}
	static Puck Puck(Vector3 at) {
		GameObject p = Obj("Puck", at, null, "Puck");
		p.AddComponent<SphereCollider>();
		p.AddComponent<Rigidbody>().mass = 5;
		p.AddComponent<Utility>();
		return p.AddComponent<Puck>();
	}
	static Vector3 Flat(Vector3 v) { v.y = 0; return v.normalized; }
	// A tap detonates the ball once it is within reach of the point.
	static void DetonateAt(int shooter, Vector3 point, float reach) {
		SmartBall ball = P(shooter).myCurrentCannonBall;
		World.Until(() => (ball.transform.position - point).magnitude < reach, 3);
		World.Type("tap Ground");
	}

	[Fact]
	public void TimeBattleHandTurnsToTheNextHoleAndAHoleOpensEachTurn() {
		Match();
		TimeBattle battle = null;
		GameObject[] covers = new GameObject[4];
		Host.Build(() => {
			GameObject go = Obj("TimeBattle", Vector3.zero);
			go.AddComponent<Utility>();
			battle = go.AddComponent<TimeBattle>();
			battle.hand = Obj("Hand", Vector3.zero).AddComponent<Hand>();
			battle.hand.speed = 90;
			battle.deathHoles = new TimeBattle.DeathHole[4];
			// Hole 3 lies by player 0: a hole a player is near is never chosen.
			for (int i = 0; i < 4; i++) {
				covers[i] = Obj("Cover" + i, i < 3 ? Quaternion.Euler(0, 90 * i, 0) * Vector3.forward * 12 : P(0).transform.position + Vector3.right * 3);
				battle.deathHoles[i] = new TimeBattle.DeathHole { holeCover = covers[i], angle = 90 * i };
			}
			battle.holes = new[] { Obj("NextHole", Vector3.zero).transform, Obj("OpenHole", Vector3.zero).transform };
			battle.playerMask = 1 << LayerMask.NameToLayer("Player");
		});
		Host.Step();
		Assert.Equal(GamePrime.instance.transform, battle.transform.parent);
		int first = -1;
		for (int turn = 0; turn < 3; turn++) {
			int chosen = battle.nextHole;
			Assert.True(chosen != 3 && battle.holes[0].position == covers[chosen].transform.position);
			PassTurn();
			// The turn's Next opened the chosen hole and covered the one before; the new turn waited for the hand
			// to come round to the hole chosen next.
			for (int i = 0; i < 4; i++) Assert.Equal(i != chosen, covers[i].activeSelf);
			Assert.Equal(covers[chosen].transform.position, battle.holes[1].position);
			Assert.InRange(Quaternion.Angle(battle.hand.transform.rotation, Quaternion.Euler(0, battle.deathHoles[battle.nextHole].angle, 0)), 0f, 1f);
			// The first hole opened once and is covered again: at this pick it weighs one less than the hole never opened.
			if (turn == 1) Assert.Equal(battle.deathHoles[3 - first - chosen].probability - 1, battle.deathHoles[first].probability);
			first = chosen;
		}
		// With a player near every hole but the one about to open, one of them is chosen all the same.
		int opening = battle.nextHole;
		for (int i = 0; i < 4; i++) if (i != opening) covers[i].transform.position = P(0).transform.position + Vector3.right * 3;
		PassTurn();
		Assert.NotEqual(opening, battle.nextHole);
		NoErrors();
	}

	[Fact]
	public void PinballBumperAndFlipperPushPlayersBackAndScore() {
		int s = Match();
		PinballScore score = null;
		UniversalSwitch flipper = null;
		Host.Build(() => {
			score = Obj("PinballScore", Vector3.zero).AddComponent<PinballScore>();
			score.scoreText = Obj("Score", Vector3.zero).AddComponent<TextMesh>();
			score.ballText = Obj("Balls", Vector3.zero).AddComponent<TextMesh>();
			Box<PinballBumper>(Obj("Bumper", P(0).transform.position + Vector3.right * 4), Vector3.one * 2, false);
			GameObject f = Obj("Flipper", P(1).transform.position + Vector3.left * 4);
			flipper = Switch(Box<UniversalSwitch>(f, new Vector3(1, 1, 3), false).gameObject, -1);
			flipper.rotators = new[] { new UniversalSwitch.Rotator { rotateObject = f, openSound = "", closeSound = "" } };
			f.AddComponent<PinballFlipper>().universalSwitch = flipper;
		});
		P(0).rigidbody.velocity = Vector3.right * 20;
		P(1).rigidbody.velocity = Vector3.left * 20;
		Host.Run(0.3f);
		Assert.True(P(0).rigidbody.velocity.x < 0 && P(1).rigidbody.velocity.x > 0);
		Assert.True(Saw("[sound] sfx_PinballBumper") && Saw("[sound] sfx_PinballFlipper"));
		Assert.InRange(flipper.transform.eulerAngles.y, 20f, 46f);
		// The flipper swings back home by itself; the bumper's 100 points roll up on the display.
		Host.Run(2);
		Assert.True(flipper.RotatorsAreAtHome() && Quaternion.Angle(flipper.transform.rotation, Quaternion.identity) <= 1);
		Assert.True(Saw("[text] Score: 50") && Saw("[text] Score: 100") && score.ballText.text == "••");
		// A player lost: 1000 points, one ball less.
		Fall(1 - s);
		World.Until(() => score.scoreText.text == "1100", 3);
		Assert.True(Saw("[text] Score: 600") && Saw("[text] Score: 1100") && score.ballText.text == "•");
		NoErrors();
	}

	[Fact]
	public void HockeyBlastsPushThePuckIntoTheNetAndOntoAPlayer() {
		int s = Match(), o = 1 - s;
		Vector3 a = P(s).transform.position, b = P(o).transform.position, ab = Flat(b - a), side = Vector3.Cross(Vector3.up, ab);
		Puck puck = null;
		Host.Build(() => {
			puck = Puck(a + side * 18 + Vector3.up * 0.5f);
			puck.gameObject.AddComponent<Friction>();
			puck.respawnPoint = Obj("Faceoff", b - ab * 18 + Vector3.up * 0.5f).transform;
			Box<Net>(Obj("Net", a + side * 25), Vector3.one * 4, true).messageTarget = puck.gameObject;
		});
		// The shooter's blast drives the puck into the net: it is back on the faceoff spot.
		Shoot(s, puck.transform.position);
		DetonateAt(s, puck.transform.position, 4);
		Assert.Equal(s, puck.lastPlayerPush);
		World.Until(() => Saw("[log] puck entered trigger"), 3);
		Assert.True(puck.transform.position == puck.respawnPoint.position && puck.lastPlayerPush == 99);
		// The other player blasts it back across the arena: it knocks the shooter back, credited to them, and stops.
		World.Until(() => TurnPlayer() == o, 15);
		Shoot(o, puck.transform.position);
		DetonateAt(o, puck.transform.position, 4);
		World.Until(() => P(s).rigidbody.velocity.sqrMagnitude > 1, 3);
		Assert.True(Vector3.Dot(P(s).rigidbody.velocity, a - b) > 0 && P(s).lastHit == o && puck.rigidbody.velocity == Vector3.zero);
		NoErrors();
	}

	[Fact]
	public void SwitchSpendsItsTurnBudgetOnDoorGatePusherAndGridlockDoor() {
		int s = Match(), o = 1 - s;
		Vector3 c = Vector3.up, b = P(o).transform.position, door0 = c + Vector3.right * 5, door1 = door0 + Vector3.forward * 5;
		UniversalSwitch sw = null, forced = null;
		GameObject door = null, gate = null, bumper = null, hatch = null;
		PusherObject pusher = null;
		Host.Build(() => {
			Obj("SwitchController", Vector3.zero, GamePrime.instance.transform).AddComponent<SwitchController>();
			sw = Switch(Obj("DoorSwitch", c, null, "Switch"), 1);
			door = Obj("Door", door0);
			gate = Obj("Gate", c + Vector3.left * 5);
			// The pusher zone lies over the other player and pushes saucer models toward the middle.
			pusher = Box<PusherObject>(Obj("Pusher", b), new Vector3(6, 4, 6), true);
			pusher.pushDirection = -Flat(b) * 300;
			Obj("Model", b, P(o).transform, "PlayerModel").AddComponent<SphereCollider>();
			GameObject gridlock = Obj("GridlockDoor", c + Vector3.forward * 8);
			gridlock.AddComponent<Animation>();
			gridlock.AddComponent<GridlockDoor>();
			sw.movers = new[] { new UniversalSwitch.Mover { moveObject = door, moveTarget = Obj("DoorOpen", door1), duration = 0.5f } };
			sw.rotators = new[] { new UniversalSwitch.Rotator { rotateObject = gate, degreesToRotate = 90, openSound = "OpenDoor", closeSound = "" } };
			sw.pushers = new[] { new UniversalSwitch.Pusher { pusherObject = pusher.gameObject, particleEffects = new[] { pusher.gameObject.AddComponent<ParticleSystem>() }, pushSound = "Swipe" } };
			sw.triggerObjects = new[] { new UniversalSwitch.TriggerObject { triggerObjects = new[] { gridlock }, positionMatters = false, linkedToTriggerSwitches = new UniversalSwitch[0] } };
			bumper = Obj("Bumper", b + Vector3.forward * 3);
			Box<ImpactToggle>(bumper, Vector3.one, false).linkedSwitch = sw;
			hatch = Obj("Hatch", c + Vector3.back * 25);
			forced = Switch(Obj("ForcedSwitch", c + Vector3.back * 20), 1);
			forced.movers = new[] { new UniversalSwitch.Mover { moveObject = hatch, moveTarget = Obj("HatchOpen", c + Vector3.back * 30), duration = 0.5f } };
		});
		// The other player slides into the impact toggle: all the switch holds goes into action.
		P(o).rigidbody.velocity = Vector3.forward * 10;
		Host.Run(1.5f);
		Assert.True(door.transform.position == door1 && pusher.forceActive && pusher.particleSystem.enableEmission);
		Assert.InRange(gate.transform.eulerAngles.y, 89f, 90f);
		Assert.True(Saw("[sound] sfx_OpenDoor") && Saw("[sound] sfx_Swipe") && Saw("[sound] sfx_Begin") && Saw("[animation] GridlockDoor: Open"));
		Assert.True(Vector3.Dot(P(o).transform.position - b, -Flat(b)) > 1);
		// The shooter's blast on the switch in the same turn finds the budget spent.
		Shoot(s, c);
		DetonateAt(s, c, 3);
		Host.Run(1);
		Assert.True(Saw("[sound] Detonation") && door.transform.position == door1 && Count("[sound] sfx_OpenDoor") == 1);
		// The turn's Next restores it: sliding back into the toggle shuts everything again.
		World.Until(() => TurnPlayer() == o, 15);
		P(o).rigidbody.velocity = (bumper.transform.position - P(o).transform.position).normalized * 25;
		Host.Run(2);
		Assert.InRange(Quaternion.Angle(gate.transform.rotation, Quaternion.identity), 0f, 1f);
		Assert.True(door.transform.position == door0 && !pusher.forceActive && Saw("[animation] GridlockDoor: Close"));
		// Forced, a mover away from the origin first goes out to its target.
		forced.ForceActivate();
		Host.Run(1);
		Assert.Equal(c + Vector3.back * 30, hatch.transform.position);
		NoErrors();
	}

	[Fact]
	public void ShotBreaksWallAndFloorAndASliderMeetsCrystalWaterHoleAndAbyss() {
		int s = Match(), o = 1 - s;
		Vector3 a = P(s).transform.position, b = P(o).transform.position, ac = Flat(-a), bo = Flat(b);
		GameObject wall = null, tile = null, hole = null, patch = null, crystal = null;
		Host.Build(() => {
			wall = Obj("CrackedWall", a + ac * 6 + Vector3.up * 0.5f);
			BreakWall breakWall = Box<BreakWall>(wall, new Vector3(2, 3, 2), false);
			breakWall.soundEffect = "Crumble";
			breakWall.particleEffect = "CrystalCrack";
			Box<DestroyCannonball>(Obj("Vortex", a + ac * 15), new Vector3(2, 4, 2), true);
			tile = Obj("Break", a + ac * 15 + Vector3.up * -0.4f, null, "ground");
			tile.layer = LayerMask.NameToLayer("Map");
			BreakFloor floor = Box<BreakFloor>(tile, new Vector3(3, 0.2f, 3), false);
			floor.particleEffect = "CrystalCrack";
			floor.hole = hole = Obj("Hole", tile.transform.position);
			floor.backUpHole = patch = Obj("Patch", tile.transform.position);
			hole.SetActive(false);
			GameObject sea = Obj("Sea", Vector3.zero);
			DeathController death = sea.AddComponent<DeathController>();
			sea.AddComponent<Utility>();
			crystal = Obj("Crystal", b + bo * 3);
			Box<CrystalCrack>(crystal, Vector3.one, false);
			Box<DetectSurfaceHit>(Obj("Water", b + bo * 6, sea.transform), Vector3.one, true).deathController = death;
			Box<DetectFall>(Obj("FallHole", b + bo * 9, sea.transform), Vector3.one, true).deathController = death;
			Box<DetectDeath>(Obj("Abyss", b + bo * 12, sea.transform), Vector3.one, true).deathController = death;
			Box<SharkGrowl>(Obj("Shark", Vector3.zero), Vector3.one, true).randomTimeAdded = 0;
		});
		float built = Time.time;
		// The ball cracks the wall and flies on into the vortex, which sets it off over the breakable floor.
		Shoot(s, Vector3.zero);
		World.Until(() => Saw("[sound] Detonation"), 2);
		Host.Step(10);
		Assert.True(Saw("[sound] sfx_Crumble") && Saw("[sound] sfx_BreakFloor"));
		Assert.True(!wall && !tile && hole.activeSelf && !patch.activeSelf);
		// The other player slides out over the crystal, the water and the fall hole into the abyss.
		P(o).rigidbody.velocity = bo * 40;
		World.Until(() => P(o).dead, 2);
		Assert.True(Saw("[sound] sfx_CrystalCrack") && !crystal && GameObject.Find("SlimeSplash(Clone)") && P(o).corpse);
		World.Until(() => Saw("[text] Banner: " + GameLobby.playerNames[s] + " WINS"), 5);
		Assert.True(Saw("[text] Banner: " + GameLobby.playerNames[s] + " WINS"));
		// The shark growls ten seconds after the map began.
		World.Until(() => Saw("[sound] sfx_Growl"), 12);
		Assert.InRange(Time.time - built, 10f, 10.1f);
		NoErrors();
	}

	[Fact]
	public void MeteorStrikeKnocksPlayersBackAndSetsOffSwitchesAndPucksNearIt() {
		int s = Match(), o = 1 - s;
		// One meteor: the rain of fire is over before a second one is due.
		GamePrime.instance.powerUpPrime.hellfireAmount = 2;
		GamePrime.instance.powerUpPrime.hellfireDuration = 1;
		GamePrime.instance.powerUpPrime.Hellfire();
		Meteor meteor = (Meteor)Object.FindObjectOfType(typeof(Meteor));
		Host.Step();
		Vector3 landing = meteor.transform.position + meteor.rigidbody.velocity / meteor.meteorSpeed;
		GameObject door = null;
		Puck puck = null;
		Host.Build(() => {
			Obj("Rock", landing + Vector3.down).AddComponent<BoxCollider>().size = new Vector3(20, 2, 20);
			door = Obj("Door", landing);
			Switch(Obj("Switch", landing + Vector3.right * 4, null, "Switch"), -1).movers = new[] { new UniversalSwitch.Mover { moveObject = door, moveTarget = Obj("DoorOpen", landing + Vector3.up * 5) } };
			puck = Puck(landing + Vector3.back * 4 + Vector3.up);
			puck.lastPlayerPush = s;
		});
		P(o).transform.position = landing + Vector3.left * 4 + Vector3.up * 0.5f;
		World.Until(() => !meteor, 2);
		Assert.Equal(1, Count("[sound] sfx_MeteorStrike"));
		Assert.True(P(o).rigidbody.velocity.x < 0 && P(o).lastHit == 99);
		Assert.True(puck.rigidbody.velocity.z < 0 && puck.lastPlayerPush == 99);
		Host.Run(1.5f);
		Assert.Equal(landing + Vector3.up * 5, door.transform.position);
		NoErrors();
	}

	[Fact]
	public void RespawnBlastsThePlayerOnTheDropZoneAway() {
		int s = Match(), o = 1 - s;
		GameLobby.lives = GameLobby.respawnRace = true;
		SmartSpawn spawn = GameObject.Find("Spawn" + o).GetComponent<SmartSpawn>();
		Fall(o);
		Host.Step(2);
		Assert.True(P(o).dead && !spawn.occupied);
		// A round later the shooter ends its turn standing on the fallen player's spawn: the respawn blasts it off.
		PassTurn();
		P(s).transform.position = spawn.transform.position + Vector3.right * 2;
		Host.Step(2);
		Assert.True(spawn.occupied && P(o).dead);
		Shoot(s, P(s).transform.position * 2);
		World.Until(() => !P(o).dead, 5);
		Assert.True(P(o).transform.position == spawn.transform.position && GameObject.Find("Dropzone(Clone)"));
		Assert.True(P(s).rigidbody.velocity.x > 0 && P(s).lastHit == o && Saw("[sound] TakeHit"));
		NoErrors();
	}

	[Fact]
	public void TurnstileSpinsOnlyFromBlastsBehindIt() {
		int s = Match();
		Vector3 c = Vector3.up, ac = Flat(c - P(s).transform.position);
		Rigidbody[] turnstiles = new Rigidbody[2];
		Host.Build(() => {
			// Both face along the shot: the blast lies behind the first and in front of the second.
			for (int i = 0; i < 2; i++) {
				GameObject t = Obj("Turnstile" + i, c + ac * (i == 0 ? 3 : -6) - Vector3.Cross(Vector3.up, ac) * 3, null, "Switch");
				t.transform.rotation = Quaternion.LookRotation(ac);
				t.AddComponent<BoxCollider>().size = new Vector3(4, 1, 0.5f);
				t.AddComponent<PhysicsRotate>().force = 100;
				turnstiles[i] = t.AddComponent<Rigidbody>();
			}
		});
		Shoot(s, c);
		DetonateAt(s, c, 3);
		Assert.True(turnstiles[0].angularVelocity.y > 0 && turnstiles[1].angularVelocity == Vector3.zero);
		NoErrors();
	}

	[Fact]
	public void MagnetGoesOffAtATouchAndRejectZonesPushPlayersOut() {
		int s = Match(), o = 1 - s;
		Vector3 a = P(s).transform.position, b = P(o).transform.position;
		GameObject magnet = P(s).mySmartBall.GetComponent<SmartBall>().smartBalls[1].bombPackage;
		Host.Build(() => {
			// The magnet's core: a player touching it sets the magnet off.
			GameObject core = Obj("Core", magnet.transform.position, magnet.transform);
			core.AddComponent<SphereCollider>().isTrigger = true;
			core.AddComponent<MagnetTrigger>().magnet = magnet.transform.Find("MagnetField").GetComponent<Magnet>();
			Box<RejectPlayer>(Obj("Forcefield", a + Vector3.right), new Vector3(4, 4, 4), true);
		});
		// The reject zone beside the shooter shoves it out sideways.
		Host.Step(5);
		Assert.True(P(s).rigidbody.velocity.x < 0);
		P(s).EquipPowerUp(1);
		Shoot(s, b);
		DetonateAt(s, b, 16);
		Magnet field = (Magnet)Object.FindObjectOfType(typeof(Magnet));
		// The other player drifts through the field into the core and is blown back long before the magnet's time.
		P(o).rigidbody.velocity = (field.transform.position - b).normalized * 35;
		float detonated = Time.time;
		World.Until(() => !field, 3);
		Assert.True(Time.time - detonated < 1 && Saw("[sound] TakeHit"));
		Assert.True(P(o).lastHit == s && Vector3.Dot(P(o).rigidbody.velocity, b - a) > 0);
		NoErrors();
	}

	[Fact]
	public void SlaveSwitchesFollowTheirMasterAndTriggersAreSided() {
		World.Start();
		UniversalSwitch master = null, slave = null;
		GameObject door = null;
		Host.Build(() => {
			master = Switch(Obj("Master", Vector3.zero), -1);
			slave = Switch(Obj("Slave", Vector3.forward * 5), -1);
			slave.slaveSwitch = slave.automaticReset = true;
			door = Obj("Door", Vector3.zero);
			slave.movers = new[] { new UniversalSwitch.Mover { moveObject = door, moveTarget = Obj("Up", Vector3.up * 4), duration = 0.2f } };
			master.linkedSwitchs = new[] { slave };
			// The lamp's plate faces +x: only activations from that side reach it.
			Transform plate = Obj("Plate", Vector3.zero).transform;
			plate.rotation = Quaternion.Euler(0, 0, -90);
			master.triggerObjects = new[] { new UniversalSwitch.TriggerObject { triggerObjects = new[] { Obj("Lamp", Vector3.zero) }, objectTransform = plate, linkedToTriggerSwitches = new UniversalSwitch[0] } };
		});
		Host.Step();
		slave.Activate(Vector3.zero);
		Host.Step(5);
		Assert.Equal(Vector3.zero, door.transform.position);
		master.Activate(Vector3.left * 3);
		Host.Step(5);
		Assert.True(door.transform.position.y > 1 && master.triggerObjects[0].objectIsActive);
		// The slave's mover goes back home by itself.
		Host.Run(1);
		Assert.Equal(Vector3.zero, door.transform.position);
		master.Activate(Vector3.right * 3);
		Assert.False(master.triggerObjects[0].objectIsActive);
		NoErrors();
	}
}
