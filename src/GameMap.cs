/*
 * Serializable record linking a map name and numeric ID to its object.
 */
using UnityEngine;

[System.Serializable]
public class GameMap {
	public string			mapName;
	public GameObject		mapObject;
	public int				mapID;
}
