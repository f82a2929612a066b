/*
 * Serializable record of a lobby spawn point and its spotlight.
 */
using UnityEngine;

[System.Serializable]
public class LobbySpawn {
	public Transform		loc;
	public Light			spotLight;
}
