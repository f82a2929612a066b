/*
 * Serializable description of a playable map: names, scene, preview images and availability flags.
 */
using UnityEngine;

[System.Serializable]
public class MapData {
	public string			mapName;
	public string			publicName;
	public string			sceneName;
	public Texture			mapImage;
	public Texture			mapImageLocked;
	public bool				available;
	public bool				requireAllArenas;
}
