/*
 * Each fact starts a match through the World helpers, drives it with typed input strings such as
 * "tap", "press", "drag", "touch" and "wait", then checks player state through P(i), GameLobby and
 * GamePrime and the lines logged in Host.output, which Saw and Count search. Until is given a
 * condition and a number of seconds, so every wait has a limit. Lobby settings such as lives,
 * respawnRace and roundRobin are static fields on GameLobby, so the facts set them right after the
 * match starts.
 */
using System.Globalization;
using UnityEngine;
using Xunit;
using static World;

// The match, run from the start on typed input, and the rules they rest on.
public class Match {
	/// <summary>
	/// The array index is the player slot, so with humanAndCpu player 1 is the cpu; the first fact
	/// checks this by finding Player1's AIBrain and no PlayerTouch.
	/// </summary>
	static readonly string[] humanAndCpu = { "human", "cpu" }, twoHumans = { "human", "human" };
	// The shooter hits the other player, who slides off the arena.
	static void KnockOff(int shooter, int target) {
		// Aims at where the target stands now; the five-second limit covers the flight, the blast
		// and the slide off the edge.
		Shoot(shooter, P(target).transform.position);
		World.Until(() => P(target).dead, 5);
	}

	[Fact]
	public void MatchStartSpawnsPlayersLandsThemAndBegins() {
		World.Match(humanAndCpu);
		Assert.Equal(GameObject.Find("Spawn0").transform.position, P(0).transform.position);
		Assert.Equal(GameObject.Find("Spawn1").transform.position, P(1).transform.position);
		Assert.NotNull(GameObject.Find("Player1/AIBrain(Clone)"));
		Assert.Null(GameObject.Find("Player1/PlayerTouch"));
		Assert.NotNull(GameObject.Find("hud0")); Assert.NotNull(GameObject.Find("hud1"));
		// Takes the first GET READY banner and the last impact sound, the later of the two
		// landings; both landings must fall between that banner and BEGIN!, one impact per player.
		int ready = Host.output.IndexOf("[text] Banner: GET READY "), landed = Host.output.LastIndexOf("[sound] sfx_Impact");
		Assert.True(ready < landed && landed < Host.output.IndexOf("[text] Banner: BEGIN!"));
		Assert.Equal(2, Count("[sound] sfx_Impact"));
		Assert.NotEqual(-1, TurnPlayer());
		NoErrors();
	}

	[Fact]
	public void EmptySlotsBecomeCpuPlayersOfTheirOwnTeam() {
		World.Start();
		Host.Start("Menu");
		Host.Run(1.2f);
		// Four empty slots before the arena loads; the asserts expect every slot filled as an ai
		// player whose team equals its index.
		GameLobby.players = new Player[4];
		Application.LoadLevel("The Dice");
		World.Until(() => Saw("[text] Banner: BEGIN!"), 5);
		for (int i = 0; i < 4; i++) Assert.True(GameLobby.players[i].ai && GameLobby.players[i].team == i && P(i).aiController);
		NoErrors();
	}

	[Fact]
	public void HumanPressesAimsFiresAndDetonates() {
		World.Match(twoHumans);
		WaitTurn();
		int s = TurnPlayer();
		Vector3 wall = GameObject.Find("Wall").transform.position;
		Aim(s, wall);
		// The turret turns to the drag and the aim line bounces off the wall.
		Vector3 toWall = wall - P(s).turret.position;
		// Only the horizontal angle is compared, since the turret and the wall stand at different
		// heights.
		toWall.y = 0;
		Assert.InRange(Vector3.Angle(P(s).turret.forward, toWall), 0f, 2f);
		LineRenderer line = P(s).GetComponent<LineRenderer>();
		// Three line points means one bounce: from the saucer, to the wall, then on from it.
		Assert.True(line.enabled && line.positions.Length == 3 && Saw("[animation] WeeOne: Pullback"));
		World.Type("release");
		Assert.True(Saw("[sound] sfx_Fire") && P(s).myCurrentCannonBall);
		World.Type("wait 0.2", "tap Ground");
		Assert.True(Saw("[sound] Detonation") && !P(s).myCurrentCannonBall);
		World.Until(() => TurnPlayer() == 1 - s, 3);
		Assert.Equal(1 - s, TurnPlayer());
		NoErrors();
	}

	[Fact]
	public void OneFingerAimsAndFiresWhileAnotherDetonates() {
		World.Match(twoHumans);
		WaitTurn();
		int s = TurnPlayer();
		// d runs on screen from the other player to the shooter, so dragging half of it from the
		// shooter pulls away from the target, like a slingshot.
		Vector3 d = Camera.main.WorldToScreenPoint(P(s).transform.position) - Camera.main.WorldToScreenPoint(P(1 - s).transform.position);
		World.Type("touch 0 press Player" + s + "/PlayerTouch", string.Format(CultureInfo.InvariantCulture, "touch 0 drag {0} {1}", d.x / 2, d.y / 2));
		// A second finger on the saucer being aimed does not take it over.
		World.Type("touch 1 press Player" + s + "/PlayerTouch");
		// The first finger keeps the saucer; once both fingers lift, touchID goes back to -1.
		Assert.Equal(0, P(s).touchID);
		World.Type("touch 0 release", "touch 1 release");
		Assert.True(Saw("[sound] sfx_Fire") && P(s).myCurrentCannonBall && P(s).touchID == -1);
		// A third finger id on the ground detonates, so detonation does not depend on the aiming
		// finger.
		World.Type("touch 2 press Ground", "touch 2 release");
		Assert.True(Saw("[sound] Detonation"));
		NoErrors();
	}

	[Fact]
	public void ShotTimerBeepsThenHandsTheTurnOn() {
		World.Match(twoHumans);
		WaitTurn();
		int s = TurnPlayer();
		// No input at all: twelve seconds give the shot timer room to run out and beep three
		// times.
		World.Until(() => TurnPlayer() == 1 - s, 12);
		Assert.Equal(1 - s, TurnPlayer());
		Assert.Equal(3, Count("[sound] sfx_Beep"));
		Assert.True(Saw("[sound] sfx_TurnOver"));
	}

	[Fact]
	public void BlastKnocksTheTargetBackAndCreditsTheShooter() {
		World.Match(twoHumans);
		WaitTurn();
		int s = TurnPlayer(), o = 1 - s;
		Shoot(s, P(o).transform.position);
		World.Until(() => Saw("[sound] Detonation"), 3);
		Vector3 away = P(o).transform.position - P(s).transform.position;
		Assert.True(Saw("[sound] TakeHit") && P(o).lastHit == s);
		Assert.InRange(Vector3.Angle(P(o).rigidbody.velocity, new Vector3(away.x, 0, away.z)), 0f, 10f);
		NoErrors();
	}

	[Fact]
	public void DecayedBallBlastsOtherBallsAndEndsTheTurn() {
		World.Match(twoHumans);
		WaitTurn();
		int s = TurnPlayer(), o = 1 - s;
		Shoot(s, Vector3.zero);
		SmartBall ball = P(s).myCurrentCannonBall;
		// The ball is stopped so it decays where it is; the other ball is placed three units from
		// it after three of the six seconds have passed.
		ball.rigidbody.velocity = Vector3.zero;
		World.Type("wait 3");
		// Another player's ball nearby is killed by the blast without a blast of its own.
		SmartBall other = ((GameObject)Object.Instantiate(P(o).mySmartBall, ball.transform.position + Vector3.right * 3, Quaternion.identity)).GetComponent<SmartBall>();
		other.playerController = P(o);
		other.SetupBall(0);
		P(o).myCurrentCannonBall = other;
		World.Type("wait 2.5");
		// At 5.5 seconds the turn is still the shooter's; 0.6 seconds later one detonation has
		// happened and the other ball is gone without its own.
		Assert.Equal(s, TurnPlayer());
		World.Type("wait 0.6");
		Assert.Equal(1, Count("[sound] Detonation"));
		Assert.True(!other && !P(o).myCurrentCannonBall);
		World.Until(() => TurnPlayer() == o, 2);
		Assert.Equal(o, TurnPlayer());
		NoErrors();
	}

	[Fact]
	public void LosingTheBallOffTheArenaEndsTheTurn() {
		World.Match(twoHumans);
		WaitTurn();
		int s = TurnPlayer();
		PassTurn();
		Assert.Equal(1 - s, TurnPlayer());
		// The turn moved on without any blast.
		Assert.False(Saw("[sound] Detonation"));
		NoErrors();
	}

	[Fact]
	public void KnockedOffPlayerDiesAndTwoWinsMakeAnUltraWin() {
		World.Match(twoHumans);
		WaitTurn();
		int s = TurnPlayer(), o = 1 - s;
		string winner = GameLobby.playerNames[s];
		KnockOff(s, o);
		World.Type("wait 3");
		// The death event line is matched by prefix, with the fallen player's index right after
		// the colon.
		Assert.True(Host.output.Exists(l => l.StartsWith("[log] GA event Death:" + o)) && Saw("[text] Banner: " + winner + " WINS") && Saw("[sound] sfx_Win"));
		Assert.True(GameLobby.players[s].kills == 1 && GameLobby.players[s].wins == 1);
		Assert.True(Saw("[text] RED score: RED") && Saw("[text] GREEN score: GREEN"));
		// The continue menu slides in; its button starts the next round.
		World.Type("tap NextRound");
		World.Until(() => Count("[text] Banner: BEGIN!") == 2, 5);
		WaitTurn();
		// The second round may start with either player; one pass hands the turn to the first
		// winner for the second knock-off.
		if (TurnPlayer() != s) PassTurn();
		KnockOff(s, o);
		World.Type("wait 4");
		Assert.True(GameLobby.players[s].wins == 2 && Saw("[animation] WeeOne: Cheer") && Saw("[sound] sfx_UltraWin"));
		Assert.True(Count("[sound] sfx_Firework") >= 3 && GamePrime.instance.hudPrime.menuDisplayed);
		// The camera has moved to the winner.
		Assert.True(Vector3.Distance(P(s).cameraWaypoint.position, Camera.main.transform.position) < 0.01f);
		Assert.Equal(45f, Camera.main.fieldOfView);
		World.Type("tap PauseMenu/Quit", "wait 0.5");
		// Quitting to the lobby scene clears the wins the two rounds gave.
		Assert.True(Saw("[scene] __GameLobby") && GameLobby.players[s].wins == 0);
		NoErrors();
	}

	[Fact]
	public void LivesModeRespawnsTheFallenUntilTheirLivesRunOut() {
		World.Match(twoHumans);
		GameLobby.lives = GameLobby.respawnRace = true;
		// With one life, the first fall spends it without ending the game; up to four turn passes
		// wait for the respawn at Spawn1, and the second fall ends it.
		GameLobby.players[1].lives = 1;
		Fall(1);
		World.Type("wait 1");
		Assert.True(P(1).dead && GameLobby.players[1].lives == 0 && !GamePrime.instance.gameWon);
		for (int i = 0; i < 4 && P(1).dead; i++) { WaitTurn(); PassTurn(); }
		Assert.Equal(GameObject.Find("Spawn1").transform.position, P(1).transform.position);
		Fall(1);
		World.Type("wait 1");
		Assert.True(GameLobby.players[1].gameOver && Saw("[text] Banner: RED WINS"));
		NoErrors();
	}

	[Fact]
	public void TeamsWinTogetherAndAllDeadIsADraw() {
		World.Match(new[] { "human", "human", "human", "human" }, "tap TeamParty");
		// Players 1 and 3 are one team: the first fall alone decides nothing, and after the
		// second, player 0's team wins.
		Fall(1);
		World.Type("wait 1");
		Assert.False(GamePrime.instance.gameWon);
		Fall(3);
		World.Type("wait 1");
		Assert.True(Saw("[text] Banner: RED WINS") && GameLobby.players[0].wins == 1);
		World.Match(twoHumans);
		// Both slide off together: the result waits until neither is moving.
		P(0).rigidbody.velocity = P(1).rigidbody.velocity = new Vector3(150, 0, 0);
		World.Type("wait 2");
		Assert.True(Saw("[text] Banner: DRAW") && Saw("[sound] sfx_Draw"));
		// Two against one, after one of four leaves in the lobby: when all three fall together it is a draw.
		World.Match(new[] { "human", "human", "human", "human" }, "tap TeamParty", "tap ReturnToPlayers", "wait 1.2", "tap Shuttle3/Unjoin", "wait 1.2", "tap Arenas", "wait 1.2");
		Assert.Equal(3, GamePrime.instance.PlayerCount());
		// With lives, the one-player team misses its turn while its player is down, and he comes back.
		GameLobby.lives = GameLobby.respawnRace = true;
		Fall(1);
		World.Type("wait 1");
		for (int i = 0; i < 6 && P(1).dead; i++) { WaitTurn(); PassTurn(); }
		Assert.False(P(1).dead);
		GameLobby.lives = GameLobby.respawnRace = false;
		// Lives are turned off first, so none of the three falls can end in a respawn and the
		// result is a draw.
		for (int i = 0; i < 3; i++) P(i).rigidbody.velocity = new Vector3(150, 0, 0);
		World.Type("wait 2");
		Assert.True(Saw("[text] Banner: DRAW"));
		NoErrors();
	}

	[Fact]
	public void TeamTurnsAlternateAndEveryoneHasOneTurnARound() {
		World.Match(new[] { "human", "human", "human", "human" }, "tap TeamParty");
		WaitTurn();
		System.Collections.Generic.List<int> turns = new System.Collections.Generic.List<int>();
		// Eight turns are two rounds of four: no two turns in a row belong to one team, and each
		// round holds four different players.
		for (int i = 0; i < 8; i++) { turns.Add(TurnPlayer()); PassTurn(); }
		for (int i = 1; i < 8; i++) Assert.NotEqual(GameLobby.players[turns[i]].team, GameLobby.players[turns[i - 1]].team);
		Assert.Equal(4, new System.Collections.Generic.HashSet<int>(turns.GetRange(0, 4)).Count);
		Assert.Equal(4, new System.Collections.Generic.HashSet<int>(turns.GetRange(4, 4)).Count);
		// With lives, a team that has fallen misses its turns, and both its players come back in turn.
		GameLobby.lives = GameLobby.respawnRace = true;
		Fall(0);
		Fall(2);
		World.Type("wait 1");
		// Up to twelve turn passes, enough for both fallen team members to come back in turn.
		for (int i = 0; i < 12 && (P(0).dead || P(2).dead); i++) { WaitTurn(); PassTurn(); }
		Assert.False(P(0).dead || P(2).dead);
		NoErrors();
	}

	[Fact]
	public void RoundRobinEndsOnKills() {
		World.Match(twoHumans);
		// One round of round robin with a kill given to player 1 in advance; no one is knocked
		// off, so that kill decides the GREEN win within four passes.
		GameLobby.roundRobin = true;
		GamePrime.instance.roundsInMatch = 1;
		GameLobby.players[1].kills = 1;
		WaitTurn();
		for (int i = 0; i < 4 && !GamePrime.instance.gameWon; i++) PassTurn();
		Assert.True(Saw("[text] Banner: GREEN WINS") && GameLobby.players[1].wins == 1);
	}

	[Fact]
	public void PauseStopsTimeBlocksInputAndPausesTheMusic() {
		World.Match(twoHumans);
		World.Type("wait 3");
		WaitTurn();
		int s = TurnPlayer();
		World.Type("key Escape", "wait 1");
		float paused = Time.time;
		Assert.True(Time.timeScale == 0 && GamePrime.instance.gamePaused && Saw("[sound paused] Music"));
		World.Type("press Player" + s + "/PlayerTouch", "drag 0 -100", "release", "wait 2");
		// Time.time has not moved in two seconds, and the press, drag and release neither cocked
		// nor fired the saucer.
		Assert.True(Time.time == paused && !P(s).cocked && !Saw("[sound] sfx_Fire"));
		World.Type("tap Resume", "wait 1");
		// The music started once with the match and again on resume.
		Assert.True(Time.timeScale == 1 && !GamePrime.instance.hudPrime.menuDisplayed && Count("[sound] Music") == 2);
		World.Type("button Start0", "wait 1");
		Assert.True(GamePrime.instance.gamePaused);
		// The pause button pauses and resumes, then pauses again so Reset can restart the round,
		// giving the second GET READY banner.
		World.Type("tap PauseButton", "wait 1", "tap PauseButton", "wait 1", "tap Reset", "wait 1");
		Assert.Equal(2, Count("[text] Banner: GET READY "));
		World.Type("key Escape", "wait 1", "tap PauseMenu/Quit", "wait 0.5");
		Assert.True(Saw("[scene] __GameLobby") && Time.timeScale == 1);
		NoErrors();
	}
}
