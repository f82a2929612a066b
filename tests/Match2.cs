using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

// Jobs 11-14: CPU players, real-time mode, crates and holsters, power-up shots, run from the start, and the rules they
// rest on.
public class Match2 {
	static PlayerController P(int i) { return GameLobby.players[i].controller; }
	static bool Saw(string line) { return Host.output.Contains(line); }
	static int Count(string line) { return Host.output.FindAll(l => l == line).Count; }
	static void NoErrors() { Assert.DoesNotContain(Host.output, l => l.StartsWith("[error]")); }
	static int TurnPlayer() { for (int i = 0; i < 4; i++) if (GameLobby.players[i].active && P(i).turn) return i; return -1; }
	static PowerUpPrime Crates() { return GamePrime.instance.powerUpPrime; }
	static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }
	// Two humans; returns the player whose turn it is.
	static int Humans() {
		World.Match(new[] { "human", "human" });
		World.Until(() => TurnPlayer() != -1, 10);
		return TurnPlayer();
	}
	// The player presses its saucer, drags away from the target and lets go: the shot flies at it.
	static void Shoot(int s, Vector3 target) {
		Vector3 d = (Camera.main.WorldToScreenPoint(P(s).transform.position) - Camera.main.WorldToScreenPoint(target)).normalized * 150;
		World.Type("press Player" + s + "/PlayerTouch", string.Format(CultureInfo.InvariantCulture, "drag {0} {1}", d.x, d.y), "release");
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

	// Counts the "Next" broadcasts GamePrime sends to its own object.
	class NextProbe : MonoBehaviour { public List<float> times = new List<float>(); void Next() { times.Add(Time.time); } }

	[Fact]
	public void RealTimeHasNoTurnsEveryoneFiresAndNextComesEveryTurnDuration() {
		World.Start();
		Random.seed = 1;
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
}
