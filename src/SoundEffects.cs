/*
 * Serializable set of audio clips for player actions such as shots, hits, spawning and teleport.
 */
using UnityEngine;

[System.Serializable]
public class SoundEffects {
	public AudioClip			canonShot;
	public AudioClip			takeHit;
	public AudioClip			dieHit;
	public AudioClip 			spawning;
	public AudioClip			powerup;
	public AudioClip			teleport;
	public AudioClip			immovable;
	public AudioClip 			impact;
	public AudioClip			rotation;
}
