using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;
using static World;

// CPU players, real-time mode, crates and holsters, power-up shots, run from the start, and the rules they
// rest on.
public class CpuAndPowerUps {
	static PowerUpPrime Crates() { return GamePrime.instance.powerUpPrime; }
	static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }
	// Two humans; returns the player whose turn it is.
	static int Humans() {
		World.Match(new[] { "human", "human" });
		World.Until(() => TurnPlayer() != -1, 10);
		return TurnPlayer();
	}
	// ... and taps to detonate once the shot is within the given distance of the target.
	static void ShootAndDetonate(int s, Vector3 target, float near) {
		Shoot(s, target);
		World.Until(() => !P(s).myCurrentCannonBall || (Flat(P(s).myCurrentCannonBall.transform.position) - Flat(target)).magnitude < near, 3);
		World.Type("tap Ground");
	}
	// A crate hands the player a power-up; the player taps the holster and the power-up flies to the saucer.
	static void Equip(int s, int powerUp) {
		P(s).hudController.LoadHolster(powerUp, P(s).transform.position, Quaternion.identity);
		World.Type("wait 1.5", "tap hud" + s + "/Panel0/Holster0", "wait 1");
	}

	[Fact]
	public void CpuScoresTurnsEquipsFiresAndDetonates() {
		World.Match(new[] { "human", "cpu" });
		P(1).hudController.LoadHolster(1, P(1).transform.position, Quaternion.identity);
		World.Until(() => TurnPlayer() != -1, 10);
		if (TurnPlayer() == 0) Shoot(0, P(0).transform.position * 3);
		World.Until(() => TurnPlayer() == 1, 10);
		float aim = P(1).turret.eulerAngles.y;
		int fired = Count("[sound] sfx_Fire");
		World.Until(() => Count("[sound] sfx_Fire") > fired, 5);
		// The rival is scored with the plain shot and with the held magnet, each aimed by a hole; the turret turns.
		List<AIController.DecisionMatrix> m = P(1).aiController.decisionMatrix;
		Assert.Contains(m, e => e.playerID == 0 && e.powerUp == 1 && e.holster == 0 && e.hole != -1);
		Assert.Contains(m, e => e.playerID == 0 && e.powerUp == 0 && e.hole != -1);
		Assert.True(Saw("[sound] Turret") && aim != P(1).turret.eulerAngles.y);
		Assert.True(Saw("[sound] sfx_Load") && P(1).hudController.holsters[0].powerUp == 0);
		Assert.Equal("Magnet", P(1).myCurrentCannonBall.thisBall.special);
		// The next time round it fires a plain shot and detonates it by the rival.
		World.Until(() => TurnPlayer() == 0, 10);
		Shoot(0, P(0).transform.position * 3);
		World.Until(() => TurnPlayer() == 1, 10);
		World.Until(() => Saw("[sound] Detonation") || TurnPlayer() == 0, 10);
		Assert.True(Saw("[sound] Detonation") && P(0).lastHit == 1);
		NoErrors();
	}

	[Fact]
	public void CpuPlungesItselfToAWallFarEnoughFromItsHole() {
		World.Match(new[] { "cpu", "human" });
		// With the rival out of reach, the plunger on itself is the CPU's only pick; it aims without timing error.
		GameLobby.players[1].dead = true;
		P(0).aiController.timeError = 0;
		P(0).hudController.LoadHolster(6, P(0).transform.position, Quaternion.identity);
		World.Until(() => Saw("[sound] sfx_Plunger"), 20);
		// The hook holds on the wall beyond the CPU, not on the rival across the arena's centre.
		GrapplingHook hook = (GrapplingHook)Object.FindObjectOfType(typeof(GrapplingHook));
		Assert.True(hook && !P(0).hookedPlayer && hook.transform.position.z > 26);
		NoErrors();
	}

	// Counts the "Next" broadcasts GamePrime sends to its own object.
	class NextProbe : MonoBehaviour { public List<float> times = new List<float>(); void Next() { times.Add(Time.time); } }

	[Fact]
	public void RealTimeHasNoTurnsEveryoneFiresAndNextComesEveryTurnDuration() {
		World.Start();
		Random.seed = 2;
		Host.Start("Menu");
		Host.Run(1.2f);
		World.Type("tap Options", "tap Realtime", "tap CloseOptions", "tap Start", "wait 1.2", "tap Shuttle0/Join", "tap Shuttle1/JoinAI", "wait 1.2", "tap Arenas", "wait 1.2", "tap Play");
		World.Until(() => Saw("[text] Banner: BEGIN!"), 10);
		NextProbe probe = GamePrime.instance.gameObject.AddComponent<NextProbe>();
		World.Until(() => P(1).myCurrentCannonBall, 5);
		// The human fires while the CPU's shot is out.
		Shoot(0, P(0).transform.position * 3);
		Assert.True(P(0).myCurrentCannonBall && P(1).myCurrentCannonBall && P(0).turn && P(1).turn);
		World.Type("wait 15");
		Assert.Equal(2, probe.times.Count);
		Assert.InRange(probe.times[1] - probe.times[0], 6.99f, 7.01f);
		Assert.True(Count("[sound] sfx_Fire") >= 4);
		Assert.False(Saw("[sound] sfx_TurnBegin") || Saw("[sound] sfx_Beep"));
		NoErrors();
	}

	static float Lid(int p) { return P(p).hudController.holsters[0].transform.parent.localEulerAngles.z; }

	[Fact]
	public void PlaneDropsACrateWhoseClaimLoadsAHolsterThatOpensOnYourTurnAndEquips() {
		int s = Humans(), o = 1 - s;
		Crates().powerUpChance = 1;
		Shoot(s, P(s).transform.position * 3);
		World.Until(() => Object.FindObjectOfType(typeof(PowerUpBomber)), 5);
		PowerUpBomber plane = (PowerUpBomber)Object.FindObjectOfType(typeof(PowerUpBomber));
		Transform crate = plane.powerUp.transform;
		int id = crate.GetComponent<PowerUp>().powerUpID;
		Vector3 start = plane.transform.position;
		World.Until(() => Saw("[sound] sfx_PowerUpDrop"), 5);
		Assert.True(crate.parent == null && (plane.transform.position - start).magnitude > 50);
		// It falls straight down onto the ground.
		Vector3 drop = crate.position;
		World.Until(() => Saw("[sound] sfx_Impact") && crate.GetComponent<Rigidbody>().velocity.magnitude < 0.1f, 5);
		Assert.Equal(Flat(drop), Flat(crate.position));
		Assert.InRange(crate.position.y, 0f, 1f);
		// The turn player's blast claims it: its first holster loads.
		Assert.Equal(o, TurnPlayer());
		ShootAndDetonate(o, crate.position, 5);
		World.Type("wait 1.5");
		Assert.True(!crate && Saw("[sound] sfx_PowerUp") && Saw("[text] " + GameLobby.playerNames[o] + " holster 0: " + P(o).hudController.powerUpNames[id]));
		Assert.Equal(id, P(o).hudController.holsters[0].powerUp);
		World.Until(() => TurnPlayer() == s, 5);
		World.Type("wait 1.5");
		Assert.Equal(0, Lid(o), 1);
		// On another's turn a tap on it does nothing; on its own turn it opens and a tap sends the power-up to the saucer.
		World.Type("tap hud" + o + "/Panel0/Holster0", "wait 1");
		Assert.Equal(id, P(o).hudController.holsters[0].powerUp);
		Shoot(s, P(s).transform.position * 3);
		World.Until(() => TurnPlayer() == o, 5);
		World.Type("wait 1.5");
		Assert.Equal(250, Lid(o), 1);
		World.Type("tap hud" + o + "/Panel0/Holster0", "wait 1");
		Assert.True(Saw("[sound] sfx_Load") && Saw("[text] " + GameLobby.playerNames[o] + " holster 0: " + GameLobby.playerNames[o]));
		Assert.Equal(id, P(o).equipedPowerUp);
		Assert.Equal(0, P(o).hudController.holsters[0].powerUp);
		NoErrors();
	}

	[Fact]
	public void MagnetPullsTheRivalInThenBlastsItAway() {
		int s = Humans(), o = 1 - s;
		Equip(s, 1);
		Assert.True(Saw("[sound] sfx_Load") && P(s).equipedPowerUp == 1);
		Vector3 at = Vector3.Lerp(P(o).transform.position, P(s).transform.position, 0.15f);
		ShootAndDetonate(s, at, 1);
		Assert.True(Saw("[sound] sfx_MagnetDetonate"));
		Magnet magnet = (Magnet)Object.FindObjectOfType(typeof(Magnet));
		World.Type("wait 2");
		Assert.InRange(Vector3.Angle(P(o).rigidbody.velocity, Flat(magnet.transform.position - P(o).transform.position)), 0f, 5f);
		Assert.Equal(-1, TurnPlayer());
		World.Type("wait 3.1");
		Assert.True(!magnet && P(o).lastHit == s);
		Assert.InRange(Vector3.Angle(P(o).rigidbody.velocity, Flat(P(o).transform.position - at)), 0f, 30f);
		World.Until(() => TurnPlayer() != -1, 10);
		Assert.True(P(o).turn || P(o).dead);
		NoErrors();
	}

	// A plane with a crate from the game's own Next, with the hazard table as likely as it gets.
	static PowerUp Plane(int turns) {
		GamePrime.instance.turns = turns;
		Crates().powerUpChance = 1;
		Crates().chanceOfEnvironmental = 1;
		Crates().Next();
		return GamePrime.instance.powerUpBomber.powerUp.GetComponent<PowerUp>();
	}

	[Fact]
	public void EachPickGivesHalfItsShareToTheOthers() {
		Humans();
		// A debug power-up on a crate before any pick: the crate carries it.
		GameLobby.debugPowerup = 6;
		Crates().lastSpawnedPowerUp = -1;
		Assert.Equal(6, Plane(0).powerUpID);
		GameLobby.debugPowerup = 0;
		PowerUpPrime.PowerUpController[] table = Crates().powerUpController;
		float[] before = System.Array.ConvertAll(table, c => c.percentage);
		PowerUp crate = Plane(0);
		int pick = Crates().lastSpawnedPowerUp;
		Assert.Equal(table[pick].powerUpValue, crate.powerUpID);
		float running = 0;
		for (int i = 0; i < table.Length; i++) {
			float share = before[pick] / 2;
			Assert.Equal(i == pick ? before[i] - share : before[i] + share / (table.Length - 1), table[i].percentage, 4);
			running += table[i].percentage;
			Assert.Equal(i == table.Length - 1 ? 1 : running, table[i].cumulative, 4);
		}
	}

	[Fact]
	public void HazardCratesComeFromTurnThreeNeverTwiceInARowAndNotWhenCalm() {
		Humans();
		Assert.False(Plane(2).instantTrigger);
		// Real time has them from the start.
		GameLobby.realTime = true;
		Assert.True(Plane(1).instantTrigger);
		GameLobby.realTime = false;
		Assert.False(Plane(3).instantTrigger);
		PowerUp evil = Plane(3);
		Assert.True(evil.instantTrigger && GamePrime.instance.powerUpBomber.evil && evil.transform.Find("Nuke(Clone)"));
		Assert.Equal(0.1f, Crates().chanceOfEnvironmental);
		GameLobby.disableEnvironmental = true;
		Assert.NotNull(Plane(6).transform.Find("Crate(Clone)"));
		Assert.Equal(3, Crates().normalCount);
	}

	// A hazard crate claimed by a player goes off at once instead of loading a holster.
	static void Claim(int s, int hazard) {
		PowerUp crate = Plane(3);
		crate.transform.parent = null;
		crate.transform.position = Vector3.zero;
		crate.powerUpID = hazard;
		crate.PickUp(P(s));
		World.Type("wait 0.1");
		Assert.True(Saw("[sound] Detonation") && !P(s).hudController.HasPowerUp());
	}

	[Fact]
	public void EarthquakeShakesEveryoneInRange() {
		int s = Humans();
		Claim(s, 5);
		Assert.True(Saw("[sound] sfx_Earthquake"));
		Transform cam = Camera.main.transform;
		Vector3 rest = new Vector3(0, 140, 0);
		World.Type("wait 0.5");
		Assert.NotEqual(rest, cam.localPosition);
		Assert.True(P(0).rigidbody.velocity.magnitude > 1 && P(1).rigidbody.velocity.magnitude > 1);
		Assert.False(GamePrime.instance.allEventsClosed);
		// A pause holds the camera where it is; the shake ends where it began.
		World.Type("key Escape", "wait 1");
		Vector3 held = cam.localPosition;
		World.Type("wait 1");
		Assert.Equal(held, cam.localPosition);
		World.Type("tap Resume", "wait 4");
		Assert.Equal(rest, cam.localPosition);
		NoErrors();
	}

	[Fact]
	public void ShockwaveBlowsEveryoneAwayWithNoCredit() {
		int s = Humans();
		Claim(s, 9);
		Assert.True(Saw("[sound] sfx_Shockwave"));
		for (int i = 0; i < 2; i++) {
			Assert.Equal(99, P(i).lastHit);
			Assert.InRange(Vector3.Angle(P(i).rigidbody.velocity, Flat(P(i).transform.position)), 0f, 5f);
		}
		NoErrors();
	}

	[Fact]
	public void RainOfFireDropsMeteorsForFiveSeconds() {
		int s = Humans();
		Claim(s, 7);
		Assert.True(Saw("[sound] sfx_MeteorActivation"));
		World.Type("wait 4.8");
		Assert.NotNull(Object.FindObjectOfType(typeof(Meteor)));
		Assert.True(Count("[sound] sfx_MeteorStrike") > 10);
		World.Type("wait 10.5");
		Assert.Null(Object.FindObjectOfType(typeof(Meteor)));
		Assert.Contains(99, new[] { P(0).lastHit, P(1).lastHit });
		NoErrors();
	}

	[Fact]
	public void GiantBallRollsThroughTheRivalThenDiesASecondAfterItsDetonation() {
		int s = Humans(), o = 1 - s;
		Equip(s, 2);
		Shoot(s, P(o).transform.position);
		SmartBall ball = P(s).myCurrentCannonBall;
		Assert.True(ball.gameObject.layer == 0 && ball.rigidbody.mass == 100 && ball.GetComponent<SphereCollider>().radius == 1);
		// Its detonation keeps it rolling for a second more, through the rival, which it hits without a blast.
		World.Type("wait 0.2", "tap Ground");
		float detonated = Time.time;
		World.Until(() => Saw("[sound] sfx_Bowling"), 1);
		Assert.True(ball && P(s).turn && P(o).lastHit == s && P(s).lastHit == 99 && !Saw("[sound] Detonation"));
		World.Until(() => !ball, 1);
		Assert.InRange(Time.time - detonated, 0.97f, 1.01f);
		Assert.False(P(s).turn);
		NoErrors();
	}

	[Fact]
	public void TeleportShotPassesThroughPlayersAndCarriesTheShooterWhereItGoesOff() {
		int s = Humans(), o = 1 - s;
		Equip(s, 4);
		Vector3 beyond = P(o).transform.position + (P(o).transform.position - P(s).transform.position).normalized * 5;
		ShootAndDetonate(s, beyond, 1);
		Assert.True(Saw("[sound] sfx_Teleport") && !Saw("[sound] sfx_Hit_4"));
		World.Type("wait 0.2");
		// The rival beside the landing spot is blown away; the shooter comes down 10 units above it.
		Assert.Equal(s, P(o).lastHit);
		Assert.True((Flat(P(s).transform.position) - Flat(beyond)).magnitude < 2 && P(s).transform.position.y > 10);
		NoErrors();
	}

	[Fact]
	public void PlungerShieldsTheShooterAndReelsTheRivalInToTheCannon() {
		int s = Humans(), o = 1 - s;
		Equip(s, 6);
		Shoot(s, P(o).transform.position);
		Assert.True(Saw("[sound] Shield") && P(s).immovable && P(s).rigidbody.isKinematic && P(s).hookedPlayer);
		Vector3 start = P(o).transform.position;
		World.Until(() => !P(s).myCurrentCannonBall, 5);
		Assert.True(Saw("[sound] sfx_Plunger") && (P(o).transform.position - start).magnitude > 40);
		Assert.InRange((P(o).transform.position - P(s).cannonTip.position).magnitude, 0f, 3f);
		// Half a second after the hook lets go the shield drops.
		World.Type("wait 0.6");
		Assert.False(P(s).immovable || P(s).rigidbody.isKinematic || P(s).turn);
		NoErrors();
	}

	[Fact]
	public void PlungerOnAWallSpringsTheShooterThereAfterASlowFlight() {
		int s = Humans();
		Equip(s, 6);
		Vector3 start = P(s).transform.position;
		Shoot(s, new Vector3(5, 1, 27));
		// The hook flies for over two seconds; the stall time counts from when it attaches.
		((GrapplingHook)Object.FindObjectOfType(typeof(GrapplingHook))).projectileSpeed = 10;
		World.Until(() => !P(s).myCurrentCannonBall, 15);
		Assert.True((P(s).transform.position - start).magnitude > 10);
		NoErrors();
	}

	[Fact]
	public void HairDryerBlowsTheRivalInFrontAwayUntilDetonated() {
		int s = Humans(), o = 1 - s;
		Equip(s, 8);
		Vector3 ahead = Flat(P(o).transform.position - P(s).transform.position).normalized;
		P(o).transform.position = P(s).transform.position + ahead * 6;
		Shoot(s, P(o).transform.position);
		World.Type("wait 0.5");
		Assert.InRange(Vector3.Angle(P(o).rigidbody.velocity, ahead), 0f, 5f);
		Assert.True(P(o).rigidbody.velocity.magnitude > 5 && Object.FindObjectOfType(typeof(Hairdryer)));
		World.Type("tap Ground", "wait 0.1");
		Assert.True(!Object.FindObjectOfType(typeof(Hairdryer)) && !P(s).myCurrentCannonBall && !P(s).turn);
		NoErrors();
	}

	[Fact]
	public void CpuDrawsItsPickByWeightAndScoresNeitherItselfNorTheDead() {
		World.Match(new[] { "human", "cpu" });
		AIController ai = P(1).aiController;
		ai.decisionMatrix = new List<AIController.DecisionMatrix> { new AIController.DecisionMatrix { score = 2 }, new AIController.DecisionMatrix(), new AIController.DecisionMatrix { score = 6 } };
		int[] picks = new int[3];
		for (int i = 0; i < 2000; i++) picks[ai.CalculateDecision()]++;
		Assert.Equal(0, picks[1]);
		Assert.InRange(picks[2] / (float)picks[0], 2.6f, 3.4f);
		ai.decisionMatrix.Clear();
		// A distance weight above one still gives the hair dryer pick a finite score.
		ai.aiVariables[8].distanceToPlayer = 2;
		ai.lineOfSightCheck.value |= 1 << LayerMask.NameToLayer("Player");
		ai.DecisionSetup(0, 8, 0);
		Assert.True(float.IsFinite(ai.decisionMatrix[0].score));
		ai.decisionMatrix.Clear();
		ai.DecisionSetup(1, 0, -1);
		GameLobby.players[0].dead = true;
		ai.DecisionSetup(0, 0, -1);
		Assert.Empty(ai.decisionMatrix);
	}

	[Fact]
	public void PartyDealsAPowerUpOnEachTurnAndNoPlaneFlies() {
		World.Match(new[] { "human", "human" }, "tap PowerUpParty");
		World.Until(() => TurnPlayer() != -1, 10);
		for (int turn = 0; turn < 3; turn++) {
			int s = TurnPlayer();
			Assert.Contains(P(s).equipedPowerUp, GameLobby.validPowerUps);
			Assert.Equal(P(s).equipedPowerUp != 0, (bool)P(s).projectileDisplay);
			Crates().powerUpChance = 1;
			Crates().Next();
			Assert.Null(GamePrime.instance.powerUpBomber);
			Shoot(s, P(s).transform.position * 3);
			World.Until(() => TurnPlayer() == 1 - s, 10);
		}
		Assert.True(Saw("[sound] sfx_Load"));
		// A claimed crate only sounds.
		P(0).LoadPowerUp(1, Vector3.zero, Quaternion.identity);
		Assert.True(Saw("[sound] sfx_PowerUp") && !P(0).hudController.HasPowerUp());
		NoErrors();
	}

	[Fact]
	public void FullHolstersLoseAFourthCrateAndAnEmptyOneEquipsNothing() {
		int s = Humans();
		World.Type("tap hud" + s + "/Panel0/Holster0", "wait 1");
		Assert.False(Saw("[sound] sfx_Load"));
		for (int i = 0; i < 3; i++) Assert.True(P(s).hudController.LoadHolster(1, Vector3.zero, Quaternion.identity));
		Assert.Equal(-1, P(s).hudController.OpenHolster());
		Plane(0).PickUp(P(s));
		World.Type("wait 0.1");
		Assert.False(Saw("[sound] sfx_PowerUp"));
		Assert.All(P(s).hudController.holsters, h => Assert.Equal(1, h.powerUp));
		NoErrors();
	}
}
