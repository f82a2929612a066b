/*
 * Each test resets the world, through World.Start or World.Match, and then drives it with typed
 * input or with direct calls to game methods. It then checks scene objects, static lobby state and
 * the lines printed to Host.output, and most tests end with NoErrors. Objects the scene lacks are
 * made inside Host.Build callbacks and kept in locals, so the checks can read them once the frames
 * have run.
 */
using UnityEngine;
using Xunit;
using static World;

// Joins and slips mended in the game, each through the game's own code: in the start's scenes where they belong to the
// lobby or a match, on map objects built on the stand-in where they belong to a map.
public class JoinsAndSlips {

	[Fact]
	public void TeamPartyTurnsTheShuttles() {
		World.Start();
		Host.Start("Menu");
		Host.Run(1.2f);
		World.Type("tap Start", "wait 1.2", "tap Shuttle0/Join", "tap Shuttle1/JoinAI", "tap Shuttle2/JoinAI", "tap Shuttle3/JoinAI", "tap Arenas", "wait 1.2");
		Transform first = GameLobby.instance.lobbyShuttles[0].loc, last = GameLobby.instance.lobbyShuttles[3].loc;
		// The targets are taken before TeamParty is tapped: the first shuttle must end 45 degrees
		// one way about Y from where it stands now, and the last shuttle 45 degrees the other way.
		Quaternion firstTurned = Quaternion.Euler(0, -45, 0) * first.rotation, lastTurned = Quaternion.Euler(0, 45, 0) * last.rotation;
		World.Type("tap TeamParty", "wait 1");
		// The coroutine stops within a degree of the target.
		Assert.InRange(Quaternion.Angle(firstTurned, first.rotation), 0f, 1f);
		Assert.InRange(Quaternion.Angle(lastTurned, last.rotation), 0f, 1f);
		NoErrors();
	}

	[Fact]
	public void GameEndStopsTheMapAndNextRoundFades() {
		World.Match(new[] { "human", "human" });
		Rigidbody wheel = null;
		Host.Build(() => {
			GameObject go = new GameObject("Wheel");
			// The wheel hangs under GamePrime, as map objects do, and the win must leave its
			// rigidbody kinematic.
			go.transform.parent = GamePrime.instance.transform;
			wheel = go.AddComponent<Rigidbody>();
			go.AddComponent<PhysicsRotate>();
		});
		P(0).transform.position = GameObject.Find("DeathZone/Hole2").transform.position;
		World.Until(() => GamePrime.instance.gameWon, 5);
		Assert.True(wheel.isKinematic);
		// After the win, NextRound must start at once on the fade: within 0.2 s the black screen's
		// alpha is above 0 and the music is below full volume.
		World.Type("wait 3", "tap NextRound", "wait 0.2");
		Assert.True(GamePrime.instance.cameraAnimate.blackScreen.color.a > 0);
		Assert.True(GamePrime.instance.musicBox.audioSource.volume < 1);
		NoErrors();
	}

	[Fact]
	public void BlastPushesEveryoneButTheExcludedAwayFromItsPoint() {
		World.Match(new[] { "human", "human", "human" });
		Vector3 at = new Vector3(10, P(0).transform.position.y, 5);
		// Players 0, 1 and 2 stand 3 units from the blast point at 0, 120 and 240 degrees about Y,
		// and the puck stands 3 units behind the point.
		for (int i = 0; i < 3; i++) P(i).transform.position = at + Quaternion.Euler(0, 120 * i, 0) * Vector3.forward * 3;
		Rigidbody puck = null;
		Host.Build(() => {
			GameObject go = new GameObject("Puck") { tag = "Puck" };
			go.transform.position = at + Vector3.back * 3;
			go.AddComponent<SphereCollider>();
			puck = go.AddComponent<Rigidbody>();
			go.AddComponent<Puck>();
		});
		// The checks expect player 0 to stay still, and the other two to be pushed straight out
		// from the point with player 0 set as their last hit.
		GamePrime.instance.ExplosiveDamage(at, 0, 1);
		Assert.InRange(Vector3.Angle(puck.velocity, Vector3.back), 0f, 1f);
		Assert.Equal(Vector3.zero, P(0).rigidbody.velocity);
		for (int i = 1; i < 3; i++) {
			Assert.Equal(0, P(i).lastHit);
			Assert.InRange(Vector3.Angle(P(i).rigidbody.velocity, P(i).transform.position - at), 0f, 1f);
		}
		NoErrors();
	}

	[Fact]
	public void PartyDealsEveryPowerUp() {
		World.Match(new[] { "human", "human" }, "tap PowerUpParty");
		// The fixed seed makes the 50 deals repeatable, and power-up 9 must come up at least once
		// through Turn and once through NextRound.
		Random.seed = 4;
		bool turn = false, round = false;
		for (int i = 0; i < 50; i++) {
			P(0).Turn(true);
			turn |= P(0).equipedPowerUp == 9;
			GamePrime.instance.NextRound();
			round |= GameLobby.debugPowerup == 9;
		}
		Assert.True(turn && round);
		NoErrors();
	}

	[Fact]
	public void RealTimeCpuWithoutAPickTriesAgain() {
		World.Start();
		GameLobby.realTime = true;
		GameLobby.lobbyRun = true;
		GameLobby.players = new[] { new Player(), new Player(), new Player(), new Player() };
		AIController ai = null;
		Host.Build(() => {
			// A CPU saucer alone in the arena: no rival to pick.
			GameObject cpu = new GameObject("CPU");
			cpu.AddComponent<AudioSource>();
			PlayerController pc = cpu.AddComponent<PlayerController>();
			pc.enabled = false;
			GameObject prime = new GameObject("GamePrime");
			// Unity runs no scripts on an inactive object, so this GamePrime only serves as the
			// reference the controller needs.
			prime.SetActive(false);
			pc.gamePrime = prime.AddComponent<GamePrime>();
			pc.turret = pc.cannonTip = cpu.transform;
			pc.soundEffects = new SoundEffects { rotation = new AudioClip { name = "rotation" } };
			ai = cpu.AddComponent<AIController>();
			ai.playerController = pc;
			ai.aiControllerPrime = cpu.AddComponent<AIControllerPrime>();
		});
		ai.SetupAI();
		Host.Step(3);
		// ShootTarget starts the turning sound each time it looks for a pick.
		Assert.Equal(3, Host.output.FindAll(l => l == "[sound] rotation").Count);
		NoErrors();
	}
}
