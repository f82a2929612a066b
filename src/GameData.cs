/*
 * Keeps skin and map tables behind one static instance and switches map availability by name or
 * all at once, calling GameLobby.instance.SetMap after each change; locking only affects maps
 * flagged requireAllArenas.
 */
using UnityEngine;

public class GameData:MonoBehaviour{
	public Skin[] playerSkins;
	public Skin[] platformSkins;
	public ShuttleSkin[] shuttleSkins;
	public MapData[] maps;
	public static GameData gd = null;
	
	public void Awake () {
		// A later copy disables itself, so gd keeps pointing at the first instance.
		if (gd != null) {
			Debug.Log("GameData already exists. Disabling");
			enabled = false;
			return;
		}
		gd = this;
	}
	
	public void MakeAllAvailable () {
		for (int i = 0; i < maps.Length; i++) {
				maps[i].available = true;
		}
		GameLobby.instance.SetMap();
	}
	
	public void MakeMapAvailable (string name) {
		for (int i = 0; i < maps.Length; i++) {
			if (maps[i].mapName == name) {
				maps[i].available = true;
			}
		}
		GameLobby.instance.SetMap();
	}
	
	public void MakeMapUnavailable (string name) {
		for (int i = 0; i < maps.Length; i++) {
			// Maps without requireAllArenas stay available even when their name matches.
			if (maps[i].requireAllArenas && maps[i].mapName == name) {
				maps[i].available = false;
			}
		}
		GameLobby.instance.SetMap();
	}
	
	public void MakeAllUnavailable () {
		for (int i = 0; i < maps.Length; i++) {
			if (maps[i].requireAllArenas) {
				maps[i].available = false;
			}
		}
		GameLobby.instance.SetMap();
	}
}
