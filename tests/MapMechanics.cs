using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static World;

// The arena mechanics of The Dice, Boom Sumo, Plate Tectonics, Crumbling Floor and Fall In The Hole, their
// objects built on the arena scene of a match launched from the lobby by two human players (RED and GREEN), and the
// rules they rest on. Turns pass on the human shot timer (10 s).
public class MapMechanics {
	// Launches the map; atLoad builds objects as part of its scene (before GamePrime starts). Returns at "BEGIN!".
	static void Play(string map, Action atLoad = null) {
		World.Start();
		UnityEngine.Random.seed = 1;
		Host.Start("Menu");
		Host.Run(1.2f);
		World.Type("tap Start", "wait 1.2", "tap Shuttle0/Join", "tap Shuttle1/Join", "wait 1.2", "tap Arenas", "wait 1.2");
		for (int i = 0; i < 9 && GameData.gd.maps[GameLobby.instance.mapID].mapName != map; i++) World.Type("tap Forward");
		string scene = GameData.gd.maps[GameLobby.instance.mapID].sceneName;
		Host.onLoad = atLoad == null ? null : (Action<string>)(name => { if (name == scene) { Host.onLoad = null; Host.Build(atLoad); } });
		World.Type("tap Play");
		World.Until(() => Host.output.Contains("[text] Banner: BEGIN!"), 10);
	}
	// Runs frames until the line has been printed n times in all.
	static void Until(string line, int n) { World.Until(() => Count(line) >= n, 30); }
	// A map object, kept where GamePrime keeps the map: under the GamePrime object.
	static GameObject Part(string name, Vector3 position, GameObject parent = null) {
		GameObject go = new GameObject(name);
		go.transform.parent = (parent ?? GameObject.Find("GamePrime")).transform;
		go.transform.position = position;
		return go;
	}
	static BoxCollider Box(GameObject go, Vector3 size) { BoxCollider b = go.AddComponent<BoxCollider>(); b.size = size; return b; }
	static Rigidbody Body(int player) { return GameLobby.players[player].controller.rigidbody; }

	[Fact]
	public void TheDiceScrollsItsTextures() {
		Play("TheDice");
		Renderer[] faces = new Renderer[2];
		Host.Build(() => {
			GameObject dice = Part("TheDice", Vector3.zero);
			faces[0] = dice.AddComponent<MeshRenderer>();
			faces[1] = Part("Face", Vector3.zero, dice).AddComponent<MeshRenderer>();
			TheDice d = dice.AddComponent<TheDice>();
			d.animateMaterial = faces;
			d.uvAnimationRate = new[] { new Vector2(0.5f, 0), new Vector2(0, -0.25f) };
			d.uvOffset = new Vector2[2];
		});
		Host.Run(3);
		// 1.5 wraps to 0.5; -0.75 stays.
		Assert.Equal(0.5f, faces[0].material.mainTextureOffset.x, 2);
		Assert.Equal(-0.75f, faces[1].material.mainTextureOffset.y, 2);
		NoErrors();
	}

	// Doors beside both players; hits within a second switch the layout once, and a later switch brings it back.
	[Fact]
	public void BoomSumoDoorHitsSwitchTheArenaLayout() {
		Play("BoomSumo");
		GameObject[] doors = new GameObject[2], holes = new GameObject[2];
		Vector3[] at = { Body(0).position, Body(1).position };
		Renderer lava = null;
		Host.Build(() => {
			GameObject map = Part("BoomSumo", Vector3.zero);
			BoomSumo sumo = map.AddComponent<BoomSumo>();
			lava = map.AddComponent<MeshRenderer>();
			sumo.lavaMaterial = new[] { lava };
			sumo.uvAnimationRate = new[] { new Vector2(0.5f, 0) };
			sumo.uvOffset = new Vector2[1];
			sumo.boomDoors = new BoomDoor[2];
			for (int i = 0; i < 2; i++) {
				// The door touches the player's side (x + 1.4) and opens by rising 10 units.
				doors[i] = Part("Door" + i, at[i] + new Vector3(1.4f, 0, 0), map);
				doors[i].tag = "Map";
				Box(doors[i], new Vector3(1, 3, 6));
				UniversalSwitch s = doors[i].AddComponent<UniversalSwitch>();
				s.linkedSwitchs = new UniversalSwitch[0]; s.rotators = new UniversalSwitch.Rotator[0]; s.pushers = new UniversalSwitch.Pusher[0]; s.triggerObjects = new UniversalSwitch.TriggerObject[0];
				s.movers = new[] { new UniversalSwitch.Mover { moveObject = doors[i], moveTarget = Part("DoorOpen" + i, doors[i].transform.position + Vector3.up * 10, map), duration = 0.5f } };
				sumo.boomDoors[i] = doors[i].AddComponent<BoomDoor>();
				holes[i] = Part("Hole" + i, new Vector3(0, 0, 10 * i), map);
			}
			holes[1].SetActive(false);
			sumo.holes = holes;
			Effects.instance.doorsClose = new AudioClip { name = "DoorsClose" };
		});
		Host.Step(3);
		Assert.True(Body(0).velocity.x < 0 && Body(1).velocity.x < 0);
		Assert.Equal(1, Count("[sound] DoorsClose"));
		Assert.True(!holes[0].activeSelf && holes[1].activeSelf);
		Host.Run(1.5f);
		Assert.Equal(at[0].y + 10, doors[0].transform.position.y, 2);
		Assert.Equal(at[1].y + 10, doors[1].transform.position.y, 2);
		Body(0).position = doors[0].transform.position - new Vector3(1.4f, 0, 0);
		Host.Run(1.5f);
		Assert.Equal(2, Count("[sound] DoorsClose"));
		Assert.True(holes[0].activeSelf && !holes[1].activeSelf);
		Assert.Equal(at[1].y, doors[1].transform.position.y, 2);
		// The lava flows all the while.
		Assert.True(lava.material.mainTextureOffset.x > 0);
		NoErrors();
	}

	// Each turn's end moves the plates (10 units at speed 5: 2 s) and the next turn waits until they all check in; a
	// crate on a plate rides along; the game's end stops the plates where they are.
	[Fact]
	public void PlateTectonicsPlatesMoveEachTurnAndStopAtTheEnd() {
		TectonicPlate[] plates = new TectonicPlate[2];
		Transform hole = null, crate = null;
		Play("PlateTectonics", () => {
			GameObject map = Part("PlateTectonics", Vector3.zero);
			PlateTectonics tectonics = map.AddComponent<PlateTectonics>();
			map.AddComponent<MapCheckIn>().numberOfElementsToCheckIn = 2;
			for (int i = 0; i < 2; i++) {
				plates[i] = Part("Plate" + i, new Vector3(-5, -1, 10 * i), map).AddComponent<TectonicPlate>();
				Box(plates[i].gameObject, new Vector3(8, 2, 8)).isTrigger = true;
				plates[i].checkInRequired = true;
				plates[i].movementPositions = new[] { new Vector3(-5, -1, 10 * i), new Vector3(5, -1, 10 * i) };
			}
			crate = Part("Crate", new Vector3(-5, 0.5f, 10), map).transform;
			crate.tag = "PowerUp";
			Box(crate.gameObject, Vector3.one);
			crate.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			hole = Part("Hole", Vector3.zero, map).transform;
			tectonics.pieces = new[] { new PlateTectonics.Pieces { location = "Middle", plates = plates, hole = hole } };
			tectonics.holeXValue = new[] { 10f, 20f, 30f };
			tectonics.lavaMaterial = new Renderer[0];
		});
		for (int turn = 1; turn <= 2; turn++) {
			Until("[sound] sfx_TurnOver", turn);
			Host.Run(1);
			Assert.Equal(turn, Count("[sound] sfx_TurnBegin"));
			Assert.False(GamePrime.instance.mapReady);
			Host.Run(1.6f);
			Assert.Equal(turn + 1, Count("[sound] sfx_TurnBegin"));
			foreach (TectonicPlate p in plates) Assert.Equal(p.movementPositions[p.nextPosition], p.transform.position);
			Assert.Contains(hole.position.x, new[] { 10f, 20f, 30f });
			Assert.Equal(plates[1].transform, crate.parent);
			Assert.Equal(plates[1].transform.position + new Vector3(0, 1.5f, 0), crate.position);
		}
		// The third move: RED slides into the death zone halfway, GREEN wins, and the plates stop.
		Until("[sound] sfx_TurnOver", 3);
		Host.Run(1);
		Body(0).velocity = new Vector3(0, 0, 60);
		Host.Run(0.5f);
		Assert.Contains("[text] Banner: GREEN WINS", Host.output);
		Vector3[] stopped = { plates[0].transform.position, plates[1].transform.position };
		Assert.Contains(plates, p => p.transform.position.x > -5 && p.transform.position.x < 5);
		Host.Run(3);
		Assert.Equal(stopped, new[] { plates[0].transform.position, plates[1].transform.position });
		NoErrors();
	}

	// Tiles on the searched layer: one at the crumble point, rings at 5 and 10, and one already sunk below -0.5.
	[Fact]
	public void CrumblingFloorRingsCrumbleTurnByTurn() {
		Play("CrumblingFloor");
		CrumblingFloorTile[] tiles = new CrumblingFloorTile[4];
		Material cracked = new Material { name = "Cracked" };
		Host.Build(() => {
			GameObject map = Part("CrumblingFloor", Vector3.zero);
			map.AddComponent<AudioSource>();
			map.AddComponent<Utility>();
			CrumblingFloorManager manager = map.AddComponent<CrumblingFloorManager>();
			manager.toBeDestroyedMaterial = cracked;
			manager.crumbleStats = new CrumblingFloorManager.CrumbleStats();
			manager.crumblePoints = new[] { new CrumblingFloorManager.CrumblePoint { location = Vector3.zero } };
			manager.targettingLayer = 1 << LayerMask.NameToLayer("Default");
			Vector3[] spots = { Vector3.zero, new Vector3(5, 0, 0), new Vector3(10, 0, 0), new Vector3(0, -1, 2) };
			for (int i = 0; i < 4; i++) {
				GameObject tile = Part("Tile" + i, spots[i], map);
				tile.tag = "ground";
				Box(tile, new Vector3(2, 1, 2));
				tile.AddComponent<MeshRenderer>();
				tiles[i] = tile.AddComponent<CrumblingFloorTile>();
			}
		});
		Func<bool[]> marked = () => tiles.Select(t => t && t.renderer.material == cracked).ToArray();
		// Turn 1 marks the centre (radius 3); turn 2 drops it and marks the ring at 5 (radius 5).
		Until("[sound] sfx_TurnOver", 1);
		Host.Step(2);
		Assert.Equal(1, Count("[sound] sfx_Crumble"));
		Assert.Equal(new[] { true, false, false, false }, marked());
		Vector3 centre = tiles[0].transform.position;
		Until("[sound] sfx_TurnOver", 2);
		Host.Step(5);
		Assert.Null(tiles[0].collider);
		Assert.True(tiles[0].transform.position.y < centre.y && tiles[0].transform.localScale.x < 1);
		Host.Run(1);
		Assert.Equal(new[] { false, true, false, false }, marked());
		Assert.False(tiles[0]);
		NoErrors();
	}

	// A player hitting the plug stops and opens the doors, once per player.
	[Fact]
	public void FallInTheHolePlugOpensTheDoors() {
		Play("FallInTheHole");
		Vector3 red = Body(0).position;
		Host.Build(() => {
			GameObject map = Part("FallInTheHole", Vector3.zero);
			map.AddComponent<Animation>();
			map.AddComponent<FallInHoleController>();
			Box(Part("Plug", red + new Vector3(0, 0, 5), map), new Vector3(2, 2, 2)).gameObject.AddComponent<FallInHolePlug>();
		});
		Func<int> opened = () => Count("[animation] FallInTheHole: Doors");
		Body(0).velocity = new Vector3(0, 0, 20);
		Host.Run(0.5f);
		Assert.Equal(Vector3.zero, Body(0).velocity);
		Assert.True(Count("[sound] sfx_OpenDoor") == 1 && Count("[log] Activated") == 1 && opened() == 1);
		Body(0).position = red;
		Host.Step(2);
		Body(0).velocity = new Vector3(0, 0, 20);
		Host.Run(0.5f);
		Assert.Equal(1, opened());
		Body(1).position = red;
		Host.Step(2);
		Body(1).velocity = new Vector3(0, 0, 20);
		Host.Run(0.5f);
		Assert.Equal(2, opened());
		NoErrors();
	}
}
