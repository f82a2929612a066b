using System.IO;
using UnityEngine;

// Starts each test from an empty world, with the start's scenes registered.
public static class World {
	public static void Start() {
		Host.echo = false;
		Host.Reset();
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "party-test-prefs.txt");
		PlayerPrefs.Reload();
		Scenes.Register();
	}
}
