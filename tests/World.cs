using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

// Starts each test from an empty world, with the start's scenes registered.
public static class World {
	static Dictionary<FieldInfo, object> firstValues;

	public static void Start() {
		Host.echo = false;
		Host.Reset();
		FreshStatics();
		Billing.Reset();
		GA.events.Clear();
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "party-test-prefs.txt");
		PlayerPrefs.Reload();
		PlayerPrefs.DeleteAll();
		UnityEngine.Random.seed = 1;
		Scenes.Register();
	}

	// Boots, joins the players from the lobby by typed input (a "human" or "cpu" for each slot from 0), types the extra
	// lobby lines (such as "tap TeamParty"), launches and returns once the match has begun.
	public static void Match(string[] slots, params string[] lobbyLines) {
		Start();
		Host.Start("Menu");
		Host.Run(1.2f);
		Type("tap Start", "wait 1.2");
		for (int i = 0; i < slots.Length; i++) Type("tap Shuttle" + i + (slots[i] == "human" ? "/Join" : "/JoinAI"));
		Type("wait 1.2", "tap Arenas", "wait 1.2");
		Type(lobbyLines);
		Type("tap Play");
		Until(() => Host.output.Contains("[text] Banner: BEGIN!"), 10);
	}
	public static void Type(params string[] lines) { foreach (string line in lines) Program.Command(line); }
	// Runs frames until done, for at most the given seconds of game time.
	public static void Until(Func<bool> done, float seconds) {
		for (float t = 0; t < seconds && !done(); t += Host.frameDuration) Host.Step();
	}

	public static PlayerController P(int i) { return GameLobby.players[i].controller; }
	public static bool Saw(string line) { return Host.output.Contains(line); }
	public static int Count(string line) { return Host.output.FindAll(l => l == line).Count; }
	public static void NoErrors() { Assert.DoesNotContain(Host.output, l => l.StartsWith("[error]")); }
	// Returns the turn player once a turn has begun.
	public static int WaitTurn() { Until(() => TurnPlayer() != -1, 20); return TurnPlayer(); }
	public static int TurnPlayer() { for (int i = 0; i < 4; i++) if (GameLobby.players[i].active && P(i).turn) return i; return -1; }
	public static void Fall(int i) { P(i).transform.position = GameObject.Find("DeathZone/Hole2").transform.position; }
	// The player presses its saucer and drags away from the target: the release fires at it.
	public static void Aim(int shooter, Vector3 target) {
		Vector3 d = (Camera.main.WorldToScreenPoint(P(shooter).transform.position) - Camera.main.WorldToScreenPoint(target)).normalized * 150;
		Type("press Player" + shooter + "/PlayerTouch", string.Format(CultureInfo.InvariantCulture, "drag {0} {1}", d.x, d.y));
	}
	public static void Shoot(int shooter, Vector3 target) { Aim(shooter, target); Type("release"); }
	// The turn player fires off the arena; returns when the next turn has begun.
	public static void PassTurn() {
		int turns = Count("[sound] sfx_TurnBegin");
		Shoot(TurnPlayer(), P(TurnPlayer()).transform.position * 2);
		Until(() => Count("[sound] sfx_TurnBegin") > turns && TurnPlayer() != -1, 15);
	}

	// The game keeps its state in static fields (players, settings, instances): they go back to the values a fresh
	// process has, noted before the first test.
	static void FreshStatics() {
		if (firstValues == null) {
			firstValues = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(GameLobby).Assembly.GetTypes())
				if (!t.ContainsGenericParameters && !t.Name.StartsWith("<"))
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly) firstValues[f] = Copy(f.GetValue(null));
		}
		foreach (KeyValuePair<FieldInfo, object> v in firstValues) v.Key.SetValue(null, Copy(v.Value));
	}
	static object Copy(object v) { return v is Array ? ((Array)v).Clone() : v; }
}
