// The scenes the Unity player would load, built on the stand-in with the fewest objects, prefabs and inspector values
// that the scripts look up.
using UnityEngine;

public static partial class Scenes {
	// Every map's scene name loads the one arena scene; the maps' own mechanics are built by their tests.
	public static readonly string[] MapScenes = { "The Dice", "Boom Sumo", "Plate Tectonics", "Crumbling Floor", "Fall In The Hole", "Time Battle", "Pinball", "Hockey" };

	public static void Register() {
		Host.RegisterScene("Menu", () => new GameObject("Menu").AddComponent<Menu>());
		Host.RegisterScene("__GameLobby", Lobby);
		foreach (string map in MapScenes) Host.RegisterScene(map, Arena);
	}
}
